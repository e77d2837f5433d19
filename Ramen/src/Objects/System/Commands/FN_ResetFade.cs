/*
 * Implements the ResetFade script command, which puts the HUD manager into its InstantInScreen
 * mode and lets the script advance. It takes no arguments, and IsValidSyntax accepts any argument
 * list.
 */
using Manticore.Objects.System;
using Manticore.Objects.System.Tasks;
using static Manticore.Graphics.DisplayList;
using Microsoft.Xna.Framework;
using Manticore;
using Ramen.Objects.System.UI;

namespace Ramen.Objects.System.Commands
{
    public class FN_ResetFade : ICommand
    {
        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;
            Globals.HUDManager.SetHUDMode(HUDManager.HUDMode.InstantInScreen);

            return ScriptCommandDispatcher.Result.Success;
        }


        public bool IsValidSyntax(Variable[] args)
        {
            // Any argument count passes; Execute never reads args.
            return true;
        }

        public string CommandName
        {
            get { return "ResetFade"; }
        }

        /// <summary>
        /// Only the usage line, since the command has no parameters.
        /// </summary>
        private string[] mDesc = new string[] { "ResetFade" };

        public string[] ParameterDescriptions
        {
            get
            {
                return mDesc;
            }
        }

        public ScriptCommandDispatcher.CmdType CommandType
        {
            get { return ScriptCommandDispatcher.CmdType.Function; }
        }
    }
}
