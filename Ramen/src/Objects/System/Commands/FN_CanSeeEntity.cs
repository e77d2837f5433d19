/*
 * Script function that tests whether a host actor's sight cone overlaps a target entity and writes
 * 1 or 0 into a named script variable. Host and target are looked up by ID in the entity manager;
 * a missing host, a host that is not an ActorEntity, or a missing target logs a message and
 * returns Incomplete without writing the variable. IsValidSyntax requires exactly three string or
 * property arguments.
 */
using Microsoft.Xna.Framework;

using Manticore;
using Manticore.Objects;
using Manticore.Objects.System;
using Manticore.Physics;

namespace Ramen.Objects.System.Commands
{
    public class FN_CanSeeEntity : ICommand
    {
        private string[] mDesc = new string[]
        {
            "CanSeeEntity [Host], [Target], [out var]",
            "Who's doing the looking",
            "Who the host is looking at",
            "External var to write to"
        };

        #region Execution

        /// <summary>
        /// Test whether the host entity can see the target entity.
        /// </summary>
        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            // The cursor advances on every path, including the Incomplete returns, so the script
            // never retries this line.
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;

            string hostModelID = args[0].StringOrPropertyValue;
            string targetModelID = args[1].StringOrPropertyValue;
            // The output name is taken raw rather than resolved through a property, so it names
            // the variable itself.
            string outVarID = args[2].RawStringValue;

            // The as cast means an entity that exists but is not an ActorEntity is reported as not
            // found.
            ActorEntity host = ManticoreEngine.EntityManager[hostModelID] as ActorEntity;
            if (host == null)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "INCOMPLETE", "Could not find the host: " + hostModelID);
                return ScriptCommandDispatcher.Result.Incomplete;
            }

            BaseEntity target = ManticoreEngine.EntityManager[targetModelID];
            if (target == null)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "INCOMPLETE", "Could not find target: " + targetModelID);
                return ScriptCommandDispatcher.Result.Incomplete;
            }

            bool result = host.SightCone.IsOverlappingVolume(target);
            // Stores the result as an integer, 1 for visible and 0 for not.
            hostProcessor.Runspace.SetVariable(outVarID, (result == true) ? 1 : 0);

            return ScriptCommandDispatcher.Result.Success;
        }

        /// <summary>
        /// Rejects any count other than three arguments without logging; each later failed check
        /// logs which parameter was invalid.
        /// </summary>
        public bool IsValidSyntax(Variable[] args)
        {
            if (args.Length != 3)
            {
                return false;
            }

            else if (args[0].ContainsStringOrProperty == false)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'Host' was not valid");
                return false;
            }

            else if (args[1].ContainsStringOrProperty == false)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'Target' was not valid");
                return false;
            }

            else if (args[2].ContainsStringOrProperty == false)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'Out Var' was not valid");
                return false;
            }

            return true;
        }

        #endregion

        #region Accessors

        public string CommandName
        {
            get { return "CanSeeEntity"; }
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
