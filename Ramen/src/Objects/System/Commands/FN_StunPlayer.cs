/*
 * Script command StunPlayer: looks up a player entity by name and stuns it for a given number of
 * milliseconds. IsValidSyntax checks the two arguments, and Execute then reads them by position
 * and advances the script.
 */
using Ramen.Objects;
using Manticore;
using Manticore.Objects.System;

namespace Ramen.Objects.System.Commands
{
    public class FN_StunPlayer : ICommand
    {
        /// <summary>
        /// args[0] and args[1] are read without checks, so this relies on IsValidSyntax having
        /// passed.
        /// </summary>
        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;
            string playerName = args[0].StringOrPropertyValue;
            int stunTime = args[1].IntegerOrPropertyValue;

            PlayerEntity player = ManticoreEngine.EntityManager[playerName] as PlayerEntity;

            // If the lookup yields no PlayerEntity, only an INCOMPLETE log entry is written.
            if (player != null)
            {
                player.StunPlayer(stunTime);
            }
            else
            {
                ManticoreEngine.Logger.LogScript(this.CommandName, "INCOMPLETE", "Could not find player: " + playerName);
            }

            // Success is returned even when no player was found, so the script keeps running.
            return ScriptCommandDispatcher.Result.Success;
        }

        public bool IsValidSyntax(Variable[] args)
        {
            // A wrong argument count returns false without logging, unlike the type checks below.
            if (args.Length != 2)
                return false;

            if (!args[0].ContainsStringOrProperty)
            {
                ManticoreEngine.Logger.LogScript(this.CommandName, "FAILED", "Parameter: 'Player Name' was not valid");
                return false;
            }

            if (!args[1].ContainsIntegerOrProperty)
            {
                ManticoreEngine.Logger.LogScript(this.CommandName, "FAILED", "Parameter: 'Stun Time' was not valid");
                return false;
            }

            return true;
        }

        public string CommandName
        {
            get { return "StunPlayer"; }
        }

        public string[] ParameterDescriptions
        {
            get { return mDesc; }
        }

        public ScriptCommandDispatcher.CmdType CommandType
        {
            get { return ScriptCommandDispatcher.CmdType.Function; }
        }


        /// <summary>
        /// The first entry is the usage line, followed by one description per parameter in order.
        /// </summary>
        private string[] mDesc =
        {
		    "StunPlayer [Player Name], [Stun Time]",
		    "Name of player to stun",
            "How long to stun in milliseconds"
		};
    }
}
