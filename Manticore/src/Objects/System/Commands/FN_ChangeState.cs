/*
 * Script command ChangeState that switches a named entity to a named state through
 * Script_ChangeState. Both arguments are read as literal strings, not resolved properties.
 */
using System;
using Microsoft.Xna.Framework;

namespace Manticore.Objects.System.Commands
{
    public class FN_ChangeState : ICommand
    {
        private string[] mDesc = new string[]
        {
            "ChangeState [target entity], [state]",
            "The target entity",
            "The state to change to"
        };

        #region ICommand Members

        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            // Set before the lookup, so the cursor advances whether or not the entity is found; a
            // missing entity only costs an Incomplete result and a log entry.
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;
            BaseEntity entity = ManticoreEngine.EntityManager[args[0].StringValue];
            string state = args[1].StringValue;

            if (entity != null)
            {
                // Whether the state name exists is left to the entity; this command reports
                // Success as soon as an entity is found.
                entity.Script_ChangeState(state);
                return ScriptCommandDispatcher.Result.Success;
            }
            else
            {
                ManticoreEngine.Logger.LogScript(CommandName, "INCOMPLETE",
                    String.Format("The entity: {0} was not a valid scriptable object", args[0].StringValue));
            }

            return ScriptCommandDispatcher.Result.Incomplete;
        }

        public bool IsValidSyntax(Variable[] args)
        {
            // Requires exactly two arguments, entity name then state name. Both must hold strings,
            // and each failing string check logs which parameter was rejected.
            if (args.Length != 2)
            {
                return false;
            }
            if (!args[0].ContainsString)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'Entity Name' was not valid");
                return false; 
            }
            if (!args[1].ContainsString)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "INCOMPLETE", "Parameter: 'State Name' was not valid");
                return false; 
            }

            return true;
        }

        public string CommandName
        {
            get { return "ChangeState"; }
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
