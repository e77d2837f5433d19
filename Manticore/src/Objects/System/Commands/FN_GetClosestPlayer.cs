/*
 * Script command GetClosestPlayer that finds the player nearest to a named entity and stores that
 * player's name in a script variable. The entity is resolved through the entity manager, and
 * TaskHelpers.FindClosestPlayer searches from the entity's position. The result is written into
 * the host processor's runspace.
 */
using Microsoft.Xna.Framework;

namespace Manticore.Objects.System.Commands
{
    public class FN_GetClosestPlayer : ICommand
    {
        private readonly string[] mDesc = new string[] { 
            "GetClosestPlayer [entity], [out var]",
            "The name of the entity to measure against",
            "The name of the local variable to write to"
        };

        #region ICommand Members

        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            // Advance is set first, so the cursor moves on even on the two Incomplete paths below.
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;

            string entityName = args[0].StringOrPropertyValue;
            // The raw string is used because this argument names the variable to write, not a
            // value to read. For example, passing target stores the player's name into the
            // variable target.
            string outStoreVarName = args[1].RawStringValue;

            BaseEntity targetEntity = ManticoreEngine.EntityManager[entityName];

            if (targetEntity != null)
            {
                BaseEntity closestPlayer = TaskHelpers.FindClosestPlayer(targetEntity.Position);
                if (closestPlayer != null)
                {
                    // The variable receives the player's Name, the same kind of key the entity
                    // manager is indexed by.
                    hostProcessor.Runspace.SetVariable(outStoreVarName, closestPlayer.Name);
                    return ScriptCommandDispatcher.Result.Success;
                }
                else
                {
                    ManticoreEngine.Logger.LogScript(CommandName, "INCOMPLETE", "Could not any player");
                    return ScriptCommandDispatcher.Result.Incomplete;
                }
            }
            else
            {
                ManticoreEngine.Logger.LogScript(CommandName, "INCOMPLETE", "Could not find entity: " + entityName);
                return ScriptCommandDispatcher.Result.Incomplete;
            }
        }

        public bool IsValidSyntax(Variable[] args)
        {
            // Requires exactly two arguments, each of which must be a string or a property
            // reference.
            if (args.Length != 2)
            {
                return false;
            }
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

        public string CommandName
        {
            get { return "GetClosestPlayer"; }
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
