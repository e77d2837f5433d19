/*
 * Script command that closes a RUNONCE block: it accepts any arguments, tells the host processor
 * to advance its cursor, reports success, and classifies itself as a conditional end.
 */
using Microsoft.Xna.Framework;

namespace Manticore.Objects.System.Commands
{
    /// <summary>
    /// Closes a RUNONCE block; it only advances the cursor.
    /// </summary>
    public class COND_ENDRUNONCE : ICommand
    {
        private string[] mDesc = new string[] { 
            "Closes the RUNONCE block",
        };

        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            // Setting the cursor action is the command's only effect on the processor.
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;
            return ScriptCommandDispatcher.Result.Success;
        }

        #region ICommand Members

        public bool IsValidSyntax(Variable[] args)
        {
            // Any argument list passes, even null or empty, because the arguments are never read.
            return true;
        }

        public string CommandName
        {
            get { return "ENDRUNONCE"; }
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
