/*
 * Non-focusable picture for a world tile, built from a clone of the "WorldTile_set_b" stub and
 * playing the animation named after the world plus "Image". Each update moves it to a fixed offset
 * from its parent control.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Manticore;
using Manticore.Objects;
using Manticore.Level;
using Ramen.Objects.System.UI;

namespace Ramen
{
    public class WorldImage : UIControl
    {
        private WorldImage(string name, UIControl parent, string animationName)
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
        * The factory to make a WorldImage...
        */
        public static WorldImage Instance(string name, UIControl parent, string worldName)
        {
            // For example, the world name "Lake" plays the animation "LakeImage".
            return new WorldImage(name, parent, worldName + "Image");
        }

        public override void Update(GameTime gameTime)
        {
            // let the parent do their thing
            base.Update(gameTime);
            // Set after base.Update, so this offset wins over any position given before the
            // update: 10 to the left of the parent and 30 below it.
            Position = new Vector2(mParentControl.Position.X - 10, mParentControl.Position.Y + 30);
        }
    }
}
