/*
 * Adds game-specific tasks to the engine's task factory. The static constructor installs a single
 * instance as the shared factory. CreateTask builds the tasks it knows by name and hands every
 * other name, together with the incoming task, to the base factory.
 */
using System;
using Manticore.Objects.System;
using Manticore.Objects;
using Ramen.Objects;
using Ramen.Objects.System.Tasks;
using Microsoft.Xna.Framework;

namespace Ramen.Objects.System.Tasks
{
    public class RamenNinjaTaskFactory : TaskFactory
    {
        #region Task Name Strings
        public const String CatchPlayerSpecialMove = "CATCHPLAYERSPECIALMOVE";
        #endregion
        public static TaskFactory Instance()
        {
            return TaskFactory.mFactory;
        }

        #region Class Construction
        /// <summary>
        /// This runs before the first call to Instance, so the shared factory is already this type
        /// when Instance returns it.
        /// </summary>
        static RamenNinjaTaskFactory()
        {
            TaskFactory.mFactory = new RamenNinjaTaskFactory();
        }

        private RamenNinjaTaskFactory()
        {
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Matching is an exact, case-sensitive string compare, so task names must arrive in upper
        /// case as the constants spell them. The special-move task is bound to the entity's handle,
        /// and for that name the incoming task argument is replaced rather than passed on.
        /// </summary>
        protected override Task CreateTask(string taskName, Task task, BaseEntity entity)
        {
            bool stop = false;
            switch (taskName)
            {
                #region Ramen Ninja Cases
                case CatchPlayerSpecialMove:
                    task = new TASK_TryCatchPlayerUseSpecialMove(entity.Handle);
                    stop = true;
                    break;
                #endregion
            }
            if (!stop)
            {
                return base.CreateTask(taskName, task, entity);
            }
            else
            {
                return task;
            }
        }
        #endregion
    }
}
