/*
 * Script function without arguments that makes the in-game HUD appear. It always advances the
 * script cursor and reports success.
 */
using Manticore;
using Manticore.Objects;
using Manticore.Objects.System;
using Ramen.Objects.System;

namespace Ramen.Objects.System.Commands
{
    public class FN_ShowInGameHUD : ICommand
    {
        private string[] mDesc = new string[]
        {
            "ShowInGameHUD"
        };

        #region Execution

        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;
            
            // If the in-game HUD is already up only visibility is restored; otherwise (another mode,
            // or a fade screen in its place) switching mode brings the HUD up.
            if (Globals.HUDManager.Mode == HUDManager.HUDMode.InGamePlaying && Globals.HUDManager.CurrentHUD is InGameHUD)
            {
                Globals.HUDManager.HUDVisible = true;
            }
            else
            {
                Globals.HUDManager.SetHUDMode(HUDManager.HUDMode.InGamePlaying);
            }

            return ScriptCommandDispatcher.Result.Success;
        }

        public bool IsValidSyntax(Variable[] args)
        {
            // Any arguments are accepted and are ignored by Execute.
            return true;
        }

        #endregion

        #region Accessors

        public string CommandName
        {
            get { return "ShowInGameHUD"; }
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
