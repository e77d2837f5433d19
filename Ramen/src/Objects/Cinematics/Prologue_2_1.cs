/*
 * Plays a cinematic shot in which a full-screen background fades in and then slowly grows.
 * Initialize builds the background at screen size and registers two keyframe triggers. The base
 * Scene reports those triggers through KeyframeTriggered, which moves mCurrentState from None to
 * FadeIn and then to CloseUp. UpdateScene runs the per-frame routine for the current state, and
 * while the state is None nothing is drawn.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using Manticore;
using Manticore.Objects;
using Manticore.Graphics;

using CoreData2D;

using Ramen.Objects.System.Cinematic;

namespace Ramen.Objects.Cinematics
{
    public class Prologue_2_1 : Scene
    {
        /// <summary>
        /// Scale growth per elapsed millisecond: a 16 ms frame adds 0.0016, and about one second of
        /// frames adds 0.1, taking the scale from 1 to 1.1.
        /// </summary>
        const float ScaleRatePerMs = 0.0001f;

        private enum KeyFrameIds
        {
            KF0, KF1, KF2,
        }
        private enum State
        {
            None, FadeIn, CloseUp
        }

        private State mCurrentState;

        SimpleSpriteEntity mBG_Scene;

        public Prologue_2_1() : base(5000) { }

        public override void Initialize()
        {
            base.Initialize();

            mCurrentState = State.None;

            mBG_Scene = new SimpleSpriteEntity("Intro-F3_1");
            mBG_Scene.Position = ScreenInfo.GetCenterOfScreen();
            mBG_Scene.UseCustomSpriteSize = true;
            // Starting at 1 makes the zoom in DoFadeIn and DoCloseUp begin from exactly screen
            // size.
            mBG_Scene.OverrideSpriteScale = 1f;
            mBG_Scene.OverrideSpriteWidth = ManticoreEngine.Renderer.ScreenSize.X;
            mBG_Scene.OverrideSpriteHeight = ManticoreEngine.Renderer.ScreenSize.Y;

            KeyframeTrigger kf0 = new KeyframeTrigger(250, (int)KeyFrameIds.KF0);
            KeyframeTrigger kf1 = new KeyframeTrigger(1500, (int)KeyFrameIds.KF1);

            AddTrigger(kf0);
            AddTrigger(kf1);
        }

        protected override void KeyframeTriggered(int id)
        {
            switch ((KeyFrameIds)id)
            {
                case KeyFrameIds.KF0: GoToFadeIn(); break;
                case KeyFrameIds.KF1: GoToCloseUp(); break;
            }
        }

        protected override void UpdateScene(GameTime gameTime)
        {
            switch (mCurrentState)
            {
                case State.FadeIn: DoFadeIn(gameTime); break;
                case State.CloseUp: DoCloseUp(gameTime); break;
            }

        }

        private void GoToFadeIn()
        {
            mBG_Scene.Sprite.PlayAnimation("BG");
            // The sprite is made fully transparent before the fade is started.
            mBG_Scene.Sprite.Alpha = 0f;
            mBG_Scene.Sprite.FadeIn(0.5f);
            mCurrentState = State.FadeIn;
        }

        private void DoFadeIn(GameTime gameTime)
        {
            // Uses the Milliseconds component of the frame's elapsed time. The scale has no upper
            // bound, so it keeps growing for as long as a zooming state runs.
            mBG_Scene.OverrideSpriteScale += ScaleRatePerMs * gameTime.ElapsedGameTime.Milliseconds;

            mBG_Scene.Update(gameTime);

            ManticoreEngine.Renderer.DisplayList.AddObject(mBG_Scene, DisplayList.Layer.BG0);
        }

        private void GoToCloseUp()
        {
            mCurrentState = State.CloseUp;
        }

        private void DoCloseUp(GameTime gameTime)
        {
            mBG_Scene.OverrideSpriteScale += ScaleRatePerMs * gameTime.ElapsedGameTime.Milliseconds;

            mBG_Scene.Update(gameTime);

            ManticoreEngine.Renderer.DisplayList.AddObject(mBG_Scene, DisplayList.Layer.BG0);
        }
    }
}
