using System;
using System.Collections.Generic;
using Manticore;
using Manticore.Objects;
using Manticore.Objects.System;

using Microsoft.Xna.Framework.Input;

namespace Ramen.Objects.System.Commands
{
    /// <summary>
    /// MarkTime reads the timer id supplied by the user of the command (the key to the
    /// RunTime Property) and records the current game time under it; GetElapsedTime reads it.
    /// </summary>
    /// <example>MarkTime</example>
    /// <param name="Title">MarkTime</param>
    /// <param name="Hooks">
    /// <value>The identity of an entry in the RunTime Property. (string value that is unique).</value>
    /// </param>
    public class FN_MarkTime : ICommand
    {
        #region ICommand Members

        /// <summary>
        /// The time entries: the game time of the last MarkTime for each id. Shared by every
        /// script, so an entry marked in one state or script can be read from another.
        /// </summary>
        private static Dictionary<string, TimeSpan> mTimeEntries = new Dictionary<string, TimeSpan>();

        /// <summary>
        /// Gives the game time marked under id; false when MarkTime never ran for it.
        /// </summary>
        public static bool TryGetTimeEntry(string id, out TimeSpan markedAt)
        {
            return mTimeEntries.TryGetValue(id, out markedAt);
        }

        private string[] mDesc = new string[]{
			"MarkTime [id]",
			"ID of time entry"
		   };

        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;

            // Parameter[0] 
            // Will always be a string because the value would be FETCHed from the RunTime Property. 
            // As such we need to check if it has PROPERTY value, and then dereference it
            // or we just want to use the value stored in here... 
            string runtimekey = args[0].StringOrPropertyValue;
            if (runtimekey == null)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'ID' was not valid");
                return ScriptCommandDispatcher.Result.Failed;
            }

            // Marking an id again restarts its time.
            mTimeEntries[runtimekey] = hostProcessor.LastGameTime.TotalGameTime;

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
