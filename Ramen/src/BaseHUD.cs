/*
 * Base for HUD screens, with empty virtual Initialize, Update and Draw hooks for subclasses to
 * override.
 */
using Microsoft.Xna.Framework;

namespace Ramen
{
    public class BaseHUD
    {
        public BaseHUD()
        {
        }

        public virtual void Initialize()
        {
        }

        public virtual void Update(GameTime gameTime)
        {
        }

        public virtual void Draw()
        {
        }
    }
}
