/*
 * A UI control that never takes focus and shows the HugeStar animation from the LevelTile_set_b
 * entity stub. On each Update it places itself 58 pixels left of and 60 pixels above its parent
 * control, overwriting any Position set before.
 */
using Microsoft.Xna.Framework;
using Manticore;
using Manticore.Objects;
using Manticore.Level;
using Manticore.Graphics;

namespace Ramen.Objects.System.UI
{
    public class HugeStar : UIControl
    {

        private HugeStar(string name, UIControl parent) : base(name, parent)
        {
            EntityStubXML stub = ManticoreEngine.ETL.Find("LevelTile_set_b").Clone();
            Initialize(stub);

            CreateSprite(stub.AnimationList);

            this.ControlVisible = true;

            // never accepts focus
            mAcceptsFocus = false;
            mHasFocus = false;

            this.Sprite.PlayAnimation("HugeStar");
        }


        public static HugeStar Instance(string name, UIControl parent)
        {
            return new HugeStar(name, parent);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // This is recomputed after base.Update on every frame, so the star follows the parent
            // as it moves.
            this.Position = new Vector2(this.mParentControl.Position.X - 58, this.mParentControl.Position.Y - 60);
        }
    }
}
