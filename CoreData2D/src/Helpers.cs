/*
 * Gives the angle between two vectors in degrees, 0 to 180, clamping the dot product so Acos stays
 * within its domain.
 */
using System;
using Microsoft.Xna.Framework;

namespace CoreData2D
{
	public static class Helpers
	{
		public static float FindAngleBetween( Vector2 v1, Vector2 v2 )
		{
			v1.Normalize();
				v2.Normalize();

			return MathHelper.ToDegrees(
                (float)Math.Acos( MathHelper.Clamp( Vector2.Dot( v1, v2 ), -1f, 1f ) ) );
		}
	}
} // End of CoreData2D namespace
