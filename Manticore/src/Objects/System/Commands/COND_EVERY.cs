
namespace Manticore.Objects.System.Commands
{
    public class COND_EVERY :
        ICommand
    {
        #region ICommand Members

        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            // One shared variable per runspace, so two EVERY blocks in the same script share this
            // countdown.
            const string Every_Counter = "$_every_interval";
            int interval = args[0].IntegerOrPropertyValue;
            int counter;

            //the "every" value is always going to be running, so we want to 
            //initialize this variable
            if (hostProcessor.Runspace.VariableExists(Every_Counter))
            {
                counter = hostProcessor.Runspace[Every_Counter].IntegerValue;
                // Milliseconds is only the millisecond component of the frame time, so frames of a
                // second or longer lose whole seconds.
                counter -= hostProcessor.LastGameTime.ElapsedGameTime.Milliseconds;
                hostProcessor.Runspace.SetVariable(Every_Counter, counter);

            }
            else
            {
                // The first call only seeds the countdown, so the block never runs on the first
                // pass unless the interval is 0 or less.
                hostProcessor.Runspace.SetVariable(Every_Counter, interval);
            }

            counter = hostProcessor.Runspace[Every_Counter].IntegerValue;
            

            //ok, so in the place where we would say start the counter, we just always
            //subtract the game time by by it.  Once we hit zero, advance. and reset
            if (counter <= 0)
            {
                // Resets to the full interval, discarding any overshoot; with 100 ms and 16 ms
                // frames it fires after 7 frames (112 ms).
                hostProcessor.Runspace.SetVariable(Every_Counter, interval);
                hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;
            }
            else
            {
                // Not due yet, so execution skips to the block's end.
                hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.UseEnd;
            }

            return ScriptCommandDispatcher.Result.Success;
        }

        private string[] mDesc = new string[] 
        {
            "EVERY [millisecond value]"
        };

        public bool IsValidSyntax(Variable[] args)
        {
            //first make sure there's only 1 parameter
            if (args.Length != 1)
            {
                return false;
            }

            //okay, we need a numeric or property value returning back a number
            if (!args[0].ContainsIntegerOrProperty)
            {
                ManticoreEngine.Logger.LogScript(this.CommandName, "FAILED",
                               "Parameter: 'Interval' was not valid");
                return false;
            }

            return true;
        }

        public string CommandName
        {
            get
            {
                return "EVERY";
            }
        }


        public string[] ParameterDescriptions
        {
            get
            {
                return this.mDesc;
            }
        }


        public ScriptCommandDispatcher.CmdType CommandType
        {
            get { return ScriptCommandDispatcher.CmdType.Conditional_Begin; }
        }

        #endregion
    }
}
