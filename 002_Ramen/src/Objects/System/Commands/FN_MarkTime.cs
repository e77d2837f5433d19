using Manticore;
using Manticore.Objects;
using Manticore.Objects.System;

using Microsoft.Xna.Framework.Input;

namespace Ramen.Objects.System.Commands
{
    /// <summary>
    /// MarkTime reads the timer id supplied by the user of the command (the key to the
    /// RunTime Property). No time value is stored.
    /// </summary>
    /// <example>MarkTime</example>
    /// <param name="Title">MarkTime</param>
    /// <param name="Hooks">
    /// <value>The identity of an entry in the RunTime Property. (string value that is unique).</value>
    /// </param>
    public class FN_MarkTime : ICommand
    {
        #region ICommand Members

        private string[] mDesc = new string[]{
			"MarkTime [id]",
			"ID of time entry"
		   };

        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            // Advances the cursor; reads the id only, nothing is recorded.
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;

            // Parameter[0] 
            // Will always be a string because the value would be FETCHed from the RunTime Property. 
            // As such we need to check if it has PROPERTY value, and then dereference it
            // or we just want to use the value stored in here... 
            string runtimekey = args[0].StringOrPropertyValue;

            return ScriptCommandDispatcher.Result.Success;
        }

        public bool IsValidSyntax(Variable[] args)
        {
            if (args.Length != 1)
                return false;

            // NOTE: We are testing if ID was a name (in quotes) or a VARIABLE...
            // ID must either be refering to a variable or a name... it cannot just be data (ints, floats).
            if (args[0].ContainsStringOrProperty == false)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'ID' was not valid");
                return false;
            }

            return true;
        }

        public string CommandName
        {
            get
            {
                return "MarkTime";
            }
        }

        public string[] ParameterDescriptions
        {
            get
            {
                return mDesc;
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
