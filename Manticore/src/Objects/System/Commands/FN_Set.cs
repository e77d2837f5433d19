namespace Manticore.Objects.System.Commands
{
    /// <summary>
    /// Sets a value to a variable
    /// </summary>
    public class FN_Set : ICommand
    {
        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            // The raw name is used so the identifier is taken literally rather than resolved as a
            // property. The value is copied into the runspace's own variable, so a later Add
            // changes that variable and never this line's literal.
            if (args[1].ContainsInteger)
                hostProcessor.Runspace.SetVariable(args[0].RawStringValue, args[1].IntegerValue);
            else
                hostProcessor.Runspace.SetVariable(args[0].RawStringValue, args[1].StringOrPropertyValue);
            // Set always succeeds; a variable that does not exist yet is created by SetVariable.
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;
            return ScriptCommandDispatcher.Result.Success;
        }

        public bool IsValidSyntax(Variable[] args)
        {
            if (args.Length != 2)
                return false;
            if (!args[0].ContainsStringOrProperty)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED",
                    "Parameter: 'Identifier' was not valid");
                return false;
            }
            // Quoted strings are stored as strings and integers as integers, as the value argument
            // says.
            if (!args[1].ContainsIntegerOrProperty && !args[1].ContainsStringOrProperty)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED",
                    "Parameter: 'Value' was not valid");
                return false;
            }
            return true;
        }

        public string CommandName
        {
            get { return "Set"; }
        }

        private readonly string[] mDesc =
        {
            "Set [variable], [int value | string value]", 
            "The name of variable to set", 
            "The integer value or if enclosed in quotes, the string value to set"
        };


        public string[] ParameterDescriptions
        {
            get { return mDesc; }
        }

        public ScriptCommandDispatcher.CmdType CommandType
        {
            get { return ScriptCommandDispatcher.CmdType.Function; }
        }
    }
}
