/*
 * Plays a one-picture epilogue scene: a full-screen image fades in, slowly grows while a sound
 * plays, then fades out. Keyframe triggers registered in Initialize call KeyframeTriggered, which
 * switches mCurrentState. On each update, UpdateScene runs the matching Do method to update the
 * picture and queue it for drawing. Nothing is drawn before the first trigger, because the None
 * state has no case.
 */
using Microsoft.Xna.Framework;
using Manticore;
using Manticore.Objects;
using Manticore.Graphics;
using static Manticore.Graphics.DisplayList;
using Manticore.Physics;

using Ramen.Objects.System;
using Ramen.Objects.System.Cinematic;

namespace Ramen.Objects.Cinematics
{
    public class Epilogue_0_2 : Scene
    {
        //Keyframe ids
        enum KeyFrameIds
        {
            KF0 = 0,
            KF1 = 1,
            KF2 = 2,
        }

        enum State
        {
            None,
            FadeIn,
            ZoomIn,
            FadeOut,
        }

        /// <summary>
        /// Scale added per elapsed millisecond: a 16 ms frame adds 0.0008, which is about 0.05 per
        /// second of zooming.
        /// </summary>
        private const float ZoomRatePerMs = .00005f;
        private State mCurrentState;

        //Scene render objects
        private SimpleSpriteEntity mBG_Scene;

        public Epilogue_0_2() : base(4500) { }

        public override void Initialize()
        {
            base.Initialize();

            mCurrentState = State.None;

            mBG_Scene = new SimpleSpriteEntity("Outro-F2");
            mBG_Scene.Position = ScreenInfo.GetCenterOfScreen();
            // Custom sizing stretches the sprite to the renderer's screen size at scale 1;
            // DoZoomIn grows it from there.
            mBG_Scene.UseCustomSpriteSize = true;
            mBG_Scene.OverrideSpriteScale = 1f;
            mBG_Scene.OverrideSpriteWidth = ManticoreEngine.Renderer.ScreenSize.X;
            mBG_Scene.OverrideSpriteHeight = ManticoreEngine.Renderer.ScreenSize.Y;

            //Setup triggers
            KeyframeTrigger trigger0 = new KeyframeTrigger(250, (int)KeyFrameIds.KF0);
            // KF0 and KF1 share the same time value, so fade-in and zoom begin together. The alpha
            // fade started by GoToFadeIn keeps running while either state updates the sprite. The
            // scene zooms only if KF1 is handled after KF0.
            KeyframeTrigger trigger1 = new KeyframeTrigger(250, (int)KeyFrameIds.KF1);
            KeyframeTrigger trigger2 = new KeyframeTrigger(4000, (int)KeyFrameIds.KF2);

            //Add triggers
            AddTrigger(trigger0);
            AddTrigger(trigger1);
            AddTrigger(trigger2);
        }


        /// <summary>
        /// Unknown ids are ignored and leave the state unchanged.
        /// </summary>
        protected override void KeyframeTriggered(int id)
        {
            switch (id)
            {
                case (int)KeyFrameIds.KF0:
                    GoToFadeIn();
                    break;
                case (int)KeyFrameIds.KF1:
                    GoToZoomIn();
                    break;
                case (int)KeyFrameIds.KF2:
                    GoToFadeOut();
                    break;
            }
            return;
        }


        protected override void UpdateScene(GameTime gameTime)
        {
            switch (mCurrentState)
            {
                case State.FadeIn:
                    DoFadeIn(gameTime);
                    break;
                case State.ZoomIn:
                    DoZoomIn(gameTime);
                    break;
                case State.FadeOut:
                    DoFadeOut(gameTime);
                    break;

            }
        }

        //FadeIn Methods
        private void GoToFadeIn()
        {
            // Alpha is set to zero before FadeIn so the picture starts invisible.
            mBG_Scene.Sprite.PlayAnimation("BG");

            mBG_Scene.Sprite.Alpha = 0;
            mBG_Scene.Sprite.FadeIn(6);
            mCurrentState = State.FadeIn;
        }

        private void DoFadeIn(GameTime gameTime)
        {
            mBG_Scene.Update(gameTime);
            ManticoreEngine.Renderer.DisplayList.AddObject(mBG_Scene, Layer.BG0);            
        }

        //ZoomIn Methods
        private void GoToZoomIn()
        {
            mCurrentState = State.ZoomIn;

            ManticoreEngine.Sound.PlaySound("ninjastar", false);
        }

        private void DoZoomIn(GameTime gameTime)
        {
            //translate the amt of ms time elapsed to the amt of zoom we want
            //NOTE: calculated before it is added because elapsedtime is the time it took to do last graphical frame
            //to properly zoom in proper amount 
            float amountToZoom = gameTime.ElapsedGameTime.Milliseconds * ZoomRatePerMs;
            mBG_Scene.OverrideSpriteScale += amountToZoom;

            mBG_Scene.Update(gameTime);
            ManticoreEngine.Renderer.DisplayList.AddObject(mBG_Scene, Layer.BG0);
        }

        //FadeOut Methods
        private void GoToFadeOut()
        {           
            mBG_Scene.Sprite.FadeOut(4);
            mCurrentState = State.FadeOut;
        }

        /// <summary>
        /// FadeOut is the last state, so the sprite keeps being updated and queued on BG0 while it
        /// fades.
        /// </summary>
        private void DoFadeOut(GameTime gameTime)
        {
            mBG_Scene.Update(gameTime);
            ManticoreEngine.Renderer.DisplayList.AddObject(mBG_Scene, Layer.BG0);
        }                
    }
}
