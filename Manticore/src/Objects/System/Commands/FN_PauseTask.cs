/*
 * Script command that pauses the task of the entity named by its single argument, and logs and
 * returns Incomplete when no entity has that name.
 */
using Manticore.Objects.System;

namespace Manticore.Objects.System.Commands
{
	public class FN_PauseTask : ICommand
	{
	    private readonly string[] mDesc = 
	    {
	        "PauseTask [target entity]",
	        "The name of entity to halt task"
	    };

        public FN_PauseTask()
        {
        }

	    public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
		{
			// Advance is set before the lookup, so it holds for both the success return and the
			// not-found return.
			hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;
			var entityName = args[0].StringOrPropertyValue;

		    var entity = ManticoreEngine.EntityManager[entityName];
            if (entity != null)
            {
                entity.Script_PauseTask();
                return ScriptCommandDispatcher.Result.Success;
            }

            // The message includes the entity name, so the log shows which lookup failed.
            ManticoreEngine.Logger.LogScript(CommandName, "INCOMPLETE", string.Format("{0} was not found in the level", entityName));
			return ScriptCommandDispatcher.Result.Incomplete;
		}

		public bool IsValidSyntax(Variable[] args)
		{
			// Only exactly one argument is accepted; Execute reads args[0] without a bounds check
			// and depends on this.
			if (args.Length != 1) return false;
		    if (!args[0].ContainsStringOrProperty)
		    {
		        ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'Entity Name' was not valid");
		        return false;
		    }
		    return true;
		}

		public string CommandName { get { return "PauseTask"; } }

	    public string[] ParameterDescriptions
	    {
            get { return mDesc; }
	    }

	    public ScriptCommandDispatcher.CmdType CommandType
	    {
            get { return ScriptCommandDispatcher.CmdType.Function; }
	    }
	}
}
