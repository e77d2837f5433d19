/*
 * Script command BlackOut: it takes any arguments, lets the script continue at the next line and
 * switches the HUD to an instant black screen.
 */
using Manticore.Objects.System;
using Ramen.Objects.System.Level;
using Manticore;

namespace Ramen.Objects.System.Commands
{
    public class FN_BlackOut : ICommand
    {
        #region ICommandImplementation

        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            // Advance is set so the processor moves on after this command, and the command always
            // reports Success.
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;
            Globals.HUDManager.SetHUDMode(HUDManager.HUDMode.InstantOutScreen);
            return ScriptCommandDispatcher.Result.Success;
        }

        public bool IsValidSyntax(Variable[] args)
        {
            // Any argument list passes, including an empty one.
            return true;
        }
        
        public string CommandName
        {
            get { return "BlackOut"; }
        }
        
        public string[] ParameterDescriptions
        {
            get { return mDesc; }
        }
        
        public ScriptCommandDispatcher.CmdType CommandType
        {
            get
            {
                return ScriptCommandDispatcher.CmdType.Function;
            }
        }

        private string[] mDesc = new string[]{
            "BlackOut"
		};

        #endregion
    }
}
