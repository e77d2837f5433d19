/*
 * Implements the FadeOut script command, which takes one colour name and switches the HUD into its
 * fade-out-screen mode with that colour. The argument is first checked for count and string
 * content, then parsed into the FadingScreen colour enum. Either failure is logged and reported as
 * Failed.
 */
using System;
using Manticore;
using Manticore.Objects.System;

namespace Ramen.Objects.System.Commands
{
    public class FN_FadeOut : ICommand
    {
        #region ICommand Members

        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            // A syntax failure returns before the cursor action is set, whereas a bad colour name
            // below returns after the action has already been set to Advance.
            if (!IsValidSyntax(args))
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Syntax Error");
                return ScriptCommandDispatcher.Result.Failed;
            }
           
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;
            FadingScreen.ColorMode color;
            try
            {
                // Parsing ignores case, so black and BLACK both match; a name that matches no enum
                // member throws ArgumentException.
                color = (FadingScreen.ColorMode)Enum.Parse(typeof(FadingScreen.ColorMode), args[0].StringOrPropertyValue, true);
            }
            catch (ArgumentException)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Invalid color choice");
                return ScriptCommandDispatcher.Result.Failed;
            }
            Globals.HUDManager.SetHUDMode(HUDManager.HUDMode.FadeOutScreen, color);
           
            return ScriptCommandDispatcher.Result.Success;
        }

        public bool IsValidSyntax(Variable[] args)
        {
            if (args.Length != 1)
                return false;

            if (!args[0].ContainsString)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'Color' was not valid");
                return false;
            }

            return true;
        }

        public string CommandName
        {
            get { return "FadeOut"; }
        }

        public string[] ParameterDescriptions
        {
            get { return mDesc; }
        }
        /// <summary>
        /// The first entry is the usage line and the second describes the single colour parameter.
        /// </summary>
        private string[] mDesc = new string[] { "FadeOut [Color]", "Black or White"};

        public ScriptCommandDispatcher.CmdType CommandType
        {
            get { return ScriptCommandDispatcher.CmdType.Function; }
        }

        #endregion
    }
}
