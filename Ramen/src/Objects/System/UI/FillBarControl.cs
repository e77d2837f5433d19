/*
 * A horizontal fill bar that shows a 0 to 100 value as a stretched highlight sprite inside a
 * border, with a text label above it. The constructor clones one element entity stub and uses it
 * for the control's own background sprite and for the highlight and border child objects. Each
 * Update sizes and places the children relative to the control and adds all four objects to the
 * HUD display list. Left and right presses change the protected fill amount in steps of 10, and
 * derived controls read or seed that value.
 */
using Manticore.Level;
using Microsoft.Xna.Framework;
using Manticore;
using Manticore.Objects;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using static Manticore.Graphics.DisplayList;


namespace Ramen.Objects.System.UI
{
    public class FillBarControl : UIControl
    {
        // The Element Entity
        const string UIElementEntityName = "UI_Set_c";


        public GameObject mHighlight;
        public GameObject mBorder;
        public TextObject mLabel;

        public TextObject mVolumeValue;

        /// <summary>
        /// The width at 100 percent fill comes from the highlight texture, and the height is fixed
        /// in the constructor.
        /// </summary>
        private int mMaxHighlightWidth;
        private int mMaxHighlightHeight;

        /// <summary>
        /// Only the press handlers clamp this to 0 to 100, so a value a derived class writes
        /// directly is drawn as it stands.
        /// </summary>
        protected int mFillAmount;

        public FillBarControl(string name, UIControl parent)
            : base(name, parent)
        {
            InitiateFillBarControl(name);
        }

        private void InitiateFillBarControl(string name)
        {

            string elementSetName = UIElementEntityName;

            // This one clone backs all three sprites, so each takes its animations from the same
            // list.
            EntityStubXML stub = ManticoreEngine.ETL.Find(elementSetName).Clone();

            Initialize(stub);
            
            CreateSprite(stub.AnimationList);

            ControlVisible = true;
            IgnorePartitionSystem = true;
            IgnorePartitionCulling = true;
            Sprite.PlayAnimation("FillBarBg");
            mAcceptsFocus = true;
            mHasFocus = false;

            mHighlight = new GameObject("SelectedHighlight");
            mHighlight.Initialize(stub);
            mHighlight.CreateSprite(stub.AnimationList);
            mHighlight.IgnorePartitionSystem = true;
            mHighlight.IgnorePartitionCulling = true;
            // A custom size lets Update stretch the highlight to the fill width instead of drawing
            // the whole texture.
            mHighlight.UseCustomSpriteSize = true;

            mBorder = new GameObject("Border");
            mBorder.Initialize(stub);
            mBorder.CreateSprite(stub.AnimationList);
            mBorder.IgnorePartitionSystem = true;
            mBorder.IgnorePartitionCulling = true;
            
            // Animations //
            mBorder.Sprite.PlayAnimation("FillBarBorder");

            string animName = "FillBarInsides";
            
            mHighlight.Sprite.PlayAnimation(animName);

            mMaxHighlightWidth = mHighlight.Sprite.CurrentAnimation.SpriteTexture.Width;
            // The fill height is fixed at 82, while the width comes from the texture.
            mMaxHighlightHeight = 82;

            mLabel = new TextObject("BgVolumeLabel", "Motorwerk24");
            mLabel.Text = "BG Music Volume";   

        }

        public override void Update(GameTime gameTime)
        {

            // The border animation is chosen again on every frame, so a change in focus shows on
            // the next Update.
            if (HasFocus)
            {
                mBorder.Sprite.PlayAnimation("Selected");
            }
            else
            {
                mBorder.Sprite.PlayAnimation("FillBarBorder");
            }


            // mFillAmount is a percentage from 0 to 100. For example, 40 with a texture 300 wide
            // gives a fill 120 wide.
            mHighlight.OverrideSpriteWidth = (int)( (mFillAmount*.01f) * mMaxHighlightWidth);
            mHighlight.OverrideSpriteHeight = mMaxHighlightHeight;
            mHighlight.Position = Position + new Vector2(20,0);

            // lets move the highlight over to the right a bit since its not centered

            mBorder.Position = this.Position;
            // The label sits 30 units right of the bar and 35 above it.
            mLabel.Position = this.Position + new Vector2(30,-35);

            ManticoreEngine.Renderer.DisplayList.AddObject(this, Layer.HUD);
         
            mHighlight.Update(gameTime);
            ManticoreEngine.Renderer.DisplayList.AddObject(mHighlight, Layer.HUD);
            
            mBorder.Update(gameTime);
            ManticoreEngine.Renderer.DisplayList.AddObject(mBorder, Layer.HUD);

            ManticoreEngine.Renderer.DisplayList.AddObject(mLabel, Layer.HUD);

        }

        public override void PressedLeft()
        {

            // Each press moves the value by 10 and stops at the range limits of 0 and 100.
            mFillAmount -= 10;

            // The clamp uses <=, so a value that drops below zero ends at 0. For example, 5 - 10 =
            // -5 becomes 0.
            if (mFillAmount <= 0)
            {
                mFillAmount = 0;
            }
        }

        public override void PressedRight()
        {

            mFillAmount += 10;

            // Likewise, 95 + 10 = 105 is clamped to 100.
            if (mFillAmount >= 100)
            {
                mFillAmount = 100;
            }
        }
    }
}
