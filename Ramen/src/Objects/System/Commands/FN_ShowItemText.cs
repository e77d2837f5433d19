/*
 * Reads two integer coordinates and a text string from script arguments, builds floating item
 * pickup text at that position in white, and adds it to the HUD manager's world text channel.
 * IsValidSyntax checks the three arguments in order, and Execute relies on those checks having
 * passed.
 */
using System;
using Manticore;
using Manticore.Objects.System;
using Microsoft.Xna.Framework;

namespace Ramen.Objects.System.Commands
{
  /// <summary>
  /// Script command that floats item pickup text at a world position.
  /// </summary>
  public class FN_ShowItemText : ICommand
  {
    private string[] mDesc = new string[] { "ShowItemText [x], [y], [text]", "X Position", "Y Position", "Item text to float" };

    /// <summary>
    /// Assumes IsValidSyntax already passed; args are indexed without bounds checks.
    /// </summary>
    public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
    {
      // Integer coordinates become float components, so arguments 12 and 30 give the position (12,
      // 30).
      Vector2 vec = new Vector2(args[0].IntegerOrPropertyValue, args[1].IntegerOrPropertyValue);
      string text = args[2].StringOrPropertyValue;

      TextObject itemText = TextFactory.Instance().CreateFloatingItemPickupText(text, vec, Color.White);
      Globals.HUDManager.AddText(itemText, HUDManager.TextChannel.World);

      // Execute has no failure branch, so the cursor always advances and the result is always
      // Success.
      hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;

      return ScriptCommandDispatcher.Result.Success;
    }

    public bool IsValidSyntax(Variable[] args)
    {
      // Wrong argument count fails without a log message, unlike the type checks.
      if (args.Length != 3)
        return false;

      // Checks stop at the first bad parameter, so each call logs at most one failure.
      if (!args[0].ContainsIntegerOrProperty)
      {
        ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'X Position' was not valid");
        return false;
      }

      if (!args[1].ContainsIntegerOrProperty)
      {
        ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'Y Position' was not valid");
        return false;
      }

      if (!args[2].ContainsStringOrProperty)
      {
        ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'Text' was not valid");
        return false;
      }

      return true;
    }

    /// <summary>
    /// IsValidSyntax also uses this name to tag its log messages.
    /// </summary>
    public string CommandName
    {
      get { return "ShowItemText"; }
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
      get { return ScriptCommandDispatcher.CmdType.Function; }
    }
  }
}
