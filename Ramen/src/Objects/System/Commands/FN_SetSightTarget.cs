/*
 * Script command that points one entity's line of sight at another. Execute resolves both names
 * through the engine's entity manager, stores the target's handle in the host's LOS.Target and
 * logs the result. A missing host or target is logged and returned as Incomplete without changing
 * anything. IsValidSyntax requires exactly two string-or-property arguments.
 */
using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Manticore;
using Manticore.Objects;
using Manticore.Objects.System;


namespace Ramen.Objects.System.Commands
{
    public class FN_SetSightTarget : ICommand
    {
        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            // Advance is set first, so the script continues whether or not the lookups succeed.
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;
            string hostLOSName = args[0].StringOrPropertyValue;
            string targetName = args[1].StringOrPropertyValue;

            // An entity with this name that isn't an ActorEntity yields null here and is reported
            // the same way as a missing name.
            ActorEntity hostEntity = ManticoreEngine.EntityManager[hostLOSName] as ActorEntity;
            if (hostEntity == null)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "INCOMPLETE", "Could not find the host: " + hostLOSName);
                return ScriptCommandDispatcher.Result.Incomplete;
            }

            // The target may be any BaseEntity, not only an actor.
            BaseEntity tgtEntity = ManticoreEngine.EntityManager[targetName];
            if (tgtEntity == null)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "INCOMPLETE", "Could not find target: " + targetName);
                return ScriptCommandDispatcher.Result.Incomplete;
            }

            // The handle is stored rather than the entity object itself.
            hostEntity.LOS.Target = tgtEntity.Handle;
            ManticoreEngine.Logger.LogScript(CommandName, "SUCCESS", String.Format("{0} is now looking at {1}", hostLOSName, targetName));
            return ScriptCommandDispatcher.Result.Success;
        }

        public bool IsValidSyntax(Variable[] args)
        {
            if (args.Length != 2)
            {
                return false;
            }

            if (!args[0].ContainsStringOrProperty)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'LOS Host' was not valid");
                return false;
            }

            if (!args[1].ContainsStringOrProperty)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'LOS Target' was not valid");
                return false;
            }

            return true;
        }

        public string CommandName
        {
            get { return "SetSightTarget"; }
        }

        public string[] ParameterDescriptions
        {
            get { return mDesc; }
        }

        public ScriptCommandDispatcher.CmdType CommandType
        {
            get { return ScriptCommandDispatcher.CmdType.Function; }
        }

        /// <summary>
        /// Usage line followed by one description per parameter, returned by ParameterDescriptions.
        /// </summary>
        string[] mDesc = { "SetSightTarget [LOS Host], [LOS Target]",
                                    "Who's doing the looking",
                                    "Who the host is looking at"};
        
    }//FN_SetSightTarget
}//Ramen.Objects.System.Commands
