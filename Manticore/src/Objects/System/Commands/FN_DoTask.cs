/*
 * Script command DoTask that hands a named task to a named entity together with any extra script
 * arguments. The processor's next cursor action is Exit on both the success path and the
 * missing-entity path.
 */
using System;
using Microsoft.Xna.Framework;

namespace Manticore.Objects.System.Commands
{
    class FN_DoTask : ICommand
    {
        private readonly string[] mDesc = new string[]
        {
            "DoTask [task name] [target entity]",
            "The name of the task to issue",
            "The name of entity to perform the task"
        };

        #region ICommand Members

        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Exit;
            string taskName = args[0].StringOrPropertyValue;
            string entityName = args[1].StringOrPropertyValue;

            // Argument packing: slot 0 holds the entity, and args from index 2 on move down by
            // one. For example, [task, guard, a, b] gives [entity, a, b]. The trailing items are
            // passed as Variable objects, not resolved values.
            object[] parameters = new object[args.Length - 1];
            BaseEntity entity = ManticoreEngine.EntityManager[entityName];
            // Filled before the null check, but the array is only used when the entity exists.
            parameters[0] = entity;
            for (int i = 2; i < args.Length; i++)
            {
                parameters[i - 1] = args[i];
            }

            if (entity != null)
            {
                // The task is started through the entity's own Script_ExecuteTask, and success is
                // logged with both names.
                entity.Script_ExecuteTask(taskName, parameters);
                ManticoreEngine.Logger.LogScript(CommandName, "SUCCESS", String.Format("Issued task {0} to {1}", taskName, entityName));
                return ScriptCommandDispatcher.Result.Success;
            }
            else
            {
                ManticoreEngine.Logger.LogScript(CommandName, "INCOMPLETE",
                    String.Format("{0} was not found in the level", entityName));
            }

            return ScriptCommandDispatcher.Result.Incomplete;
        }

        public bool IsValidSyntax(Variable[] args)
        {
            // Needs at least two arguments; anything after the entity name is passed through
            // unchecked.
            if (args.Length < 2)
            {
                return false;
            }
            if (!args[0].ContainsStringOrProperty)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'Task Name' was not valid");
                return false; 
            }
            if (!args[1].ContainsStringOrProperty)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'Entity Name' was not valid");
                return false; 
            }

            return true;
        }

        public string CommandName
        {
            get { return "DoTask"; }
        }

        public string[] ParameterDescriptions
        {
            get { return mDesc; }
        }

        public ScriptCommandDispatcher.CmdType CommandType
        {
            get { return ScriptCommandDispatcher.CmdType.Function; }
        }

        #endregion
    }
}
