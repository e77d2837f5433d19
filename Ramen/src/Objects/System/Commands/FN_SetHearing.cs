/*
 * Script function that turns hearing on or off for a named actor by setting its CanHearSound flag.
 * It takes an entity name and an integer, both checked by IsValidSyntax. Execute reports
 * Incomplete when the name does not lead to an ActorEntity.
 */
using System;

using Manticore;
using Manticore.Objects;
using Manticore.Objects.System;
using Manticore.Objects.System.Commands;

namespace Ramen.Objects.System.Commands
{
    /// <summary>
    /// This command is used to enable/disable an actor's ability to hear.
    /// </summary>
    public class FN_SetHearing : ICommand
    {
        
        private string[] mDesc = 
            {
                "SetHearing [Entity name], [Enabled]",
                "Entity to modify hearing",
                "1 to enable hearing, 0 to disable",
            };

        #region ICommand Members

        /// <summary>
        /// This method is called when the command is attempted to be executed.
        /// </summary>
        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
           
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;
            string entityName = args[0].StringOrPropertyValue;
            // Only exactly 1 enables hearing; 0, 2 or -1 all disable it.
            bool enabled = args[1].IntegerOrPropertyValue == 1;

            //find the entity
            ActorEntity entity = ManticoreEngine.EntityManager[entityName] as ActorEntity;
            // The as-cast also gives null for an entity of another type, so that case is reported
            // here the same way as a missing host.
            if (entity == null)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "INCOMPLETE", "Could not find the host: " + entityName);
                return ScriptCommandDispatcher.Result.Incomplete;  //if unable to find host
            }
 
            // The message is logged before the flag is applied, and both happen only once the
            // entity is confirmed.
            ManticoreEngine.Logger.LogMessage(String.Format("Hearing for entity {0} is now {1}", entity.Name, enabled ? "enabled" : "disabled"));
            entity.CanHearSound = enabled;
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
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'Entity Name' was not valid");
                return false;
            }

            // This check is what lets Execute read IntegerOrPropertyValue without guarding it.
            if (!args[1].ContainsIntegerOrProperty)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'Enabled' was not valid");
                return false;
            }

            return true;
        }

        public string CommandName
        {
            get { return "SetHearing"; }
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
