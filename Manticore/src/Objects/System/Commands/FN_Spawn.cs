/*
 * Implements the Spawn script command, which creates an entity from a named template at a given
 * position, optionally with a velocity and rotation speed. Execute clones the template from
 * ManticoreEngine.ETL, sets the clone's position and gives it a generated name. It then passes the
 * clone to ManticoreEngine.GOM.AddEntity to build the live entity. IsValidSyntax accepts only
 * three or six arguments; with six, the last three set the spawned entity's velocity and rotation
 * speed.
 */
using System;
using Microsoft.Xna.Framework.Input;
using Manticore.Objects.System;
using Manticore.Physics;
using Manticore.Level;
using Microsoft.Xna.Framework;

namespace Manticore.Objects.System.Commands
{
    /// <summary>
    /// Spawn a new entity by type name.
    /// </summary>
    public class FN_Spawn : ICommand
    {
        private string[] mDesc = new string[] { "Spawns an entity", "Entity template name", "X position", "Y position", "[X velocity]", "[Y velocity]", "[Rotational speed]" };
        /// <summary>
        /// Shared by all FN_Spawn instances and never reset. The post-increment makes the first
        /// spawn "Spawn!0" and the next "Spawn!1". FN_Shoot keeps its own counter with a different
        /// prefix, so their names never match.
        /// </summary>
        private static int SpawnNameRunningID = 0;

        #region ICommand Members

        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;

            //first handle the very simple case, name,x,y
            
            string EntityType = args[0].StringOrPropertyValue;
            // Integer script values become floats for the Vector2 position.
            float x = args[1].IntegerOrPropertyValue;
            float y = args[2].IntegerOrPropertyValue;

            //I need an Initial StubXML
            EntityStubXML toSpawn = null;

            // An unknown template logs and returns Incomplete before anything is added.
            if (ManticoreEngine.ETL.Contains(EntityType))
            {
                //The EntityStubXML mechanism sets the position to the origin of the sprite
                toSpawn = ManticoreEngine.ETL.Find(EntityType).Clone();
                // The position is set on the clone after cloning, so the template in the library
                // keeps its own position.
                toSpawn.Position = new Vector2(x, y);
            }
            else
            {
                ManticoreEngine.Logger.LogScript(this.CommandName, "INCOMPLETE", "Could not find entity in ETL: " + EntityType);
                return ScriptCommandDispatcher.Result.Incomplete;
            }

            //Give the new entity a unique name
            toSpawn.Name = "Spawn!" + SpawnNameRunningID++;

            //Spawn it
            BaseEntity spawnedEntity = ManticoreEngine.GOM.AddEntity(toSpawn);

            //If we have the other args, set those too
            if ( args.Length == 6 )
            {
                //Now set the movement properties and the rotation, if any
                float velx = args[3].IntegerOrPropertyValue;
                float vely = args[4].IntegerOrPropertyValue;
                float rot = args[5].IntegerOrPropertyValue;

                // Velocity is applied as given; unlike Shoot, the spawner's facing plays no part.
                spawnedEntity.Movement.Velocity = new Vector2(velx, vely);
                spawnedEntity.RotationSpeed = rot;
            }

            return ScriptCommandDispatcher.Result.Success;
        }

        public bool IsValidSyntax(Variable[] args)
        {
            // Any count other than 3 or 6 fails without logging, so 4 or 5 arguments are rejected
            // rather than partly applied.
            if (args.Length != 3 && args.Length != 6)
                return false;

            if (args.Length >= 3)
            {
                // The template name must be a literal string here, though Execute reads it with
                // StringOrPropertyValue.
                if (args[0].ContainsString == false)
                {
                    ManticoreEngine.Logger.LogScript(this.CommandName, "FAILED", "Parameter: 'Entity Name' was not valid");
                    return false;
                }

                if (args[1].ContainsIntegerOrProperty == false)
                {
                    ManticoreEngine.Logger.LogScript(this.CommandName, "FAILED", "Parameter: 'X Position' was not valid");
                    return false;
                }

                if (args[2].ContainsIntegerOrProperty == false)
                {
                    ManticoreEngine.Logger.LogScript(this.CommandName, "FAILED", "Parameter: 'Y Position' was not valid");
                    return false;
                }
            }

            if (args.Length == 6)
            {
                if (args[3].ContainsIntegerOrProperty == false)
                {
                    ManticoreEngine.Logger.LogScript(this.CommandName, "FAILED", "Parameter: 'X Velocity' was not valid");
                    return false;
                }

                if (args[4].ContainsIntegerOrProperty == false)
                {
                    ManticoreEngine.Logger.LogScript(this.CommandName, "FAILED", "Parameter: 'Y Velocity' was not valid");
                    return false;
                }

                if (args[5].ContainsIntegerOrProperty == false)
                {
                    ManticoreEngine.Logger.LogScript(this.CommandName, "FAILED", "Parameter: 'Rotational Speed' was not valid");
                    return false;
                }
            }

            return true;
        }

        public string CommandName
        {
            get { return "Spawn"; }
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
