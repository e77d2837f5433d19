/*
 * A UI control that never takes focus and shows the Lock animation from the LevelTile_set_b stub.
 * On every Update it moves to its parent's position minus (58, 55).
 */
using Microsoft.Xna.Framework;
using Manticore;
using Manticore.Objects;
using Manticore.Level;
using Manticore.Graphics;

namespace Ramen.Objects.System.UI
{
    public class LockImage : UIControl
    {

        private LockImage(string name, UIControl parent) : base(name, parent)
        {
            EntityStubXML stub = ManticoreEngine.ETL.Find("LevelTile_set_b").Clone();
            Initialize(stub);

            CreateSprite(stub.AnimationList);

            this.ControlVisible = true;

            // never accepts focus
            mAcceptsFocus = false;
            mHasFocus = false;

            this.Sprite.PlayAnimation("Lock");
        }


        public static LockImage Instance(string name, UIControl parent)
        {
            return new LockImage(name, parent);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Runs after base.Update and replaces whatever Position the parent assigned. For
            // example, a parent at (300, 200) puts the lock at (242, 145).
            this.Position = new Vector2(this.mParentControl.Position.X - 58, this.mParentControl.Position.Y - 55);
        }
    }
}
