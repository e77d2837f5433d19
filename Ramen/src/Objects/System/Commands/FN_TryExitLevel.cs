using Manticore;
using Manticore.Objects;
using Manticore.Objects.System;
using Manticore.Physics;

using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace Ramen.Objects.System.Commands
{
    /// <summary>
    /// Opens the level won menu once the players have collected enough noodles for the level.
    /// </summary>
    /// <example>TryExitLevel</example>
    public class FN_TryExitLevel : ICommand
    {
        /// <summary>
        /// Documents one Player argument, but IsValidSyntax accepts only zero arguments.
        /// </summary>
        readonly string[] mDesc = new string[]{
			"TryExitLevel [Player]",
			"The player who is triggering the level exit."
		   };

        #region ICommand Members

        public virtual ScriptCommandDispatcher.Result Execute
                (ScriptProcessor hostProcessor, Variable[] args)
        {
            // Stalls the script cursor so the command is run again on later updates until the
            // level can be exited.
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Yield;


            // Don't add up noodle count per player, because all
            // the players are using the same SCORE object.
            int total = 0;

            // Summed over all players but compared against one level par, so with shared scores
            // the total grows with the player count.
            foreach (PlayerEntity it in ManticoreEngine.GOM.Players)
            {
                // total is for single player games...
                total += it.PlayerScore.NoodlesCollected;
            }



            // The mode check makes the transition happen once even though the stalled command
            // repeats every update.
            if (total >= Globals.CurrentLevelPar.NoodlesCollected &&
                Globals.HUDManager.Mode != HUDManager.HUDMode.LevelWonMenu)
            {
                Globals.HUDManager.SetHUDMode(HUDManager.HUDMode.LevelWonMenu);
                Globals.GameModeMgr.CurrentMode.ExecMode =
                            GameMode.ExecutionMode.Paused_Partial;
                // The level is exited, so the script moves on and ends instead of opening the
                // menu again once Next or Retry has closed it.
                hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;

                // SOUND EFFECT PLAYED IN "HUD::HUDLevelWonMenu.cs::Initialize()"
                // OTHERWISE, this script cmd gets executed multiple times
                // and we only want the sound to play ONCE...
            }



            return ScriptCommandDispatcher.Result.Success;
        }

        public bool IsValidSyntax(Variable[] args)
        {
            if (args.Length != 0)
                return false;

            return true;
        }

        public string CommandName
        {
            get
            {
                return "TryExitLevel";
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

        #endregion
    }
}
