
/*
 * A script function that rotates a named entity by a relative number of degrees. Execute looks the
 * entity up by its literal name and adds the angle to its current rotation. IsValidSyntax requires
 * exactly two arguments, a string followed by an integer.
 */
namespace Manticore.Objects.System.Commands
{
    public class FN_AddAngle : ICommand
    {
        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            // The cursor is set to advance before the lookup, so the script moves on whether or
            // not the entity is found.
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;

            string entityName = args[0].StringValue;
            int angle = args[1].IntegerOrPropertyValue;

            BaseEntity entity = ManticoreEngine.EntityManager[entityName];
            if (entity != null)
            {
                // This is a relative change, not an absolute set. A rotation of 350 plus an angle
                // of 20 leaves RotationDegrees at 370 here, and -30 turns the other way.
                entity.RotationDegrees += angle;
                return ScriptCommandDispatcher.Result.Success;
            }

            ManticoreEngine.Logger.LogScript(CommandName, "INCOMPLETE", "Could not find entity: " + entityName);
            return ScriptCommandDispatcher.Result.Incomplete;
        }

        public bool IsValidSyntax(Variable[] args)
        {
            // Checks the length of parameters to be passed in
            if (args.Length != 2)
                return false;

            if (!args[0].ContainsString)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'Entity Name' was not valid");
                return false;
            }

            if (!args[1].ContainsInteger)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'Degrees Offset' was not valid");
                return false;
            }

            return true;
        }

        public string CommandName
        {
            get { return "AddAngle"; }
        }

        /// <summary>
        /// The first entry describes the whole command. The rest follow the parameter order that
        /// IsValidSyntax checks.
        /// </summary>
        private string[] mDesc = new string[] { "AddAngle [entity name], [angle]", 
                                                "Name of the entity",
                                                "Angle offset in degrees"};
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
