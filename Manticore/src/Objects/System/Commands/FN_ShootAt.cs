/*
 * Implements the script command ShootAt. It spawns a projectile from the entity template list at
 * the firing entity's current hotspot and sends it toward a target entity. Execute resolves the
 * projectile, firer and target names, then checks in turn that the firer exists, the target
 * exists, the firer has a sprite and the template exists. At the first failed check it logs a line
 * and returns Incomplete. The spawned copy is named from the counter shared with FN_Shoot, added
 * through the GOM, and given a velocity along the firer-to-target pointing vector with friction
 * turned off.
 */
using System;
using System.Linq;
using Manticore.Physics;
using Manticore.Level;
using Microsoft.Xna.Framework;

namespace Manticore.Objects.System.Commands
{
    /// <summary>
    /// Instantiates an entity that moves towards a target entity
    /// </summary>
    public class FN_ShootAt : ICommand
    {
       
        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            // Set first, so each early Incomplete return below still leaves the cursor advancing.
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;

            string projectileEntity = args[0].StringOrPropertyValue;
            string firingEntity = args[1].StringOrPropertyValue;
            string targetEntity = args[2].StringOrPropertyValue;

            BaseEntity srcEntity = ManticoreEngine.EntityManager[firingEntity];
            if (srcEntity == null)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "INCOMPLETE",
                     "Could not find Firing Entity: " + firingEntity);
                return ScriptCommandDispatcher.Result.Incomplete;
            }

            BaseEntity destEntity = ManticoreEngine.EntityManager[targetEntity];
            if (destEntity == null)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "INCOMPLETE",
                     "Could not find Target Entity: " + targetEntity);
                return ScriptCommandDispatcher.Result.Incomplete;
            }

            float x, y;
            if (srcEntity.Sprite != null)
            {
                // The spawn point is the sprite's current hotspot offset by the entity's position:
                // hotspot (10, 4) on an entity at (200, 100) gives (210, 104).
                x = srcEntity.Sprite.AnimationControl.CurrentHotSpot.X + srcEntity.X;
                y = srcEntity.Sprite.AnimationControl.CurrentHotSpot.Y + srcEntity.Y;
            }
            else
            {
                ManticoreEngine.Logger.LogScript(CommandName, "INCOMPLETE",
                     "Entity does not have a valid sprite: " + firingEntity);
                return ScriptCommandDispatcher.Result.Incomplete;
            }

            EntityStubXML bullet = null;

            if ( ManticoreEngine.ETL.Contains(projectileEntity))
            {
                // Position is set on the object returned by Clone, which is the one added to the
                // GOM below.
                bullet = ManticoreEngine.ETL.Find(projectileEntity).Clone();
                bullet.Position = new Vector2(x, y);
            }
            else
            {
                ManticoreEngine.Logger.LogScript(CommandName, "INCOMPLETE",
                     "Could not find Projectile in ETL: " + projectileEntity);
                return ScriptCommandDispatcher.Result.Incomplete;
            }

            // The post-increment reads the shared counter and then bumps it. With the counter at
            // 7, this bullet is named ShootAt!7 and the next user of the counter gets 8.
            bullet.Name = "ShootAt!" + FN_Shoot.SpawnNameRunningID++;
            BaseEntity be = ManticoreEngine.GOM.AddEntity(bullet);

            // The integer speed is widened to float and multiplies the pointing vector, so a
            // velocity of 5 makes the result five times that vector.
            float velocity = args[3].IntegerOrPropertyValue;
            Vector2 velocityVector = VectorLib.GetPointingVector(srcEntity, destEntity)
                * velocity;
            be.Movement.Velocity = velocityVector;
            // Friction is disabled on the new entity's movement, so the velocity set just above is
            // not damped by friction.
            be.Movement.EnableFriction = false;

            return ScriptCommandDispatcher.Result.Success;
        }

        public bool IsValidSyntax(Variable[] args)
        {
            // Only exactly four arguments pass. The count is checked before any index is read
            // here, so the block below can read args[0] to args[3].
            if (args.Length != 4)
                return false;
            if (args.Length >= 4)
            {
                if (!args[0].ContainsStringOrProperty) 
                {
                    ManticoreEngine.Logger.LogScript(CommandName, "FAILED",
                        "Parameter: 'Projectile Entity Name' was not valid");
                    return false;
                }
                if (!args[1].ContainsStringOrProperty)
                {
                    ManticoreEngine.Logger.LogScript(CommandName, "FAILED",
                        "Parameter: 'Firing Entity' was not valid");
                    return false;
                }
                if (!args[2].ContainsStringOrProperty)
                {
                    ManticoreEngine.Logger.LogScript(CommandName, "FAILED",
                        "Parameter: 'Target Entity' was not valid");
                    return false;
                }
                // Velocity must be an integer or property, matching the IntegerOrPropertyValue
                // read in Execute.
                if (!args[3].ContainsIntegerOrProperty)
                {
                    ManticoreEngine.Logger.LogScript(CommandName, "FAILED",
                        "Parameter: 'Velocity' was not valid");
                    return false;
                }
            }
            return true;
        }

        public string CommandName
        {
            get { return "ShootAt"; }
        }

        private string[] mDesc = 
        {
            "ShootAt [Projectile Name], [Firing Entity], [Target Entity], [Velocity]",
            "Projectile Entity Name",
            "Firing Entity",
            "Target Entity Name",
            "Velocity (Scalar)"
        };

        public string[] ParameterDescriptions
        {
            get
            {
                return mDesc;
            }
        }

        public ScriptCommandDispatcher.CmdType CommandType
        {
            get { return ScriptCommandDispatcher.CmdType.Function; }
        }
    }
}
