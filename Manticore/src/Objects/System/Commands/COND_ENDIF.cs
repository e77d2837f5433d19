namespace Manticore.Objects.System.Commands
{
    using Manticore.Objects;

    /// <summary>
    /// Implements the COND_ENDIF Command for the Manticore Script Engine
    /// </summary>
    public class COND_ENDIF : ICommand
    {
        #region ICommand Properties / Methods

        /// <summary>
        /// Executes the command
        /// </summary>
        /// <param name="hostProcessor"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            // ENDIF only marks the end of a conditional block, so it moves the cursor on by one
            // and does no other work.
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;
            return ScriptCommandDispatcher.Result.Success;
        }

        /// <summary>
        /// Returns true if the syntax of the command matches its own validation syntax
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public bool IsValidSyntax(Variable[] args)
        {
            // ENDIF takes no arguments, so any argument list passes this check.
            return true;
        }

        #endregion

        #region ICommand Public Properties

        /// <summary>
        /// Returns the Command Name
        /// </summary>
        public string CommandName
        {
            get { return "ENDIF"; }
        }

        /// <summary>
        /// Returns the description used for auto-complete syntax help
        /// </summary>
        public string[] ParameterDescriptions
        {
            get { return mDesc; }
        }

        /// <summary>
        /// Returns the command type of the command
        /// </summary>
        public ScriptCommandDispatcher.CmdType CommandType
        {
            // Conditional_End is the type that lets the dispatcher pair this command with the
            // conditional block it closes.
            get { return ScriptCommandDispatcher.CmdType.Conditional_End; }
        }

        #endregion

        #region ICommand Private Variables

        /// <summary>
        /// Private Member variables
        /// </summary>
        string[] mDesc = { "ENDIF" };

        #endregion
    }
}
