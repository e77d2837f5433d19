/*
 * Plays a one-shot ending scene: Initialize starts the outro sound, then three keyframe triggers
 * move the scene from idle to fading in a background sprite, holding it, and fading it out.
 * KeyframeTriggered switches the state, and UpdateScene runs the matching per-frame method, each
 * of which updates the sprite and queues it on the BG0 layer. Initialize must run before any
 * trigger fires, because the sprite is created there.
 */
using Microsoft.Xna.Framework;
using Manticore;
using Manticore.Objects;
using Manticore.Graphics;
using static Manticore.Graphics.DisplayList;
using Manticore.Level;
using Ramen.Objects.System.Cinematic;

namespace Ramen.Objects.Cinematics
{
    public class Epilogue_0_1 : Scene
    {
        private enum State : int
        {
            None = 0,
            FadeIn,
            ShowText,
            FadeOut
        }

        private enum KeyFrameIds : int
        {
            KF0 = 0,
            KF1,
            KF2,
        }

        private const float TextCrawlRatePerMs = 0.005f;

        private State mCurrentState;

        private SimpleSpriteEntity mBG_Scene;

        /// <summary>
        /// The keyframes added in Initialize use the values 2250, 4000 and 5000, each less than the
        /// 5500 passed here.
        /// </summary>
        public Epilogue_0_1()
            : base(5500)
        {

        }

        public override void Initialize()
        {
            base.Initialize();

            // While the state is None, UpdateScene matches no case, so nothing is drawn until the
            // first keyframe fires.
            mCurrentState = State.None;
            
            mBG_Scene = new SimpleSpriteEntity("Outro-F1");
            mBG_Scene.Position = Vector2.Zero;

            // Each trigger carries its KeyFrameIds value as an int, which KeyframeTriggered casts
            // back, so the ids must match the enum order.
            KeyframeTrigger kf0 = new KeyframeTrigger(2250, (int)KeyFrameIds.KF0);
            KeyframeTrigger kf1 = new KeyframeTrigger(4000, (int)KeyFrameIds.KF1);
            KeyframeTrigger kf2 = new KeyframeTrigger(5000, (int)KeyFrameIds.KF2);

            AddTrigger(kf0);
            AddTrigger(kf1);
            AddTrigger(kf2);

            ManticoreEngine.Sound.PlaySound("outrofull");
        }

        /// <summary>
        /// An id outside the three enum values falls through the switch and changes nothing.
        /// </summary>
        protected override void KeyframeTriggered(int id)
        {
            KeyFrameIds idx = (KeyFrameIds)id;

            switch (idx)
            {
                case KeyFrameIds.KF0:
                    GoToFadeIn();
                    break;
                case KeyFrameIds.KF1:
                    GoToShowText();
                    break;
                case KeyFrameIds.KF2:
                    GoToFadeOut();
                    break;
            }
        }

        protected override void UpdateScene(GameTime gameTime)
        {
            switch (mCurrentState)
            {
                case State.FadeIn:
                    DoFadeIn(gameTime);
                    break;
                case State.ShowText:
                    DoShowText(gameTime);
                    break;
                case State.FadeOut:
                    DoFadeOut(gameTime);
                    break;
            }
        }

        private void GoToFadeIn()
        {
            mBG_Scene.Sprite.PlayAnimation("BG");
            // Alpha is zeroed first so the fade starts from fully transparent rather than from
            // whatever alpha the sprite had.
            mBG_Scene.Sprite.Alpha = 0.0f;
            mBG_Scene.Sprite.FadeIn(4.0f);

            mCurrentState = State.FadeIn;
        }

        private void DoFadeIn(GameTime gameTime)
        {
            mBG_Scene.Update(gameTime);
            ManticoreEngine.Renderer.DisplayList.AddObject(mBG_Scene, Layer.BG0);
        }

        /// <summary>
        /// Only the state changes; the sprite keeps whatever alpha the fade-in has reached and goes
        /// on being drawn.
        /// </summary>
        private void GoToShowText()
        {
            mCurrentState = State.ShowText;
        }

        private void DoShowText(GameTime gameTime)
        {
            mBG_Scene.Update(gameTime);
            ManticoreEngine.Renderer.DisplayList.AddObject(mBG_Scene, Layer.BG0);
        }

        private void GoToFadeOut()
        {
            mBG_Scene.Sprite.FadeOut(4.0f);
            mCurrentState = State.FadeOut;
        }

        private void DoFadeOut(GameTime gameTime)
        {
            mBG_Scene.Update(gameTime);
            ManticoreEngine.Renderer.DisplayList.AddObject(mBG_Scene, Layer.BG0);
        }
    }
}
