/*
 * Implements the script command Add, which increments an existing variable in the host processor's
 * runspace. IsValidSyntax accepts exactly two arguments: an identifier and a value that may be an
 * integer, a string or a property. Execute looks the identifier up by its raw text and adds the
 * second argument's integer or property value in place. A missing variable is logged as a warning
 * and reported as Incomplete instead of being created.
 */
namespace Manticore.Objects.System.Commands
{
    /// <summary>
    /// Adds a value to a variable
    /// </summary>
    public class FN_Add : ICommand
    {
        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            // Set before the lookup, so the cursor is already set to advance when the
            // missing-variable branch returns Incomplete.
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;
            // The variable is found by its raw name, the name Set stores it under.
            if (hostProcessor.Runspace.VariableExists(args[0].RawStringValue))
            {
                // Adds in place: if the variable holds 5 and the second argument yields 3, it now
                // holds 8.
                hostProcessor.Runspace[args[0].RawStringValue].IntegerValue +=
                        args[1].IntegerOrPropertyValue;
            }
            else
            {
                ManticoreEngine.Logger.LogWarning(
                    "Could not find identifier during ADD: " +
                    args[0].RawStringValue);
                return ScriptCommandDispatcher.Result.Incomplete;
            }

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
            // A string or property value also passes here, but Execute still reads it through
            // IntegerOrPropertyValue.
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
            get { return "Add"; }
        }

        private readonly string[] mDesc =
        {
            "Add [variable], [int value]", 
            "The name of variable to add to", 
            "The integer value offset"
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
