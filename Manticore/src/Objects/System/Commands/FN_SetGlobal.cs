/*
 * Provides a script command that writes a named variable into the engine's global runspace.
 * IsValidSyntax accepts exactly two arguments: a string-or-property name and a value that is
 * either a string-or-property or an integer. Execute always advances the script cursor, then
 * stores the value under the name as an integer when the argument holds one, otherwise as text.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input;
using Manticore;
using Manticore.Physics;
using CoreData2D;

namespace Manticore.Objects.System.Commands
{
    // [FUNCTION]
public class FN_SetGlobal : ICommand
{
    /// <summary>
    /// The first entry is the usage line; each later entry describes one parameter, in argument
    /// order.
    /// </summary>
    private readonly string[] mDesc = new string[]{"SetGlobal [global var], [value]",
                                        "The name of variable",
                                        "Value of the variable",
        };

    /// <summary>
    /// Stores a number as a number and anything else as text; the script always advances, and
    /// an existing name is set again with the new value.
    /// </summary>
    public Manticore.Objects.System.ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
    {
        hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;

        string varName = args[0].StringOrPropertyValue;

        // The integer test comes first, so an argument that holds an integer is stored as a number
        // rather than as text.
        if (args[1].ContainsInteger)
            ManticoreEngine.GlobalRunSpace.SetVariable(varName, args[1].IntegerValue);
        else
            ManticoreEngine.GlobalRunSpace.SetVariable(varName, args[1].StringOrPropertyValue);

        return ScriptCommandDispatcher.Result.Success;
    }

    public bool IsValidSyntax(Variable[] args)
    {
        // A wrong argument count fails without a log entry, unlike the per-parameter checks below.
        if (args.Length != 2)
        {
            return false;
        }

        if (!args[0].ContainsStringOrProperty)
        {
            // The message names the first parameter 'GetGlobal', although it is the variable name.
            ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'GetGlobal' was not valid");
            return false;
        }

        // Both value kinds are accepted here because Execute has a branch for each.
        if (!args[1].ContainsStringOrProperty && !args[1].ContainsInteger)
        {
            ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'Value' was not valid");
            return false;
        }

        return true;
    }

    public string CommandName
    {
        get { return "SetGlobal"; }
    }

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
