/*
 * Script command IFONGROUND that opens a conditional block depending on whether a named entity is
 * on the ground. Execute resolves the entity through the engine's entity manager and steers the
 * script processor's cursor, while IsValidSyntax checks the single argument beforehand.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Manticore.Objects.System.Commands
{
    public class COND_IFONGROUND : ICommand
    {
        private string[] mDesc = new string[] { 
            "Begins an IF block to evaluate if the specified entity has landed on the ground",
            "Entity to check if they are on the ground",
        };

        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            string entityName = args[0].StringOrPropertyValue;
            BaseEntity entity = ManticoreEngine.EntityManager[entityName];

            if (entity != null)
            {
                // Both conditions must hold: ground contact and a FrameDelay of exactly 0.
                // Otherwise the cursor takes the alternate branch, just as when the entity has not
                // landed.
                if (entity.HasCollidedWithGround && entity.FrameDelay == 0)
                {
                    hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;
                }
                else
                {
                    hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.UseAlternate;
                }
                return ScriptCommandDispatcher.Result.Success;
            }
            else
            {
                // A missing entity leaves NextCursorAction untouched and reports Incomplete
                // instead of choosing either branch.
                ManticoreEngine.Logger.LogScript(CommandName, "INCOMPLETE",
                    String.Format("{0} was not found in the level", entityName));
            }

            return ScriptCommandDispatcher.Result.Incomplete;
        }

        #region ICommand Members

        public bool IsValidSyntax(Variable[] args)
        {
            // A wrong argument count fails without logging; only an argument that is neither a
            // string nor a property writes a log entry.
            if (args.Length != 1)
            {
                return false;
            }
            if (!args[0].ContainsStringOrProperty)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'Entity Name' was not valid");
                return false; 
            }

            return true;
        }

        public string CommandName
        {
            get { return "IFONGROUND"; }
        }

        public string[] ParameterDescriptions
        {
            get { return mDesc; }
        }

        public ScriptCommandDispatcher.CmdType CommandType
        {
            get { return ScriptCommandDispatcher.CmdType.Conditional_Begin; }
        }

        #endregion
    }
}
