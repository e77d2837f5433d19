using Manticore;
using Manticore.Objects;
using Manticore.Physics;
using Manticore.Objects.System;

using Microsoft.Xna.Framework.Input;

namespace Ramen.Objects.System.Commands
{
    /// <summary>
    /// Written to handle adding the various ramens to a Players Score display.
    /// Future use could be displaying UNIQUE GOALS OBTAINED.
    /// </summary>
    public class FN_AddRamenToPlayerScore : ICommand
    {
        #region ICommand Members

        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            // Stalls the script cursor after adding, like the other commands.
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Yield;

            // Parameter[0]
            string strRamenName = args[0].StringOrPropertyValue;

            // Parameter[1]
            string strPlayerId = args[1].StringOrPropertyValue;

            // Find Player Id
            PlayerEntity player = ManticoreEngine.EntityManager[strPlayerId] as PlayerEntity;
            if (player == null)
            {
                hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;
                ManticoreEngine.Logger.LogScript(CommandName, "INCOMPLETE", "Could not find player: " + strPlayerId);
                return ScriptCommandDispatcher.Result.Incomplete;
            }

            // check for duplicate ramens already collected
            bool bAlreadyFound = false;
            // A ramen name is counted at most once per player, so repeated runs of the script do
            // not inflate NoodlesCollected.
            foreach (string ramen in player.RamensCollected)
            {
                if (ramen == strRamenName)
                    bAlreadyFound = true;
            }

            // this shouldn't happen but it does. yeah.
            // don't add stored ramens where the player already has
            // one of the same type, just pitch the duplicates into the void.
            if (!bAlreadyFound)
            {
                // The name list and the noodle counter move together; both stay untouched for a
                // duplicate.
                player.RamensCollected.Add(strRamenName);

                // increment the counter.
                player.PlayerScore.NoodlesCollected += 1;
            }


            return ScriptCommandDispatcher.Result.Success;
        }

        public bool IsValidSyntax(Variable[] args)
        {
            // # of parameters
            if (args.Length != 2)
                return false;

            if (args[0].ContainsString == false)
                return false;

            if (args[1].ContainsString == false)
                return false;

            return true;
        }

        public string CommandName
        {
            get
            {
                return "AddRamenToPlayerScore";
            }
        }

        public string[] ParameterDescriptions
        {
            get
            {
                return mDesc;
            }
        }

        /// <summary>
        /// Describes one parameter while IsValidSyntax demands two strings: ramen name, then player
        /// id.
        /// </summary>
        string[] mDesc = new string[]{
			"AddRamenToPlayerScore [PlayerToScoreOn]"
		   };

        public ScriptCommandDispatcher.CmdType CommandType
        {
            get
            {
                return ScriptCommandDispatcher.CmdType.Function;
            }
        }

        #endregion
    }
}
