/*
 * Turns a task name plus an argument array into a configured Task. GetTask upper-cases the name,
 * CreateTask picks the class and builds it on the handle of the entity in args[0], and
 * InitializeTask hands the whole array to the new task. Instance() returns whatever mFactory
 * holds, which the static constructor sets to a base TaskFactory. The protected constructor and
 * virtual steps allow a subclass to change how tasks are created.
 */
using System;
using Manticore.Objects.System.Movement;
using Manticore.Objects.System.Tasks;

namespace Manticore.Objects.System
{
    public class TaskFactory
    {
        /// <summary>
        /// These values are compared against the upper-cased request, so they must stay all upper
        /// case to match.
        /// </summary>
        public const string PatrolTask = "PATROL";
		public const string PatrolAndAttack = "PATROLANDATTACK";
		public const string ChargeAttackTask = "CHARGEATTACK";
        public const string Charge = "CHARGE";
        public const string GuardTask = "GUARD";
        public const string GuardAndChase = "GUARDANDCHASE";
        public const string PatrolPointsTask = "PATROLPOINTS";
        public const string MoveToPoint = "MOVETOPOINT";

        protected static TaskFactory mFactory;

        public static TaskFactory Instance()
        {
            return mFactory;
        }

        static TaskFactory()
        {
            mFactory = new TaskFactory();
        }

        protected TaskFactory() { }

        /// <summary>
        /// Returns null when args is null or empty, or when the name matches no case. args[0] must
        /// be a BaseEntity or the cast throws. Example: "patrol" becomes "PATROL" and yields a
        /// TASK_Patrol initialised with args.
        /// </summary>
        public virtual Task GetTask(string taskName, object[] args)
        {
            if (args == null || args.Length == 0)
                return null;

            taskName = taskName.ToUpper();
            Task task = null;
            BaseEntity entity = (BaseEntity)args[0];
            task = CreateTask(taskName, task, entity);
            InitializeTask(args, task);

            return task;
        }

        /// <summary>
        /// When no case matches, the incoming task is returned unchanged, which is null when called
        /// from GetTask.
        /// </summary>
        protected virtual Task CreateTask(string taskName, Task task, BaseEntity entity)
        {
            switch (taskName)
            {
                case PatrolTask:
                    task = new TASK_Patrol(entity.Handle);
                    break;
                case Charge:
					task = new TASK_Charge (entity.Handle);
                    break;
			case ChargeAttackTask:
					task = new TASK_ChargeAttack (entity.Handle);
					break;
                case GuardTask:
                    task = new TASK_Guard(entity.Handle);
                    break;
                case GuardAndChase:
                    task = new TASK_GuardAndChase(entity.Handle);
                    break;
                case PatrolAndAttack:
                    task = new TASK_PatrolAndAttack(entity.Handle);
                    break;
                case PatrolPointsTask:
                    task = new TASK_PatrolPoints(entity.Handle);
                    break;
                case MoveToPoint:
                    task = new TASK_MoveToPoint(entity.Handle);
                    break;
            }
            return task;
        }

        protected virtual void InitializeTask(object[] args, Task task)
        {
            if (task != null)
            {
                task.Initialize(args);
            }
        }
    }
}
