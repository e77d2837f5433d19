/*
 * Implements the script command Wait, which holds a script in place across frames until a given
 * number of milliseconds of game time has passed. Between calls it keeps the countdown in a
 * runspace variable.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Manticore.Objects.System.Commands
{
    // [FUNCTION]
public class FN_Wait : ICommand
{
    private readonly string[] mDesc = new string[]{"Wait [time]",
                                        "Time to wait (ms)",
        };

    /// <summary>
    /// Name of the runspace variable that holds the remaining milliseconds. The value int.MinValue
    /// in it means no countdown is running. There is one such name per runspace, so every Wait in
    /// the same runspace shares this counter.
    /// </summary>
    private const string ElapsedTimeVarName = "$_elapsed_wait";

    public Manticore.Objects.System.ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
    {
        int timeToWait = args[0].IntegerOrPropertyValue;

        // The first call, or the first call after a finished wait, seeds the counter without
        // subtracting. Later calls subtract the millisecond component of this frame's elapsed game
        // time. For example, Wait 50 at 16 ms frames gives 50, 34, 18, 2 and then -14, so the
        // fifth call advances.
        if (hostProcessor.Runspace.VariableExists(ElapsedTimeVarName)
            && hostProcessor.Runspace[ElapsedTimeVarName].IntegerValue != int.MinValue)
        {
            int currentTimeRemaining = hostProcessor.Runspace[ElapsedTimeVarName].IntegerValue;
            currentTimeRemaining -= hostProcessor.LastGameTime.ElapsedGameTime.Milliseconds;
            hostProcessor.Runspace.SetVariable(ElapsedTimeVarName, currentTimeRemaining);
        }
        else
        {
            hostProcessor.Runspace.SetVariable(ElapsedTimeVarName, timeToWait);
        }

        int elapsedTime = hostProcessor.Runspace[ElapsedTimeVarName].IntegerValue;

        // A time of zero or less ends on the first call, because the seeded value is already at or
        // below zero.
        if (elapsedTime <= 0)
        {
            // The counter is marked as idle so the next Wait to run here starts fresh from its
            // own time.
            hostProcessor.Runspace.SetVariable(ElapsedTimeVarName, int.MinValue);
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;
        }
        else
        {
            // Yield is chosen while time remains, and the countdown depends on this command being
            // executed again on later frames.
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Yield;
        }

        return ScriptCommandDispatcher.Result.Success;
    }

    public bool IsValidSyntax(Variable[] args)
    {
        // Exactly one argument is required, and a wrong count returns false without logging.
        if (args.Length != 1)
        {
            return false;
        }

        if (!args[0].ContainsIntegerOrProperty)
        {
            ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'Time' was not valid");
            return false;
        }

        return true;
    }

    public string CommandName
    {
        get { return "Wait"; }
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
