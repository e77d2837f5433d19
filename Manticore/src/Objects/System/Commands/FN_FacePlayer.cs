/*
 * Implements the FacePlayer script command, which turns a named entity toward whichever player
 * TaskHelpers.FindClosestPlayer returns for the entity's position. Execute gets the pointing
 * vector from the entity to that player and measures its angle in degrees from the positive X
 * axis. It maps that angle to one of four Facing values, using the two Y positions to choose
 * between Up and Down. IsValidSyntax accepts exactly one string argument, the entity name.
 */
using Microsoft.Xna.Framework.Input;
using Manticore.Objects.System;
using Manticore.Physics;
using Microsoft.Xna.Framework;
using Manticore.Graphics;

namespace Manticore.Objects.System.Commands
{
    /// <summary>
    /// Causes the given entity to aim in the direction of the *closest* player.
    /// </summary>
    public class FN_FacePlayer : ICommand
    {
        private string[] mDesc = new string[] { "FacePlayer [entity]" };

        #region ICommand Members

        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            // Set before any lookup, so every return path leaves the cursor action at Advance.
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;
            
            BaseEntity e = ManticoreEngine.EntityManager[args[0].StringValue];

            if (e != null)
            {
                BaseEntity player = TaskHelpers.FindClosestPlayer(e.Position);
                
                // When no player is found, the facing is left unchanged and the command still
                // reports Success.
                if (player != null)
                {
                    Vector2 vector = VectorLib.GetPointingVector(e, player);
                    Vector2 baseVector = Vector2.UnitX;

                    float angleInDegrees = VectorLib.FindAngleBetween(baseVector, vector);

                    //using if statements because I'm too lazy to figure out a way to use arrays for this purpose.
                    if (player.Y <= e.Y)
                    {
                        // Angles strictly between 45 and 135 give Up in this branch and Down in
                        // the other, so the Y comparison alone picks the vertical direction.
                        // Otherwise, angles of 45 or less or 315 or more, such as 30 or 330, give
                        // Right. Angles above 135 and below 315, such as 180, give Left.
                        if (angleInDegrees > 45 && angleInDegrees < 135)
                        {
                            e.Facing = BaseEntity.Direction.Up;
                        }
                        else if (angleInDegrees >= 315 || angleInDegrees <= 135)
                        {
                            e.Facing = BaseEntity.Direction.Right;
                        }
                        else
                        {
                            e.Facing = BaseEntity.Direction.Left;
                        }
                    }
                    else
                    {
                        if (angleInDegrees > 45 && angleInDegrees < 135)
                        {
                            e.Facing = BaseEntity.Direction.Down;
                        }
                        else if (angleInDegrees >= 315 || angleInDegrees <= 135)
                        {
                            e.Facing = BaseEntity.Direction.Right;
                        }
                        else
                        {
                            e.Facing = BaseEntity.Direction.Left;
                        }    
                    }
                   
                 }
                
                return ScriptCommandDispatcher.Result.Success;
            }

            // Reached only when the entity name is not found.
            ManticoreEngine.Logger.LogScript(CommandName, "INCOMPLETE", "Could not find entity: " + args[0].StringValue);
            return ScriptCommandDispatcher.Result.Incomplete;
        }

        public bool IsValidSyntax(Variable[] args)
        {
            // A wrong argument count returns false without logging.
            if (args.Length != 1)
                return false;

            if (args[0].ContainsString == false)
            {
                ManticoreEngine.Logger.LogScript(this.CommandName, "FAILED", "Parameter: 'Entity Name' was not valid");
                return false;
            }

            return true;
        }

        public string CommandName
        {
            get { return "FacePlayer"; }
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
