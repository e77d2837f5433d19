/*
 * Runs ManticoreScript through ScriptProcessor the way the engine does, one Update per frame, and
 * checks results through each processor's Runspace, the shared GlobalRunSpace and the console log.
 * Load and RunOneFrame build private processors, while RunGlobal uses the engine's shared pool.
 * Globals persist between scripts, so each test starts from a wiped GlobalRunSpace. Console output
 * is captured because errors and warnings are only visible there. The tests cover variables,
 * conditionals, timing, the global queue, and how malformed or failing scripts are logged and
 * stopped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Manticore;
using Manticore.Objects.System;
using Microsoft.Xna.Framework;
using Xunit;

namespace Ramen.Tests
{
    /// <summary>
    /// ManticoreScript run the way the engine runs it: a ScriptProcessor (an entity state's, or
    /// one of ManticoreEngine.GlobalScriptProcessor's pool) looks every command up in
    /// ManticoreEngine.ScriptDispatcher, and one Update(GameTime) is one frame.
    /// </summary>
    public class ScriptEngineTests : IDisposable
    {
        /// <summary>
        /// Kept so Dispose can put the real console back after the test has redirected it.
        /// </summary>
        private readonly TextWriter mConsole = Console.Out;
        private readonly StringWriter mLog = new StringWriter();

        /// <summary>
        /// xUnit builds a new instance for each test, so this setup runs before every test.
        /// </summary>
        public ScriptEngineTests()
        {
            // ManticoreEngine.Logger writes to the console, so the log is read from here.
            Console.SetOut(mLog);
            // Clears globals such as g_door and g_count that earlier tests set, so one test cannot
            // see another's values.
            ManticoreEngine.GlobalRunSpace.WipeMemory();
        }

        public void Dispose()
        {
            Console.SetOut(mConsole);
        }

        /// <summary>
        /// Only elapsed time is set and total time stays zero, which suits commands that count
        /// frame durations, such as Wait and EVERY.
        /// </summary>
        private static GameTime Frame(int elapsedMs)
        {
            return new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(elapsedMs));
        }

        /// <summary>A frame at the given total game time.</summary>
        private static GameTime At(int totalMs)
        {
            // Only total game time matters here; MarkTime and GetElapsedTime are tested with it.
            return new GameTime(TimeSpan.FromMilliseconds(totalMs), TimeSpan.FromMilliseconds(16));
        }

        /// <summary>
        /// The continuous flag makes the script start again from its first line on each Update;
        /// false runs it through once.
        /// </summary>
        private static ScriptProcessor Load(bool continuous, params string[] lines)
        {
            ScriptProcessor sp = new ScriptProcessor();
            sp.LoadScript(string.Join("\n", lines), continuous);
            return sp;
        }

        /// <summary>Loads a one-shot script and runs one frame of it.</summary>
        private static ScriptProcessor RunOneFrame(params string[] lines)
        {
            ScriptProcessor sp = Load(false, lines);
            sp.Update(Frame(16));
            return sp;
        }

        /// <summary>
        /// Goes through the engine's shared pool, so what it sets lands in GlobalRunSpace rather
        /// than a private Runspace.
        /// </summary>
        private static void RunGlobal(string script)
        {
            ManticoreEngine.GlobalScriptProcessor.LoadScript(script, false, null, null);
            ManticoreEngine.GlobalScriptProcessor.Update(Frame(16));
        }

        private static bool Has(ScriptProcessor sp, string name)
        {
            return sp.Runspace.VariableExists(name);
        }

        private static string Str(ScriptProcessor sp, string name)
        {
            // Returns "<unset>" for a variable that was never created, so it stays distinct from a
            // variable that holds the string "null".
            return Has(sp, name) ? sp.Runspace[name].StringValue : "<unset>";
        }

        #region Variables

        [Fact]
        public void Set_StoresValuesThatLaterLinesReadThroughTheirDollarNames()
        {
            ScriptProcessor sp = RunOneFrame("Set $hp, 5", "Set $name, \"Ninja\"", "Set $copy, $hp");

            Assert.Equal(5, sp.Runspace["$hp"].IntegerValue);
            Assert.Equal("Ninja", sp.Runspace["$name"].StringValue);
            Assert.Equal(5, sp.Runspace["$copy"].IntegerValue);
        }

        [Theory]
        [InlineData("$n")]
        [InlineData("n")]   // the bare-name form
        public void Add_AddsToTheValueSetGave_OnEveryPassOfALoopingScript(string name)
        {
            // Each pass runs Set and then Add again, so the value is 5 + 2 = 7 after every frame
            // instead of climbing to 9.
            ScriptProcessor sp = Load(true, "Set " + name + ", 5", "Add " + name + ", 2");

            sp.Update(Frame(16));
            Assert.Equal(7, sp.Runspace[name].IntegerValue);
            sp.Update(Frame(16));
            Assert.Equal(7, sp.Runspace[name].IntegerValue);
        }

        [Fact]
        public void SetGlobal_InOneScript_IsReadByGetGlobalInAnother_AndAnUnsetGlobalReadsAsNull()
        {
            RunGlobal("SetGlobal g_door, \"open\"");

            // The second GetGlobal shows that an unset global is written as the value "null", not
            // left missing.
            ScriptProcessor sp = RunOneFrame("GetGlobal g_door, $door", "GetGlobal g_never_set, $other");

            Assert.Equal("open", Str(sp, "$door"));
            Assert.Equal("null", Str(sp, "$other"));
        }

        [Fact]
        public void SetGlobal_OfANumber_KeepsTheNumber()
        {
            RunGlobal("SetGlobal g_count, 3");

            ScriptProcessor sp = RunOneFrame("GetGlobal g_count, $count");

            // Kept as a number all the way, so IF can compare it and the game can read IntegerValue.
            Assert.Equal(3, ManticoreEngine.GlobalRunSpace["g_count"].IntegerValue);
            Assert.Equal(3, sp.Runspace["$count"].IntegerValue);
        }

        #endregion

        #region Conditionals

        [Theory]
        [InlineData("ALERT", true)]
        [InlineData("IDLE", false)]
        public void IfElse_RunsTheBodyWhenTrue_AndTheElseWhenFalse(string state, bool isAlert)
        {
            ScriptProcessor sp = RunOneFrame(
                "Set $state, \"" + state + "\"",
                "IF $state, ==, \"ALERT\"",
                "Set $then, 1",
                "ELSE",
                "Set $else, 1",
                "ENDIF",
                "Set $after, 1");

            Assert.Equal(isAlert, Has(sp, "$then"));
            Assert.Equal(!isAlert, Has(sp, "$else"));
            Assert.True(Has(sp, "$after"));
        }

        [Fact]
        public void If_FalseWithoutElse_SkipsToItsEndIf()
        {
            ScriptProcessor sp = RunOneFrame(
                "Set $state, \"IDLE\"",
                "IF $state, ==, \"ALERT\"",
                "Set $then, 1",
                "ENDIF",
                "Set $after, 1");

            Assert.False(Has(sp, "$then"));
            Assert.True(Has(sp, "$after"));
        }

        [Fact]
        public void If_ComparesANumberHeldInAVariable()
        {
            ScriptProcessor sp = RunOneFrame(
                "Set $distance, 150",
                "IF $distance, <, 200",
                "Set $near, 1",
                "ENDIF");

            Assert.True(Has(sp, "$near"));
        }

        [Fact]
        public void RunOnce_RunsOnTheFirstPassOnly_AndAtRandomByItsChance()
        {
            // Set $passes 0 runs only on the first pass, and Add runs on every pass: 0+1, then 2,
            // then 3 after three frames. ATRANDOM 100 always fires and ATRANDOM 0 never does.
            ScriptProcessor sp = Load(true,
                "RUNONCE", "Set $passes, 0", "ENDRUNONCE",
                "Add $passes, 1",
                "ATRANDOM 100", "Set $always, 1", "ENDATRANDOM",
                "ATRANDOM 0", "Set $never, 1", "ENDATRANDOM");

            for (int frame = 0; frame < 3; frame++)
                sp.Update(Frame(16));

            Assert.Equal(3, sp.Runspace["$passes"].IntegerValue);
            Assert.True(Has(sp, "$always"));
            Assert.False(Has(sp, "$never"));
        }

        #endregion

        #region Timing

        [Fact]
        public void Every_RunsItsBodyOncePerInterval()
        {
            // Every pass first resets $fired to "no", so "yes" shows only on passes where the
            // EVERY body ran.
            ScriptProcessor sp = Load(true, "Set $fired, \"no\"", "EVERY 100", "Set $fired, \"yes\"", "ENDEVERY");
            List<string> fired = new List<string>();

            for (int frame = 0; frame < 5; frame++)
            {
                sp.Update(Frame(50));
                fired.Add(Str(sp, "$fired"));
            }

            // The first pass starts the count; the body runs each time another 100 ms have passed.
            Assert.Equal(new[] { "no", "no", "yes", "no", "yes" }, fired);
        }

        [Fact]
        public void Wait_PausesTheScriptUntilItsTimeHasPassed()
        {
            // A one-shot script, so once the last line has run ScriptRunning becomes false.
            ScriptProcessor sp = Load(false, "Set $before, 1", "Wait 100", "Set $after, 1", "Wait 150", "Set $later, 1");

            sp.Update(Frame(50));   // runs up to the Wait
            Assert.True(Has(sp, "$before"));
            Assert.False(Has(sp, "$after"));

            sp.Update(Frame(50));   // 50 ms waited
            Assert.False(Has(sp, "$after"));

            // The frame that ends the first Wait also runs on to the second Wait and starts its
            // 150 ms count.
            sp.Update(Frame(50));   // 100 ms waited
            Assert.True(Has(sp, "$after"));

            // The next Wait counts its own time, not what is left of the one before.
            sp.Update(Frame(100));
            Assert.False(Has(sp, "$later"));
            sp.Update(Frame(50));
            Assert.True(Has(sp, "$later"));
            Assert.False(sp.ScriptRunning);
        }

        [Fact]
        public void GlobalScript_LoadedWhileEveryProcessorIsBusy_IsQueuedAndRunsOnceOneIsFree()
        {
            MultiScriptProcessor pool = ManticoreEngine.GlobalScriptProcessor;
            // The pool is shared with every other test, so it is emptied before and after to stop
            // leftover scripts from holding processors.
            pool.FlushProcessors();
            try
            {
                // The pool has eight processors.
                for (int i = 0; i < 8; i++)
                    pool.LoadScript("Wait 100", false, null, null);
                // The ninth script finds no free processor and has to wait in the queue.
                pool.LoadScript("SetGlobal g_queued, 1", false, null, null);

                pool.Update(Frame(16));
                Assert.False(ManticoreEngine.GlobalRunSpace.VariableExists("g_queued"));
                // 16 + 100 ms passes the Wait 100 on every processor, which frees them for the
                // queued script. The next frame runs it.
                pool.Update(Frame(100));    // the waits end and the queued script takes a processor
                pool.Update(Frame(16));
                Assert.True(ManticoreEngine.GlobalRunSpace.VariableExists("g_queued"));
            }
            finally
            {
                pool.FlushProcessors();
            }
        }

        [Fact]
        public void MarkTime_InOneScript_GivesGetElapsedTimeInAnother_TheGameMillisecondsSince()
        {
            // Game commands, added the way GameMain.SetupExtendedScripts adds them.
            ManticoreEngine.ScriptDispatcher.AddCommand(new Ramen.Objects.System.Commands.FN_MarkTime());
            ManticoreEngine.ScriptDispatcher.AddCommand(new Ramen.Objects.System.Commands.FN_GetElapsedTime());

            Load(false, "MarkTime \"alarm\"").Update(At(1000));
            ScriptProcessor sp = Load(false, "GetElapsedTime \"alarm\", $t", "GetElapsedTime \"never_marked\", $u");
            // GetElapsedTime measures total game time since the mark: 1250 − 1000 = 250. A name
            // that was never marked yields 0 and a log line.
            sp.Update(At(1250));

            Assert.Equal(250, sp.Runspace["$t"].IntegerValue);
            Assert.Equal(0, sp.Runspace["$u"].IntegerValue);
            Assert.Contains("GetElapsedTime [INCOMPLETE] No time entry was marked for: never_marked", mLog.ToString());
        }

        #endregion

        #region Errors

        [Theory]
        [InlineData("Add $missing, 1", "Could not find identifier during ADD: $missing", true)]  // warned, goes on
        [InlineData("IF $missing, ==, 1\nENDIF", "IF [FAILED] Type mismatch", false)]           // stops the script
        public void MissingVariable_IsLogged(string lines, string logged, bool scriptGoesOn)
        {
            // The test data's lines come first and Set $after last, so whether $after exists shows
            // whether the script kept running past the error.
            ScriptProcessor sp = RunOneFrame(lines, "Set $after, 1");

            Assert.Contains(logged, mLog.ToString());
            Assert.Equal(scriptGoesOn, Has(sp, "$after"));
        }

        [Fact]
        public void UnknownCommand_IsLoggedAndStopsTheScript()
        {
            // The unknown command is only found while running, so the line before it has already
            // run when the script stops.
            ScriptProcessor sp = RunOneFrame("Set $a, 1", "Bogus 1", "Set $b, 1");

            Assert.True(Has(sp, "$a"));
            Assert.False(Has(sp, "$b"));
            Assert.False(sp.ScriptRunning);
            Assert.Contains("Bogus [UNAVAILABLE]", mLog.ToString());
        }

        [Theory]
        [InlineData("ENDIF")]           // closes a block that was never opened
        [InlineData("Set $b, 12abc")]   // a number that does not parse
        [InlineData("IF $a, ==, 2")]    // an IF that is never closed
        public void MalformedScript_IsRejectedBeforeAnyLineRuns(string badLine)
        {
            // These faults are caught when the script loads, so even the valid first line never
            // runs and $a stays unset.
            ScriptProcessor sp = RunOneFrame("Set $a, 1", badLine, "Set $c, 1");

            Assert.False(Has(sp, "$a"));
            Assert.False(sp.ScriptRunning);
            Assert.Contains("Could not execute script: Errors in script", mLog.ToString());
        }

        #endregion
    }
}
