/*
 * Script command that fades the screen in. Execute first checks for exactly one string argument,
 * then parses it into a fading color mode ignoring case, and hands that mode to the HUD manager as
 * a fade-in screen. A bad argument count, a non-string argument or an unknown color name each
 * return Failed with a log entry, and the HUD is never touched.
 */
using System;
using Manticore;
using Manticore.Objects.System;
using Ramen.Objects.System;

namespace Ramen.Objects.System.Commands
{
    public class FN_FadeIn : ICommand
    {
        private string[] mDesc = new string[] 
        { 
            "FadeIn [Color]",
            "Black or White"
        };

        #region Execution

        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            // Execute validates for itself, so a call with no arguments fails cleanly instead of
            // throwing on args[0].
            if (IsValidSyntax(args) == false)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Syntax Error");
                return ScriptCommandDispatcher.Result.Failed;
            }

            // Pausing is set after validation, so a syntax error leaves the cursor action
            // unchanged.
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;

            FadingScreen.ColorMode mode;
            try
            {
                // Case-insensitive parse so "black" and "Black" both work; an unknown name throws
                // ArgumentException.
                mode = (FadingScreen.ColorMode)Enum.Parse(typeof(FadingScreen.ColorMode), args[0].StringOrPropertyValue, true);
            }
            catch (ArgumentException)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Invalid color choice");
                return ScriptCommandDispatcher.Result.Failed;
            }

            // Only reached after a successful parse, so the HUD always gets a defined color mode.
            Globals.HUDManager.SetHUDMode(HUDManager.HUDMode.FadeInScreen, mode);

            return ScriptCommandDispatcher.Result.Success;
        }

        public bool IsValidSyntax(Variable[] args)
        {
            // A wrong count returns false without logging here; Execute's "Syntax Error" entry is
            // the only trace.
            if (args.Length != 1)
            {
                return false;
            }
            else if (args[0].ContainsString == false)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'Color' was not valid");
                return false;
            }

            return true;
        }

        #endregion

        #region Accessors

        public string CommandName
        {
            get { return "FadeIn"; }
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
