using Manticore;


namespace Manticore.Objects.System.Commands
{
    /// <summary>
    /// Logs a request to exit the game and advances the script
    /// </summary>
    public class FN_ExitGame :
        ICommand
    {
        #region ICommand Members

        /// <summary>
        /// Only logs the request and advances the cursor; nothing here stops the game loop.
        /// </summary>
        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {

            ManticoreEngine.Logger.LogMessage("Exit Game requested");
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;
            return ScriptCommandDispatcher.Result.Success;
        }


        /// <summary>
        /// Arguments exclude the command token, so a bare "ExitGame" with no parameters passes.
        /// </summary>
        public bool IsValidSyntax(Variable[] args)
        {
            return (args.Length == 0);
        }


        public string CommandName
        {
            get
            { 
                return "ExitGame"; 
            }
        }


        public string[] ParameterDescriptions
        {
            get
            { 
                return new string[] {
					"Exits the game"
				}; 
            }
        }


        public ScriptCommandDispatcher.CmdType CommandType
        {
            get
            { 
                return ScriptCommandDispatcher.CmdType.Function; 
            }
        }

        #endregion
    }
}
