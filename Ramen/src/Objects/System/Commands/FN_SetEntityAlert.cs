/*
 * Script function SetEntityAlert, which finds a named actor and sets its alert flag from an
 * integer argument. IsValidSyntax checks for an entity name and an integer, each given directly or
 * as a property, and Execute then applies them.
 */
using System;
using Manticore;
using Manticore.Objects.System;
using Ramen;
using Ramen.Objects;

namespace Ramen.Objects.System.Commands
{
  /// <summary>
  /// This command will enable or disable an entity's alert flag. You may enable or disable it by
  /// using 1 for enabled and 0 for disabled.
  /// </summary>
  public class FN_SetEntityAlert : ICommand
  {
    // Given: SetEntityAlert EntityA, 1
    //        Will set EntityA's alert flag to enabled
    private readonly string[] mDesc = new string[] { "SetEntityAlert [entity], [value]", 
        "The entity to change its alert flag", 
        "The value to change the flag to; 0=disabled, 1=enabled" };

    /// <summary>
    /// The cursor advances and Success is returned even when the name is missing or is not an
    /// ActorEntity; only a script log entry records that case.
    /// </summary>
    public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
    {
      hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;

      string name = args[0].StringOrPropertyValue;

      ActorEntity entity = ManticoreEngine.EntityManager[name] as ActorEntity;

      if (entity != null)
      {
        // Any nonzero value enables the flag, so 2 or -1 count the same as 1.
        bool alert = args[1].IntegerOrPropertyValue != 0;

        entity.IsAlert = alert;
      }
      else
        {ManticoreEngine.Logger.LogScript(CommandName, "INCOMPLETE", string.Format("The entity {0} was not found", name));}

      return ScriptCommandDispatcher.Result.Success;
    }

    public bool IsValidSyntax(Variable[] args)
    {
      // A wrong argument count is rejected without a log entry, unlike the type checks below.
      if (args.Length != 2)
        return false;

      if (!args[0].ContainsStringOrProperty)
      {
        ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'Entity' was not valid");
        return false;
      }

      if (!args[1].ContainsIntegerOrProperty)
      {
        ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'Alert Value' was not valid");
        return false;
      }

      return true;
    }

    public string CommandName
    {
      get { return "SetEntityAlert"; }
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
