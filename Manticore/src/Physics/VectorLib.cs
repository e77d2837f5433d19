namespace Manticore.Physics
{
    using System;
    using Manticore.Objects;
    using Microsoft.Xna.Framework;

    /// <summary>
    /// A Helper library to calculate geomityry and distance. 
    /// </summary>
    public static class VectorLib
    {
        /// <summary>
        /// Return a normalized vector pointing in the opposite direction 
        /// as from "To" and pointing directly at "From"
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        public static Vector2 GetInverseVectorBetween(BaseEntity from, BaseEntity to)
        {
            Vector2 ret = Vector2.Zero;
            if (to.Position.X != from.Position.X)
            {
                // Negating the difference makes the result point from "to" back toward "from". For
                // example, from (0,0) to (3,4) gives (-0.6,-0.8).
                ret.X = -(to.Position.X - from.Position.X);
            }
            if (to.Position.Y != from.Position.Y)
            {
                ret.Y = -(to.Position.Y - from.Position.Y);
            }
            // Equal positions leave the vector at zero, and normalizing a zero vector would divide
            // by zero length, so zero is returned unchanged.
            if (ret != Vector2.Zero)
            {
                ret.Normalize();
            }
            return ret;
        }

        /// <summary>
        /// Gets the pointing vector between two points
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        public static Vector2 GetPointingVector(CoreObject from, CoreObject to)
        {
            float y = to.Y - from.Y;
            float x = to.X - from.X;

            Vector2 ret = new Vector2(x, y);
            if (ret != Vector2.Zero)
            {
                ret.Normalize();
            }
            return ret;
        }

        /// <summary>
        /// Returns the slope between two vectors
        /// </summary>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        /// <returns></returns>
        public static float GetSlope(Vector2 v1, Vector2 v2)
        {
            float y = v2.Y - v1.Y;
            float x = v2.X - v1.X;

            // A vertical line has no defined slope. It returns 0 here, the same value a horizontal
            // line gives, so callers cannot tell the two apart.
            if (x == 0)
            {
                return 0;
            }

            return y / x;
        }

        /// <summary>
        /// Wiggles a pointing vector slightly to make the traversal of the xvec and yvec seem more
        /// random.
        /// </summary>
        /// <param name="srcVec">The pointingVector to wiggle</param>
        /// <param name="maxWiggle">The maximum allowable wiggle random</param>
        /// <returns></returns>
        public static Vector2 WiggleVector(Vector2 srcVec, int maxWiggle)
        {
            if (srcVec == Vector2.Zero || maxWiggle == 0)
            {
                return srcVec;
            }

            Vector2 newVec = srcVec;
            newVec.Normalize();

            // Random.Next has an exclusive upper bound, so maxWiggle 1 always rolls 1 (full
            // length) and maxWiggle 4 gives 1, 1/2 or 1/3. A maxWiggle below 1 makes Next throw.
            float roll = 1.0f / Globals.Rand.Next(1, maxWiggle);
            newVec *= roll;

            if (Globals.Rand.Next(10) < 5)
            {
                newVec = -newVec;
            }

            // Swap the axes of the offset
            float swap = newVec.X;
            // Swapping X and Y turns the offset across the source direction. For example, source
            // (1,0) with roll 1/2 adds (0,±0.5).
            newVec.X = newVec.Y;
            newVec.Y = swap;

            return srcVec + newVec;
        }

        public static Vector2 GetDirectionalVector(Vector2 inverseVector)
        {
            Vector2 ret = new Vector2(1, 1);

            // Zero counts as positive, so each axis is always exactly 1 or -1.
            if (inverseVector.X < 0)
            {
                ret.X = -1;
            }
            if (inverseVector.Y < 0)
            {
                ret.Y = -1;
            }

            return ret;
        }

        public static float FindAngleBetween(Vector2 v1, Vector2 v2)
        {
            // Acos only returns 0 to 180 degrees, so the result never tells which side v2 lies on.
            // A zero vector makes Normalize produce NaN.
            v1.Normalize();
            v2.Normalize();
            return MathHelper.ToDegrees((float)Math.Acos(MathHelper.Clamp(Vector2.Dot(v1, v2), -1f, 1f)));
        }

        /// <summary>
        /// Returns a normalized vector between two positions
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        public static Vector2 GetVectorBetween(BaseEntity from, BaseEntity to)
        {
            Vector2 ret = Vector2.Zero;
            if (to.Position.X != from.Position.X)
            {
                ret.X = (to.Position.X - from.Position.X);
            }
            if (to.Position.Y != from.Position.Y)
            {
                ret.Y = (to.Position.Y - from.Position.Y);
            }
            if (ret != Vector2.Zero)
            {
                ret.Normalize();
            }
            return ret;
        }

        /// <summary>
        /// Returns the distance between the 2d vectors
        /// </summary>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        /// <returns></returns>
        public static float GetDistanceBetween(Vector2 v1, Vector2 v2)
        {
            // Routine
            // sqrt[ (x2 - x1)^2 + (y2-y1)^2 ]
            float part1 = (v2.X - v1.X) * (v2.X - v1.X);
            float part2 = (v2.Y - v1.Y) * (v2.Y - v1.Y);
            return (float)Math.Sqrt(part1 + part2);
        }


        /// <summary>
        /// Returns the facing direction
        /// </summary>
        /// <param name="vec"></param>
        /// <returns></returns>
        public static BaseEntity.Direction GetFacingDirectionFromVector(Vector2 vec)
        {
            // If vector pointing at object is between 45 and 135, up
            // If between 45-0,315-360 right
            BaseEntity.Direction newFacing = BaseEntity.Direction.Right;
            // FindAngleBetween never returns more than 180, so for vectors pointing down the
            // screen (Y grows downward) the angle is mirrored into 180 to 360, letting the 225 to
            // 315 range choose Down.
            float angle = FindAngleBetween(Vector2.UnitX, vec);
            if (vec.Y > 0)
            {
                angle = 360 - angle;
            }
            if (angle > 45 && angle < 135)
            {
                newFacing = BaseEntity.Direction.Up;
            }
            else if ((angle >= 315 && angle <= 360) || (angle >= 0 && angle <= 45))
            {
                newFacing = BaseEntity.Direction.Right;
            }
            else if (angle > 225 && angle < 315)
            {
                newFacing = BaseEntity.Direction.Down;
            }
            else
            {
                newFacing = BaseEntity.Direction.Left;
            }
            return newFacing;
        }
    }
}
