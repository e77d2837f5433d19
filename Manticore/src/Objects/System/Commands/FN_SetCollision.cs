/*
 * Script command that sets an entity's attack response. Given an entity name and three numeric
 * arguments, it looks up the entity and passes an X/Y force vector and a rotation value to the
 * attack response of its collision. IsValidSyntax checks the shape of the arguments. Execute
 * performs the lookup and the update, then reports Success or Incomplete.
 */
using Microsoft.Xna.Framework;
using Manticore.Level;

namespace Manticore.Objects.System.Commands
{
    public class FN_SetCollision : ICommand
    {
        /// <summary>
        /// A usage line comes first, followed by one description per parameter in argument order.
        /// </summary>
        string[] mDesc = { "SetCollision [Entity Name], [X Force], [YForce], [Rotation]", "Name of target entity",
                                                            "The maximum right-facing X force",
                                                            "The maximum right-facing Y force",
                                                            "The rotational speed to apply"};

        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            // Set before anything else, so the processor moves past this command whether it
            // succeeds or returns Incomplete.
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;

            BaseEntity entity = ManticoreEngine.EntityManager[args[0].StringOrPropertyValue];

            // The arguments are read as integers and widened to float, so fractional forces cannot
            // be given; for example, 3 becomes 3.0f.
            float xForce = args[1].IntegerOrPropertyValue;
            float yForce = args[2].IntegerOrPropertyValue;
            float rotForce = args[3].IntegerOrPropertyValue;
            
            if (entity != null)
            {
              
                entity.Collision.CollisionResponse.AttackResponse.UpdateBasicInfo(new Vector2(xForce, yForce), rotForce);
            }
          
            else
            {
                // A missing entity only logs and returns Incomplete, with the cursor still set to
                // advance.
                ManticoreEngine.Logger.LogScript(CommandName, "INCOMPLETE", "Could not find entity: " + args[0].StringOrPropertyValue); return ScriptCommandDispatcher.Result.Incomplete;
            }
            return ScriptCommandDispatcher.Result.Success;
        }

        public bool IsValidSyntax(Variable[] args)
        {
            // A wrong argument count returns false with nothing logged, while each bad individual
            // argument is logged by name before returning false.
            if (args.Length != 4)
            {
                return false;
            }
            
            if (!args[0].ContainsStringOrProperty)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'Entity Name' was not valid");
                return false;
            }
            
            if (!args[1].ContainsIntegerOrProperty)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'X Force' was not valid");
                return false;
            }

            if (!args[2].ContainsIntegerOrProperty)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'Y Force' was not valid");
                return false;
            }

            if (!args[3].ContainsIntegerOrProperty)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'Rotational Force' was not valid");
                return false;
            }
            return true;
        }

        #region Properties
        public string CommandName { get { return "SetCollision"; } }

        public string[] ParameterDescriptions { get { return mDesc; } }

        public ScriptCommandDispatcher.CmdType CommandType { get { return ScriptCommandDispatcher.CmdType.Function; } }
        #endregion

    }
}
