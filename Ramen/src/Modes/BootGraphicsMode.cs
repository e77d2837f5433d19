using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Manticore;
using Manticore.Graphics;
using static Manticore.Graphics.DisplayList;
using Manticore.Objects;

using Ramen.Objects;
using Ramen.Objects.System;

namespace Ramen.Modes
{
    public class BootGraphicsMode : GameMode
    {
        /// <summary>
        /// Multiplied by the frame's elapsed milliseconds, so 0.1 px/ms at a 16 ms frame moves the
        /// ninja 1.6 px.
        /// </summary>
        const float NinjaMoveRate = 0.1f; // pixels per milliseconds

        /// <summary>
        /// The sound only plays on frames where the running total lands exactly on a multiple of
        /// this. With 16 ms frames that is 400, 800 and so on; totals that step past a multiple
        /// skip it.
        /// </summary>
        const int SneakSoundInterval = 100; // when to play sneak sound, try to line it up with animation when grounded

        /// <summary>
        /// Measured from Initialize. After the fade to black finishes, mElapsedTime is reset and
        /// reused for EndHangTime.
        /// </summary>
        const int TargetRunTime = 5000; // start transition at this time
        const int EndHangTime = 1000; // hold the image while load/transition is happening

        int mElapsedTime;
        bool mFadeOutStarted;
        bool mWaitingForEnd;

        SimpleSpriteEntity mFadeBlock;
        SimpleSpriteEntity mBackdrop;
        SimpleSpriteEntity mCompanyName;
        SimpleSpriteEntity mNinja;

        public BootGraphicsMode() : base("BootGraphicsMode")
        {
           
        }

        #region Public Methods
        /// <summary>
        /// Sets up the splash screen: a full-screen black block over a backdrop, the company name
        /// and a sneaking ninja. The block starts opaque and fades out, which reads as a fade in
        /// from black.
        /// </summary>
        public override void Initialize(object[] args)
        {
            base.Initialize(args);

            // Create our entities
            mFadeBlock = new SimpleSpriteEntity("UI_set_a");
            mFadeBlock.Sprite.PlayAnimation("Black");
            mFadeBlock.UseCustomSpriteSize = true;
            // Stretched to the whole screen so the fade covers everything drawn on lower layers.
            mFadeBlock.OverrideSpriteWidth = ManticoreEngine.Renderer.ScreenSize.X;
            mFadeBlock.OverrideSpriteHeight = ManticoreEngine.Renderer.ScreenSize.Y;
            mFadeBlock.Position = Vector2.Zero;

            mBackdrop = new SimpleSpriteEntity("telravel_title");
            mBackdrop.Sprite.PlayAnimation("Idle");
            mBackdrop.Position = Vector2.Zero;
            
            mCompanyName = new SimpleSpriteEntity("telravel_name");
            mCompanyName.Sprite.PlayAnimation("Idle");
            mCompanyName.Position = ScreenInfo.GetPercentageOfScreen(0.5f, 0.6f);

            mNinja = new SimpleSpriteEntity("player_set_a");
            mNinja.Sprite.PlayAnimation("SneakRight");
            mNinja.Position = ScreenInfo.GetPercentageOfScreen(0.25f, 0.61f);

            // start fading in from black
            mFadeBlock.Sprite.FadeOut(1.5f);

            // All three timers and flags are reset here, so re-entering the mode replays the
            // sequence from the start.
            mElapsedTime = 0;
            mFadeOutStarted = false;
            mWaitingForEnd = false;
        }

        public override void Execute(GameTime gameTime)
        {
 	        base.Execute(gameTime);

            mElapsedTime += gameTime.ElapsedGameTime.Milliseconds;

            // should we play the sneak sound?
            if (!mWaitingForEnd && mElapsedTime >= SneakSoundInterval && mElapsedTime % SneakSoundInterval == 0)
            {
                ManticoreEngine.Sound.PlaySound("SneakNew");
            }

            // Check to see if we have to start the screen fade
            if (mFadeOutStarted == false && mElapsedTime >= TargetRunTime)
            {
                // Set first so FadeIn is started once, not restarted every frame after
                // TargetRunTime.
                mFadeOutStarted = true;

                mFadeBlock.Sprite.FadeIn(0.8f);
            }

            // Handle the time-out
            if (mWaitingForEnd == false && mFadeOutStarted && mFadeBlock.Sprite.Alpha >= 1.0f)
            {
                // Reuses the elapsed counter for the hang phase; this also stops the sneak sound,
                // which is gated on mWaitingForEnd.
                mWaitingForEnd = true;
                mElapsedTime = 0;
            }
            else if (mWaitingForEnd && mElapsedTime > EndHangTime)
            {
                // move on to next game mode
                Globals.GameModeMgr.ChangeGameMode("TitleScreenMode", null);
            }
            
            // update the ninja sprite animation
            float animSpeed = gameTime.ElapsedGameTime.Milliseconds * NinjaMoveRate;
            // Moves at a constant rate and never stops or wraps, so the ninja can walk off screen
            // before the fade ends.
            mNinja.X += animSpeed;

            mBackdrop.Update(gameTime);
            mCompanyName.Update(gameTime);
            mNinja.Update(gameTime);

            // Updated last and drawn on the FG0 layer, above the others, so it covers the other
            // three sprites.
            mFadeBlock.Update(gameTime);

            // draw everything
            ManticoreEngine.Renderer.DisplayList.AddObject(mBackdrop, Layer.BG0);
            ManticoreEngine.Renderer.DisplayList.AddObject(mNinja, Layer.Main);
            ManticoreEngine.Renderer.DisplayList.AddObject(mCompanyName, Layer.MainPlus);
            ManticoreEngine.Renderer.DisplayList.AddObject(mFadeBlock, Layer.FG0);
        }
        #endregion
    } // End of Class
} // End of Namespace
