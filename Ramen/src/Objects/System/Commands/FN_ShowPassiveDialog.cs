/*
 * Implements ShowPassiveDialog, which shows one line of passive text on the in-game HUD. The
 * command always advances the cursor and reports Success. When the HUD is in another mode or the
 * text is empty, nothing is shown and the script simply moves on.
 */
using System;
using Manticore;
using Manticore.Objects.System;

namespace Ramen.Objects.System.Commands
{
    public class FN_ShowPassiveDialog : ICommand
    {
        #region ICommand Members

        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;
            string text = args[0].StringValue;

            // Null or empty text is dropped here just like text arriving outside InGamePlaying
            // mode, so a blank argument is not treated as an error.
            if (Globals.HUDManager.Mode == HUDManager.HUDMode.InGamePlaying && !String.IsNullOrEmpty(text) )
            {
                (Globals.HUDManager.CurrentHUD as InGameHUD).ShowPassiveText(text);
            }
            return ScriptCommandDispatcher.Result.Success;
        }

        public bool IsValidSyntax(Variable[] args)
        {
            if (args.Length != 1)
                return false;

            if (!args[0].ContainsString)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'Text' was not valid");
                return false;
            }

            return true;
        }

        public string CommandName
        {
            get { return "ShowPassiveDialog"; }
        }

        public string[] ParameterDescriptions
        {
            get { return mDesc; }
        }
        private string[] mDesc = new string[] {  "ShowPassiveDialog [text]", "Text to display"};

        public ScriptCommandDispatcher.CmdType CommandType
        {
            get { return ScriptCommandDispatcher.CmdType.Function; }
        }

        #endregion
    }
}
