using System.Xml.Serialization;

namespace Manticore.Objects.System.Commands
{
    /// <summary>
    /// Restarts an executing script at the position of the start of script line.
    /// </summary>
   public class FN_RestartScript :
        ICommand
    {
        #region ICommand Members

        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            // Sends the cursor back to the script's start line on the next step rather than
            // advancing.
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Restart;
            return ScriptCommandDispatcher.Result.Success;
        }

        private readonly string[] mDesc = new string[] 
        {
            "RestartScript",
        };

        /// <summary>
        /// Ignores any paramters it gets
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public bool IsValidSyntax(Variable[] args)
        {
            // Any argument count is accepted, including extra parameters, which are ignored.
            return true;
        }

        public string CommandName
        {
            get { return "RestartScript"; }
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
