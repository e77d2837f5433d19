/*
 * Non-focusable title for a world tile, built from a clone of the "WorldTile_set_b" stub and
 * playing the animation named after the world plus "Text". Each update places it at a fixed offset
 * from its parent.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Manticore;
using Manticore.Objects;
using Manticore.Level;
using Ramen.Objects.System.UI;

namespace Ramen
{
    public class WorldName : UIControl
    {
        private WorldName(string name, UIControl parent, string animationName)
            : base(name, parent)
        {
            // create and init the sprite
            EntityStubXML stub = ManticoreEngine.ETL.Find("WorldTile_set_b").Clone();
            this.Initialize(stub);
            this.CreateSprite(stub.AnimationList);
            ControlVisible = true;
            mAcceptsFocus = false;
            mHasFocus = false;
            IgnorePartitionSystem = true;

            // display the selected animation
            Sprite.PlayAnimation(animationName);
        }

        /*
         * The factory to make a WorldName...
         */
        public static WorldName Instance(string name, UIControl parent, string worldName)
        {
            // For example, the world name "Lake" plays the animation "LakeText".
            return new WorldName(name, parent, worldName + "Text");
        }

        public override void Update(GameTime gameTime)
        {
            // let the parent do their thing
            base.Update(gameTime);
            // Applied after base.Update so it overrides any earlier positioning: 7 to the left of
            // the parent's position and 70 above it.
            Position = new Vector2(mParentControl.Position.X - 7, mParentControl.Position.Y - 70);
        }
    }
}
