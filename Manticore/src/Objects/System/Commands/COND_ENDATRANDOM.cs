/*
 * Script command ENDATRANDOM that closes an ATRANDOM conditional block; it does no work of its own
 * beyond advancing the script cursor.
 */
using Microsoft.Xna.Framework;

namespace Manticore.Objects.System.Commands
{
    public class COND_ENDATRANDOM : ICommand
    {
        private string[] mDesc = new string[] { "ENDATRANDOM" };

        /// <summary>
        /// Always advances and succeeds, whatever the arguments, so reaching the block end never
        /// stalls the script.
        /// </summary>
        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;
            return ScriptCommandDispatcher.Result.Success;
        }

        #region ICommand Members

        /// <summary>
        /// Any argument list is accepted, including an empty one.
        /// </summary>
        public bool IsValidSyntax(Variable[] args)
        {
            return true;
        }

        public string CommandName
        {
            get { return "ENDATRANDOM"; }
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
