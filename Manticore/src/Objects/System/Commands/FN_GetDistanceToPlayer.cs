/*
 * Script command that looks up an entity by name, measures its distance to the player and stores
 * that distance, truncated to an int, in a runspace variable. Execute indexes args[0] and args[1]
 * without checks, so it relies on IsValidSyntax having accepted exactly two arguments.
 */
using Microsoft.Xna.Framework;
using Manticore.Objects.System;

namespace Manticore.Objects.System.Commands
{
	public class FN_GetDistanceToPlayer : ICommand
	{
	    private readonly string[] mDesc = 
	    {
	        "GetDistanceToPlayer [entity], [out var]",
	        "The name of the entity to measure against",
            "The name of the local variable to write to"
	    };

        public FN_GetDistanceToPlayer()
        {
        }

	    public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
		{
			// Advance is set before either return, so the success path and the Incomplete path
			// both use it.
			hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;
			var entityName = args[0].StringOrPropertyValue;
		    var variableName = args[1].RawStringValue;

            // Find the entity to measure against
            var entity = ManticoreEngine.EntityManager[entityName];
            if (entity != null)
            {
                float distance = TaskHelpers.FindDistanceToPlayer(entity.Position);
                // The cast truncates toward zero, so a distance of 12.9 is stored as 12.
                hostProcessor.Runspace.SetVariable(variableName, (int)distance);
                return ScriptCommandDispatcher.Result.Success;
            }

            ManticoreEngine.Logger.LogScript(CommandName, "INCOMPLETE", "Could not find entity: " + entityName);
            // A missing entity is found only at run time and yields Incomplete, while a bad
            // argument shape is rejected earlier by IsValidSyntax.
            return ScriptCommandDispatcher.Result.Incomplete;
		}

		public bool IsValidSyntax(Variable[] args)
		{
            // A wrong argument count returns false without logging, unlike the two per-argument
            // checks below.
            if (args.Length != 2) return false;
            if (!args[0].ContainsStringOrProperty)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'Entity' was not valid");
                return false;
            }
            if (!args[1].ContainsStringOrProperty)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'Out Var' was not valid");
                return false;
            }
            return true;
		}

		public string CommandName { get { return "GetDistanceToPlayer"; } }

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
