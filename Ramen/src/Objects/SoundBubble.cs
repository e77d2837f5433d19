/*
 * Shows a sound event as a translucent sprite that grows with the event's radius. Initialize fixes
 * the sprite size to the idle cell and starts almost invisible at scale 0.01; StartBubble binds
 * the sound event and moves the bubble to its epicenter. StartBubble must run before the first
 * Update, since each Update recomputes the scale from the bound event.
 */
using Manticore;
using Manticore.Level;
using Manticore.Graphics;

using Microsoft.Xna.Framework;

using Manticore.Objects;

namespace Ramen.Objects
{
    public class SoundBubble : GameObject
    {
        public const string SoundBubbleEntityName = "FX_SoundBubble";
        /// <summary>
        /// Shared by all bubbles so each gets a distinct name: _Bubble_1, _Bubble_2, and so on.
        /// </summary>
        private static uint mSoundBubbleNameCounter = 0;
        private Ramen.Objects.System.SoundEvent mSoundEvent;

        #region Initialization

        public static string GetSoundBubbleName()
        {
            mSoundBubbleNameCounter++;
            return "_Bubble_" + mSoundBubbleNameCounter.ToString();
        }

        public SoundBubble()
            : base(GetSoundBubbleName())
        {
            mTargetRenderLayer = Manticore.Graphics.DisplayList.Layer.BG0;
        }

        public override void Initialize(EntityStubXML xmlData)
        {

            base.Initialize(xmlData);

            // From the 'FX_SoundBubble' Entity
            mUseCustomSpriteSize = true;
            mSprite.PlayAnimation("Idle");
            mOverrideSpriteHeight = mSprite.AnimationControl.CurrentCell.Height;
            mOverrideSpriteWidth = mSprite.AnimationControl.CurrentCell.Width;
            mOverrideSpriteScaleFactor = 0.01f;
        }

        #endregion

        public void StartBubble(Ramen.Objects.System.SoundEvent targetSound)
        {
            mSoundEvent = targetSound;
            mSprite.Alpha = 0.5f;

            mPosition = mSoundEvent.Epicenter;
        }

        private void UpdateScaleFactor()
        {
            if (mSoundEvent.IsAlive == true)
            {
                // Scale keeps the sprite's height near the sound radius plus a small margin:
                // radius 64 over a 32-pixel cell gives 2.15. Once the event is no longer alive the
                // last scale is kept.
                mOverrideSpriteScaleFactor = (mSoundEvent.CurrentRadius / mOverrideSpriteHeight)  + 0.15F;
            }
        }

        public override void Update(GameTime gameTime)
        {
            UpdateScaleFactor();

            base.Update(gameTime);
        }

        #region Accessors

        public bool IsAlive
        {
            get { return mSoundEvent.IsAlive; }            
        }

        #endregion
    }
}
