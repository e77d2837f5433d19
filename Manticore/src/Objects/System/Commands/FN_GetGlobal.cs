/*
 * Implements the script command GetGlobal, which copies a variable from the engine's global
 * runspace into the calling processor's runspace. The first argument is resolved as a string or
 * property to get the global's name. The second argument is used by its raw text as the local name
 * to write. Integers are copied as integers and anything else as its string value. A missing
 * global still succeeds and leaves the local holding the text "null".
 */
namespace Manticore.Objects.System.Commands
{
    /// <summary>
    /// Copies the value of a global variable into a local variable
    /// </summary>
    public class FN_GetGlobal : ICommand
    {
        public ScriptCommandDispatcher.Result Execute(
            ScriptProcessor hostProcessor, Variable[] args)
        {
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;
            // Unlike the output name, the global's name can come from a property, so it is
            // resolved at run time.
            string globalVar = args[0].StringOrPropertyValue;
            string outVar = args[1].RawStringValue;
            
            if (ManticoreEngine.GlobalRunSpace.VariableExists(globalVar))
            {
                // A number arrives as a number, so IF can compare it; anything else as text.
                Variable global = ManticoreEngine.GlobalRunSpace[globalVar];
                if (global.ContainsInteger)
                    hostProcessor.Runspace.SetVariable(outVar, global.IntegerValue);
                else
                    hostProcessor.Runspace.SetVariable(outVar, global.StringValue);
                return ScriptCommandDispatcher.Result.Success;
            }
            else
            {
                // Because of this write, the local exists after the call whether or not the global
                // did, and the command reports Success in both cases.
                hostProcessor.Runspace.SetVariable(outVar, "null"); 
                return ScriptCommandDispatcher.Result.Success;
            }
        }

        public bool IsValidSyntax(Variable[] args)
        {
            if (args.Length != 2)
                return false;
            if (!args[0].ContainsStringOrProperty)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED",
                    "Parameter: 'Global Var' was not valid");
                return false;
            }
            // The output name is validated like any string or property, even though Execute uses
            // only its raw text.
            if (!args[1].ContainsStringOrProperty)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED",
                    "Parameter: 'Out Var' was not valid");
                return false;
            }
            return true;
        }

        public string CommandName
        {
            get { return "GetGlobal"; }
        }

        private readonly string[] mDesc =
        {
            "GetGlobal [global var], [out var]", 
            "The name of variable", 
            "The name of the local variable to write to"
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
