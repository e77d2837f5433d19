/*
 * Script command HideInGameHUD: hides the in-game HUD, tells the script processor to advance to
 * the next step and reports success.
 */
using Ramen.Objects;
using Manticore;
using Manticore.Objects;
using Manticore.Objects.System;

namespace Ramen.Objects.System.Commands
{
    public class FN_HideInGameHUD : ICommand
    {
        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;
            Globals.HUDManager.HUDVisible = false;
            return ScriptCommandDispatcher.Result.Success;
        }

        /// <summary>
        /// Accepts any argument list, including an empty one, because Execute reads no arguments.
        /// </summary>
        public bool IsValidSyntax(Variable[] args)
        {
            return true;
        }

        public string CommandName
        {
            get { return "HideInGameHUD"; }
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
        /// Holds just the usage line, since the command takes no parameters.
        /// </summary>
        private string[] mDesc =
        {
		    "HideInGameHUD"
		};
    }
}
