/*
 * Script function that looks up a player entity by name and writes the count of its collected
 * ramen into a local variable of the calling script. Execute reads args[0] and args[1] without
 * checks, relying on IsValidSyntax to have required exactly two usable arguments.
 */
using System;
using System.Linq;

using Manticore;
using Manticore.Objects;
using Manticore.Objects.System;
using Manticore.Objects.System.Commands;

namespace Ramen.Objects.System.Commands
{
    /// <summary>
    /// This command is used to get the accumulated score that a player has [score = ramen count]
    /// </summary>
    public class FN_GetRamenCount : ICommand
    {
        private readonly string[] mDesc = 
            {
                "GetRamenCount [player name], [out var]",
                "The name of the player",
                "The name of the local variable to write to"
            };

        #region ICommand Members
        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            // The cursor is set to advance before either return, so the Incomplete path also
            // carries this setting.
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;

            string entityName = args[0].StringOrPropertyValue;
            string outVar = args[1].RawStringValue;

            // The as-cast gives null when the entity is not a PlayerEntity, and also when the
            // lookup itself returns null. Both cases lead to the Incomplete path below.
            PlayerEntity player = ManticoreEngine.EntityManager[entityName] as PlayerEntity;
            if (player != null)
            {
                // The stored value is the Count of RamensCollected, so three collected items give
                // 3.
                hostProcessor.Runspace.SetVariable(outVar, player.RamensCollected.Count);
                return ScriptCommandDispatcher.Result.Success;
            }

            ManticoreEngine.Logger.LogScript(CommandName, "INCOMPLETE", "Could not find player: " + entityName);
            return ScriptCommandDispatcher.Result.Incomplete;  //if unable to find host
        }

        public bool IsValidSyntax(Variable[] args)
        {
            // A wrong argument count fails without logging, unlike the per-argument checks below.
            if (args.Length != 2)
            {
                return false;
            }

            if (!args[0].ContainsStringOrProperty)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'Player Name' was not valid");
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
            get { return "GetRamenCount"; }
        }

        public string[] ParameterDescriptions
        {
            get { return mDesc; }
        }

        public ScriptCommandDispatcher.CmdType CommandType
        {
            get { return ScriptCommandDispatcher.CmdType.Function; }
        }
        #endregion
    }
}
