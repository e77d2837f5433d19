/*
 * Script command that switches gravity on or off for one entity found by name in the entity
 * manager. IsValidSyntax checks for a name and a flag, and Execute sets that entity's
 * Movement.EnableGravity and reports Success, or logs and reports Incomplete when no entity has
 * that name.
 */
using System.Xml.Serialization;


namespace Manticore.Objects.System.Commands
{
    public class FN_SetGravity :
        ICommand
    {
        #region ICommand Members

        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            // Set before the lookup, so the cursor advances past this line whether or not the
            // entity is found.
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;

            string entityName = args[0].StringValue;
            // Only exactly 1 enables gravity; 0, 2 or -1 all give false and disable it.
            bool enableGravity = args[1].IntegerOrPropertyValue == 1;

            BaseEntity entity = ManticoreEngine.EntityManager[entityName];

            if (entity != null)
            {
                entity.Movement.EnableGravity = enableGravity;
                return ScriptCommandDispatcher.Result.Success;
            }

            ManticoreEngine.Logger.LogScript(this.CommandName, "INCOMPLETE", "Could not find entity: " + args[0].StringValue);
            return ScriptCommandDispatcher.Result.Incomplete;
        }

        private string[] mDesc = new string[] 
        {
            "Enables or Disables gravity for an entity",
            "Target entity",
            "1 to enable, 0 to disable"
        };

        /// <summary>
        /// Needs exactly two arguments, a string then an integer; a wrong count fails without
        /// logging, while a wrong type logs which parameter failed.
        /// </summary>
        public bool IsValidSyntax(Variable[] args)
        {
            //first make sure there's two parameters
            if (args.Length != 2)
            {
                return false;
            }

            //first make sure a string is provided
            if (!args[0].ContainsString)
            {
                ManticoreEngine.Logger.LogScript(this.CommandName, "FAILED",
                                "Parameter: 'Entity Name' was not valid");
                return false;
            }

            //now make sure it is an integer
            if (!args[1].ContainsInteger)
            {
                ManticoreEngine.Logger.LogScript(this.CommandName, "FAILED",
                               "Parameter: 'Enabled' was not valid");
                return false;
            }

            return true;
        }

        public string CommandName
        {
            get { return "SetGravity"; }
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
