using System;
using Microsoft.Xna.Framework.Input;
using Manticore.Objects.System;
using Manticore.Physics;
using Manticore.Level;
using Microsoft.Xna.Framework;
using Manticore.Graphics;

namespace Manticore.Objects.System.Commands
{
    /// <summary>
    /// Spawn an entity from the point of another, aiming it in the direction they're facing with the starting velocity passed in.
    /// </summary>
    public class FN_Shoot : ICommand
    {
        private string[] mDesc = new string[] { "Shoot [Projectile Name], [Firing Entity], [X Velocity], [Y Velocity], [Rotational Speed]", "Projectile Entity Name", "Firing Entity", "X velocity (Right-facing)", "Y velocity (Right-facing)", "Rotational speed" };
        /// <summary>
        /// This counter is separate from the one in Spawn, and the "Shoot!" prefix keeps the two
        /// sets of names from colliding.
        /// </summary>
        public static int SpawnNameRunningID = 0;

        #region ICommand Members

        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;
            
            string EntityProjectileType = args[0].StringOrPropertyValue;
            string FiringEntityName = args[1].StringOrPropertyValue;

            //Get the firing entity's current hotspot for the currently playing sprite.
            BaseEntity FiringEntity = ManticoreEngine.EntityManager[FiringEntityName];

            if (FiringEntity == null)
            {
                ManticoreEngine.Logger.LogScript(this.CommandName, "INCOMPLETE", "Could not find Firing Entity: " + FiringEntityName);
                return ScriptCommandDispatcher.Result.Incomplete;
            }

            //We now have the firing entity, get its x,y of hotspot, these are the shots origin
            float x, y;

            if (FiringEntity.Sprite != null)
            {
                // The shot starts at the firing sprite's current hotspot offset by the entity
                // position. For example, a hotspot of (10, 4) on an entity at (100, 50) gives an
                // origin of (110, 54).
                x = FiringEntity.Sprite.AnimationControl.CurrentHotSpot.X + FiringEntity.X;
                y = FiringEntity.Sprite.AnimationControl.CurrentHotSpot.Y + FiringEntity.Y;
            }
            else
            {
                ManticoreEngine.Logger.LogScript(this.CommandName, "INCOMPLETE", "Entity does not have a valid sprite: " + FiringEntityName);
                return ScriptCommandDispatcher.Result.Incomplete;
            }

            //I need an Initial StubXML
            EntityStubXML toSpawn = null;

            if (ManticoreEngine.ETL.Contains(EntityProjectileType))
            {
                toSpawn = ManticoreEngine.ETL.Find(EntityProjectileType).Clone();

                //the EntityStubXML mechanism sets the position to the origin of the sprite
                toSpawn.Position = new Vector2(x, y);
            }
            else
            {
                ManticoreEngine.Logger.LogScript(this.CommandName, "INCOMPLETE", "Could not find Projectile in ETL: " + EntityProjectileType);
                return ScriptCommandDispatcher.Result.Incomplete;
            }

            //Give the new entity a unique name
            toSpawn.Name = "Shoot!" + SpawnNameRunningID++;

            //Spawn it
            BaseEntity shotEntity = ManticoreEngine.GOM.AddEntity(toSpawn);
            // Friction is turned off so the projectile keeps its launch speed.
            shotEntity.Movement.EnableFriction = false;

            //Now set the movement properties and the rotation, if any
            float velx= args[2].IntegerOrPropertyValue;
            float vely = args[3].IntegerOrPropertyValue;
            float rot = args[4].IntegerOrPropertyValue;

            //the shot's velx and vely are determined by the facing of the firing entity.
            if (FiringEntity.Facing == BaseEntity.Direction.Right)
            {
                // The velocity arguments are given for a right-facing shooter. A left-facing
                // shooter mirrors them, so (5, -2) with rotation 3 becomes (-5, -2) with rotation
                // -3.
                shotEntity.Movement.Velocity = new Vector2(velx, vely);
                shotEntity.RotationSpeed = rot;
            }
            else if (FiringEntity.Facing == BaseEntity.Direction.Left)
            {
                // Only velx is negated, so the shot is mirrored horizontally and keeps its
                // vertical direction.
                shotEntity.Movement.Velocity = new Vector2(-velx, vely);
                shotEntity.RotationSpeed = -rot;
            }

            // When the shooter faces Up or Down, neither branch runs and the shot keeps its
            // template velocity, yet the command still reports Success.
            return ScriptCommandDispatcher.Result.Success;
        }

        public bool IsValidSyntax(Variable[] args)
        {
            // Exactly five arguments are required; none of them are optional.
            if (args.Length != 5)
                return false;

            if (args.Length >= 5)
            {
                if (args[0].ContainsStringOrProperty == false)
                {
                    ManticoreEngine.Logger.LogScript(this.CommandName, "FAILED", "Parameter: 'Projectile Entity Name' was not valid");
                    return false;
                }

                if (args[1].ContainsStringOrProperty == false)
                {
                    ManticoreEngine.Logger.LogScript(this.CommandName, "FAILED", "Parameter: 'Firing Entity' was not valid");
                    return false;
                }

                if (args[2].ContainsIntegerOrProperty == false)
                {
                    ManticoreEngine.Logger.LogScript(this.CommandName, "FAILED", "Parameter: 'X Velocity' was not valid");
                    return false;
                }

                if (args[3].ContainsIntegerOrProperty == false)
                {
                    ManticoreEngine.Logger.LogScript(this.CommandName, "FAILED", "Parameter: 'Y Velocity' was not valid");
                    return false;
                }

                if (args[4].ContainsIntegerOrProperty == false)
                {
                    ManticoreEngine.Logger.LogScript(this.CommandName, "FAILED", "Parameter: 'Rotational Speed' was not valid");
                    return false;
                }
            }

            return true;
        }

        public string CommandName
        {
            get { return "Shoot"; }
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
