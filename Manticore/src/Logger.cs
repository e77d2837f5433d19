using System;

namespace Manticore
{
    /// <summary>
    /// The engine's log. Each entry is written to the console with its kind.
    /// </summary>
    public class Logger
    {
        #region Logging Methods
        public void LogMessage(string message)
        {
            Write("MESSAGE", message);
        }

        public void LogWarning(string message)
        {
            Write("WARNING", message);
        }

        public void LogError(string message)
        {
            Write("ERROR", message);
        }

        /// <summary>
        /// Logs the result of a script command; status is a Result name or FAILED/INCOMPLETE/UNAVAILABLE.
        /// </summary>
        public void LogScript(string commandName, string status, string message)
        {
            Write("SCRIPT", string.Format("{0} [{1}] {2}", commandName, status, message));
        }

        public void LogEx(Exception ex)
        {
            Write("EXCEPTION", ex.ToString());
        }

        private void Write(string kind, string message)
        {
            Console.WriteLine("[{0}] {1}", kind, message);
        }
        #endregion
    }
}
