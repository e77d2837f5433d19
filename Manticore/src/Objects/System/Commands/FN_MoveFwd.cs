/*
 * Script command that moves a named entity along the way it faces. Execute resolves the entity
 * name and two integer components, each of which may be given as a property, and looks the entity
 * up by name in the engine's entity manager. It then passes a vector to Script_Move. IsValidSyntax
 * checks the same three arguments that Execute reads: a name, then two integers or properties.
 */
using System;
using Microsoft.Xna.Framework;

namespace Manticore.Objects.System.Commands
{
    public class FN_MoveFwd : ICommand
    {
        /// <summary>
        /// The first entry is the usage line, and the rest describe each argument in order.
        /// </summary>
        private readonly string[] mDesc =
        {
            "MoveFwd [target entity], [x component], [y component]", 
            "The name of entity to move forward",
            "The X acceleration",
            "The Y acceleration"
        };

        /// <summary>
        /// The X component is given relative to facing, so a positive value always moves forward.
        /// </summary>
        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor,
            Variable[] args)
        {
            // This is set first, so the cursor advances whether or not the entity is found.
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;

            string entityName = args[0].StringOrPropertyValue;
            int x = args[1].IntegerOrPropertyValue;
            int y = args[2].IntegerOrPropertyValue;

            // Looking up by name through the indexer yields null rather than throwing when no
            // entity has that name.
            BaseEntity entity = ManticoreEngine.EntityManager[entityName];
            if (entity != null)
            {
                // The integer arguments are converted to floats for the movement vector.
                Vector2 move = new Vector2(x, y);

                // Only Left and Right are handled; any other facing value still returns Success
                // without moving.
                if (entity.Facing == BaseEntity.Direction.Left)
                {
                    // Only X is mirrored; Y is applied as given whatever the facing.
                    move.X = -move.X;
                    // For example, MoveFwd Hero, 3, 2 while facing left passes (-3, 2), and while
                    // facing right passes (3, 2).
                    entity.Script_Move(move);
                }
                else if (entity.Facing == BaseEntity.Direction.Right)
                {
                    entity.Script_Move(move);
                }

                return ScriptCommandDispatcher.Result.Success;
            }

            ManticoreEngine.Logger.LogScript(CommandName, "INCOMPLETE",
                String.Format("{0} was not found in the level", entityName));

            // A missing entity gives Incomplete, but the script line is still passed over because
            // the cursor was already set to advance.
            return ScriptCommandDispatcher.Result.Incomplete;
        }

        public bool IsValidSyntax(Variable[] args)
        {
            // A wrong argument count is rejected without a log message, unlike the per-parameter
            // checks below.
            if (args.Length != 3)
                return false;
            if (!args[0].ContainsStringOrProperty)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED",
                    "Parameter: 'Entity Name' was not valid");
                return false;
            }
            // Both components accept properties, which Execute resolves to integers when it runs.
            if (!args[1].ContainsIntegerOrProperty)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED",
                    "Parameter: 'X Component' was not valid");
                return false;
            }
            if (!args[2].ContainsIntegerOrProperty)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED",
                    "Parameter: 'Y Component' was not valid");
                return false;
            }
            return true;
        }

        public string CommandName
        {
            get { return "MoveFwd"; }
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
