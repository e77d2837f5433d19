/*
 * Implements the script command PlayAnimation. It looks up an entity by name in the engine's
 * entity manager and starts a named animation on that entity's sprite. Both arguments are resolved
 * as strings or properties, so either may come from a property value. If no entity has that name,
 * the command logs it and returns Incomplete; the cursor is set to advance beforehand in both
 * cases.
 */
using System;

namespace Manticore.Objects.System.Commands
{
    public class FN_PlayAnimation : ICommand
    {
        private readonly string[] mDesc =
        {
            "PlayAnimation [entity name] [animation name]", 
            "The name of the entity to play the animation on", 
            "The name of the animation to play"
        };

        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor,
            Variable[] args)
        {
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;

            string entityName = args[0].StringOrPropertyValue;
            string animationName = args[1].StringOrPropertyValue;
            // A null result is the not-found case; the branch below handles only a found entity
            // and falls through to logging otherwise.
            BaseEntity entity = ManticoreEngine.EntityManager[entityName];
            if (entity != null)
            {
                entity.Sprite.PlayAnimation(animationName);
                return ScriptCommandDispatcher.Result.Success;
            }
            ManticoreEngine.Logger.LogScript(CommandName, "INCOMPLETE",
                String.Format("{0} was not found in the level", entityName));

            return ScriptCommandDispatcher.Result.Incomplete;
        }

        /// <summary>
        /// A wrong argument count returns false without logging, unlike the per-parameter checks
        /// below.
        /// </summary>
        public bool IsValidSyntax(Variable[] args)
        {
            if (args.Length != 2)
                return false;
            if (!args[0].ContainsStringOrProperty)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED",
                    "Parameter: 'Entity Name' was not valid");
                return false;
            }
            if (!args[1].ContainsStringOrProperty)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED",
                    "Parameter: 'Animation Name' was not valid");
                return false;
            }
            return true;
        }

        public string CommandName
        {
            get { return "PlayAnimation"; }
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
