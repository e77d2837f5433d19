using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using CoreData2D; 

namespace Manticore.Objects.System.Commands
{
    /// <summary>
    /// A closing marker for an ENDIFONGROUND block; all the branching is done by the opening
    /// command and the dispatcher, so this only lets the cursor move on.
    /// </summary>
    public class COND_ENDIFONGROUND : ICommand
    {
        #region Public Interface

        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            // No matter what the result, we should ALWAYS advance the instruction cursor
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;

            // Always succeed, as it does nothing
            return ScriptCommandDispatcher.Result.Success;
        }

        public bool IsValidSyntax(Variable[] args)
        {
            // Any arguments are accepted, because the marker ignores them.
            return true;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The name used to reference this command.  Case-Insensitive.
        /// </summary>
        public string CommandName
        {
            get { return "ENDIFONGROUND"; }
        }

        /// <summary>
        /// An array of descriptoions, in the form of strings, for all the 
        /// acceptable parameters to this command.
        /// </summary>
        public string[] ParameterDescriptions
        {
            get { return mDesc; }
        }

        /// <summary>
        /// A command type to specify the type of action this command will take
        /// </summary>
        public ScriptCommandDispatcher.CmdType CommandType
        {
            get { return ScriptCommandDispatcher.CmdType.Conditional_End; }
        }

        #endregion

        // Private Data Members
        private string[] mDesc = { "ENDIFONGROUND" };
    }
}
