/*
 * Implements GetElapsedTime, which reads a timestamp that MarkTime stored under an id. It writes
 * the game time elapsed since then, in whole milliseconds, into a named script variable. An id
 * with no entry yields 0 and an Incomplete result rather than a failure.
 */
using System;
using Manticore;
using Manticore.Objects.System;

namespace Ramen.Objects.System.Commands
{
    /// <summary>
    /// Script command taking a time entry id and the name of an output variable. It writes the
    /// game time in milliseconds since MarkTime marked that id.
    /// </summary>
    public class FN_GetElapsedTime : ICommand
    {
        #region ICommand Members
        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;
            // The id may come from a string or a property, while the output variable is taken by
            // its raw name, so the second argument names the variable to write instead of
            // supplying a value.
            string idname = args[0].StringOrPropertyValue;
            string outVar = args[1].RawStringValue;

            TimeSpan markedAt;
            if (idname == null || !FN_MarkTime.TryGetTimeEntry(idname, out markedAt))
            {
                // An id never marked reads as 0 ms, so a later IF on the variable still runs.
                ManticoreEngine.Logger.LogScript(CommandName, "INCOMPLETE", "No time entry was marked for: " + idname);
                hostProcessor.Runspace.SetVariable(outVar, 0);
                return ScriptCommandDispatcher.Result.Incomplete;
            }

            // Elapsed time is the processor's last total game time minus the marked time,
            // truncated to int: an id marked at 12.5 s and read at 15.25 s gives 2750.
            hostProcessor.Runspace.SetVariable(outVar, (int)(hostProcessor.LastGameTime.TotalGameTime - markedAt).TotalMilliseconds);
            return ScriptCommandDispatcher.Result.Success;
        }

        public bool IsValidSyntax(Variable[] args)
        {
            if (args.Length != 2)
                return false;

            // Execute indexes both arguments with no checks of its own, so it relies on this
            // method having confirmed two usable arguments.
            if (!args[0].ContainsStringOrProperty)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'Time ID' was not valid");
                return false;
            }

            if (!args[1].ContainsStringOrProperty)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'Out Var' was not valid");
                return false;
            }

            return true;
        }

        public string CommandName
        {
            get { return "GetElapsedTime"; }
        }

        public string[] ParameterDescriptions
        {
            get { return mDesc; }
        }
        private readonly string[] mDesc = new string[] { "GetElapsedTime [id], [out var]", "The name of time entry id", "The name of the local variable to write to" };

        public ScriptCommandDispatcher.CmdType CommandType
        {
            get { return ScriptCommandDispatcher.CmdType.Function; }
        }

        #endregion
    }
}
