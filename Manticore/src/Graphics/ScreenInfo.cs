using Microsoft.Xna.Framework;

namespace Manticore.Graphics
{
    /// <summary>
    /// Points on the screen the Renderer sets up (1280x720), for placing screen art and text.
    /// </summary>
    public static class ScreenInfo
    {
        public static Vector2 GetCenterOfScreen()
        {
            return GetPercentageOfScreen(0.5f, 0.5f);
        }

        /// <summary>
        /// The point at the given fractions of the screen's width and height; (0.5, 0.5) is the centre.
        /// </summary>
        public static Vector2 GetPercentageOfScreen(float xFraction, float yFraction)
        {
            Point size = ManticoreEngine.Renderer.ScreenSize;
            return new Vector2(size.X * xFraction, size.Y * yFraction);
        }
    }
}
