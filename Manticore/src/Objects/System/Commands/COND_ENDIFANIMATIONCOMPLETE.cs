/*
 * Script command that closes an ENDIFANIMATIONCOMPLETE block. It accepts any arguments, tells the
 * host processor to advance to the next line and always reports success. Its CommandType marks it
 * as a Conditional_End.
 */
using Manticore.Objects;
using Microsoft.Xna.Framework;

namespace Manticore.Objects.System.Commands
{
    public class COND_ENDIFANIMATIONCOMPLETE : ICommand
    {
        /// <summary>
        /// The only entry is the usage name, since the command takes no parameters.
        /// </summary>
        private string[] mDesc = new string[1] { "ENDIFANIMATIONCOMPLETE" };

        #region ICommand Members

        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;
            return ScriptCommandDispatcher.Result.Success;
        }

        public bool IsValidSyntax(Variable[] args)
        {
            return true;
        }

        public string CommandName
        {
            get { return @"ENDIFANIMATIONCOMPLETE"; }
        }

        public string[] ParameterDescriptions
        {
            get { return mDesc; }
        }

        public ScriptCommandDispatcher.CmdType CommandType
        {
            get { return ScriptCommandDispatcher.CmdType.Conditional_End; }
        }

        #endregion
    }
}
