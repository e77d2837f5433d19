/*
 * Owns one composite background and drives its per-frame update. SetCBG links the background back
 * to this controller, zeroes every layer offset and assigns parallax scales. StartUpdate only
 * records the latest game time and viewport, which LastGameTime and LastViewport expose.
 * ManualUpdate forwards straight to the background once one is set.
 */
using Microsoft.Xna.Framework;

namespace Manticore.Level
{
    /// <summary>
    /// Maintains a composite background
    /// </summary>
    public class CompositeBackgroundController
    {
        private CompositeBackground mCBG;
        private GameTime mLastGameTime;
        private Rectangle mLastViewport;

        public CompositeBackgroundController()
        {
        }

        public void SetCBG(CompositeBackground cbg)
        {
            cbg.Controller = this;
            // Parallax layers get 1/2, 1/3, 1/4 and so on in list order, and other layers don't
            // use up a step, so Parallax, Fixed, Parallax gives 0.5, untouched and about 0.333.
            int parallaxScale = 2;
            for (int i = 0; i < cbg.Layers.Count; i++)
            {
                CompositeBackgroundLayer cbl = cbg.Layers[i];
                cbl.LayerOffset = Vector2.Zero;
                if (cbl.ScrollingMode == CompositeBackgroundLayer.ScrollMode.Parallax)
                {
                    cbl.ParallaxScale = 1.0f / parallaxScale;
                    parallaxScale++;
                }
            }
            mCBG = cbg;
        }

        public void StartUpdate(GameTime gameTime, Rectangle viewport)
        {
            mLastGameTime = gameTime;
            mLastViewport = viewport;
        }

        public void ManualUpdate(GameTime gameTime, Rectangle viewport)
        {
            if (mCBG != null)
            {
                mCBG.Update(gameTime, viewport);
            }
        }

        private void Update()
        {
            mCBG.Update(mLastGameTime, mLastViewport);
        }

        public Rectangle LastViewport
        {
            get { return mLastViewport; }
        }

        public GameTime LastGameTime
        {
            get { return mLastGameTime; }
        }
    }
}
