using Microsoft.Xna.Framework;
using Manticore.Graphics;

namespace Manticore.Objects
{
    /// <summary>
    /// SimpleSpriteEntity: Inherits BaseEntity
    /// 
    /// A drawable entity made from one sprite sheet, with every animation of the sheet under its
    /// own name. It lives outside the level's partitions: screens and cinematics place, update and
    /// draw it themselves.  EXAMPLE:  title art, HUD icons
    /// </summary>
    public class SimpleSpriteEntity : BaseEntity
    {
        public SimpleSpriteEntity(string spriteSheet)
            : base(spriteSheet)
        {
            mSprite = Helpers.LoadSprite(spriteSheet);
            // A custom size starts at the sheet's cell size, so scaling alone resizes it.
            mOverrideSpriteWidth = mSprite.DefaultAnimation.CellBoxes[0].Width;
            mOverrideSpriteHeight = mSprite.DefaultAnimation.CellBoxes[0].Height;
            mIgnorePartitionSystem = true;
            mIgnorePartitionCulling = true;
        }
    }
}
