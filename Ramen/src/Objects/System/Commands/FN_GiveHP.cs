/*
 * Script command "GiveHP" that changes the primary player's HP by its single integer argument.
 * Execute reads args[0] without a length check; IsValidSyntax is what confirms there is exactly
 * one integer argument.
 */
using Manticore;
using Manticore.Objects;
using Manticore.Objects.System;
using Microsoft.Xna.Framework;

namespace Ramen.Objects.System.Commands
{
    public class FN_GiveHP : ICommand
    {
        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            ScriptCommandDispatcher.Result result = ScriptCommandDispatcher.Result.Success;
            
            // Set before the session check, so the script advances past this command even when it
            // reports failure.
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;
            
            PlayerSession session = GameSession.Instance().GetPrimarySession();

            if (session != null)
            {
                // The value from IntegerOrPropertyValue is passed straight through as the HP
                // offset.
                session.Player.EntityStats.OffsetHP(args[0].IntegerOrPropertyValue);
            }
            else
            {
                ManticoreEngine.Logger.LogScript(this.CommandName, "INCOMPLETE", "Could not find primary session");
                result = ScriptCommandDispatcher.Result.Failed;
            }

            return result;
        }

        public bool IsValidSyntax(Variable[] args)
        {
            // A wrong argument count returns false without logging; only a non-integer argument is
            // logged.
            if (args.Length != 1)
            {
                return false;
            }

            if (!args[0].ContainsInteger)
            {
                ManticoreEngine.Logger.LogScript(this.CommandName, "FAILED", "Parameter: 'Quantity' was not valid");
                return false;
            }
            
            return true;
        }

        public string CommandName
        {
            get
            {
                return "GiveHP";
            }
        }

        public string[] ParameterDescriptions
        {
            get
            {
                return mDesc;
            }
        }

        public ScriptCommandDispatcher.CmdType CommandType
        {
            get
            {
                return ScriptCommandDispatcher.CmdType.Function;
            }
        }

        /// <summary>
        /// The first entry is the usage line, and the second describes the one parameter.
        /// </summary>
        private string[] mDesc = new string[]
        {
            "GiveHP [HP offset]",
            "Amount of HP to offset"
        };
    }
}
