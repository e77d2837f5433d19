
/*
 * A script condition that opens an IF block, testing whether a named entity's animation has
 * finished. Execute resolves the name, looks the entity up in the entity manager and sets the host
 * processor's next cursor action: advance into the block when the animation is done, or take the
 * alternate path otherwise.
 */
namespace Manticore.Objects.System.Commands
{
    public class COND_IFANIMATIONCOMPLETE : ICommand
    {
        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            string entityName = args[0].StringOrPropertyValue;
            BaseEntity entity = ManticoreEngine.EntityManager[entityName];
            if (entity != null)
            {
                // The cursor choice carries the condition's outcome; Success only reports that the
                // check ran.
                hostProcessor.NextCursorAction = 
                    (entity.Sprite.AnimationControl.IsDoneAnimating ? ScriptProcessor.CursorAction.Advance :
                    ScriptProcessor.CursorAction.UseAlternate);

                return ScriptCommandDispatcher.Result.Success;
            }

            // With no such entity, this method leaves NextCursorAction unset and returns
            // Incomplete.
            ManticoreEngine.Logger.LogScript(CommandName, "INCOMPLETE", string.Format("{0} was not found in the level", entityName));
            return ScriptCommandDispatcher.Result.Incomplete;
        }

        public bool IsValidSyntax(Variable[] args)
        {
            // Exactly one argument is accepted: an entity name given as a string or a property.
            if (args.Length != 1)
                return false;

            if (!args[0].ContainsStringOrProperty)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'Entity Name' was not valid");
                return false;
            }

            return true;
        }

        public string CommandName
        {
            get { return "IFANIMATIONCOMPLETE"; }
        }

        private string[] mDesc = new string[] { "Begins an IF block to evaluate if the animation has completed on an entity",
                                                "Entity to check if their animation has completed"};
        public string[] ParameterDescriptions
        {
            get { return mDesc; }
        }

        public ScriptCommandDispatcher.CmdType CommandType
        {
            get { return ScriptCommandDispatcher.CmdType.Conditional_Begin; }
        }
    }
}
