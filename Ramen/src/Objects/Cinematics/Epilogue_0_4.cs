/*
 * Plays a timed closing cutscene of about 21 seconds. A background, a ninja, a ramen sprite and a
 * helicopter fade in, and the ninja and ramen drift left while the helicopter flies right and
 * shrinks. Everything then fades out, and a single line of text appears and fades. Initialize
 * builds the entities and registers five keyframe triggers with the Scene base. When a trigger's
 * time passes, KeyframeTriggered calls a GoTo method that starts fades and switches mCurrentState.
 * UpdateScene then runs the matching Do method each frame, which advances the entities and submits
 * them to the renderer's display list.
 */
using Manticore;
using Manticore.Graphics;
using Ramen.Objects;
using Ramen.Objects.System.Cinematic;
using Manticore.Objects;
using Microsoft.Xna.Framework;
using Manticore.Objects.System;

namespace Ramen.Objects.Cinematics
{
    public class Epilogue_0_4 : Scene
    {
        #region Private Enumerations
        private enum KeyFrameIds
        {
            KF0, KF1, KF2, KF3, KF4
        }

        /// <summary>
        /// None is the state before the first trigger at 100 ms; UpdateScene has no case for it, so
        /// nothing is updated or drawn until then.
        /// </summary>
        private enum State
        {
            None,
            FadeIn,
            Main,
            FadeOut,
            ShowLastText,
            FadeOutText
        }
        #endregion
        #region Constructors
        /// <summary>
        /// 21000 is the scene runtime in milliseconds; Scene.Update stops doing anything once
        /// elapsed time reaches it, which is 7000 ms after the last keyframe at 14000.
        /// </summary>
        public Epilogue_0_4()
            : base(21000)
        {

        }
        #endregion
        #region Class Overrides
        public override void Initialize()
        {
            base.Initialize();
            mCurrentState = State.None;

            mBG_Scene = new SimpleSpriteEntity("Outro-F4");
            mBG_Scene.Position = Vector2.Zero;
            

            mNinja = new SimpleSpriteEntity("Outro-F4_element");
            mNinja.Sprite.PlayAnimation("Ninja");
            mNinja.Position = new Vector2(500, 600);
            // The ramen sprite shares the ninja's sprite sheet and start position, and DoMain
            // moves both by the same pan, so they stay together on screen.
            mRamen = new SimpleSpriteEntity("Outro-F4_element");
            mRamen.Sprite.PlayAnimation("Ramen");
            mRamen.Position = mNinja.Position;
            mHeli = new SimpleSpriteEntity("Outro-F4_element");
            mHeli.Sprite.PlayAnimation("Heli");
            mHeli.UseCustomSpriteSize = true;
            mHeli.OverrideSpriteScale = 1.0f;
            mHeli.OverrideSpriteWidth = 512;
            mHeli.OverrideSpriteHeight = 512;
            mHeli.Position = ScreenInfo.GetPercentageOfScreen(.75f, .25f);

            // The closing line is built here but is not updated or drawn until the ShowLastText
            // state.
            mLastText = TextFactory.Instance().CreateCinematicText("\"This isn't the last you've seen of me, ninja!\"", ScreenInfo.GetCenterOfScreen(), TextObject.OriginMode.Center, Color.White);

            // Scene.AddTrigger keeps the first trigger as the one due next and queues the rest in
            // order, and only that one is checked each frame. Triggers must therefore be added in
            // ascending time order: 100, 500, 8000, 11000, 14000 ms.
            KeyframeTrigger kf0 = new KeyframeTrigger(100, (int)KeyFrameIds.KF0);
            KeyframeTrigger kf1 = new KeyframeTrigger(500, (int)KeyFrameIds.KF1);
            KeyframeTrigger kf2 = new KeyframeTrigger(8000, (int)KeyFrameIds.KF2);
            KeyframeTrigger kf3 = new KeyframeTrigger(11000, (int)KeyFrameIds.KF3);
            KeyframeTrigger kf4 = new KeyframeTrigger(14000, (int)KeyFrameIds.KF4);
            AddTrigger(kf0);
            AddTrigger(kf1);
            AddTrigger(kf2);
            AddTrigger(kf3);
            AddTrigger(kf4);
        }

        protected override void KeyframeTriggered(int id)
        {
            KeyFrameIds kfid = (KeyFrameIds)id;
            switch (kfid)
            {
                case KeyFrameIds.KF0:
                    GoToFadeIn();
                    break;
                case KeyFrameIds.KF1:
                    GoToMain();
                    break;
                case KeyFrameIds.KF2:
                    GoToFadeOut();
                    break;
                case KeyFrameIds.KF3:
                    GoToShowLastText();
                    break;
                case KeyFrameIds.KF4:
                    GoToFadeOutText();
                    break;
            }
        }

        protected override void UpdateScene(GameTime gameTime)
        {
            // Scene.Update calls this before it checks triggers, so a state entered by a trigger
            // runs its Do method from the next frame on.
            switch (mCurrentState)
            {
                case State.FadeIn:
                    DoFadeIn(gameTime);
                    break;
                case State.Main:
                    DoMain(gameTime);
                    break;
                case State.FadeOut:
                    DoFadeOut(gameTime);
                    break;
                case State.ShowLastText:
                    DoShowLastText(gameTime);
                    break;
                case State.FadeOutText:
                    DoFadeOutText(gameTime);
                    break;
            }
        }
        #endregion
        #region FadeIn States
        private void GoToFadeIn()
        {
            mBG_Scene.Sprite.PlayAnimation("BG");
            mBG_Scene.Sprite.Alpha = 0;
            mBG_Scene.Sprite.FadeIn(1);
            mNinja.Sprite.Alpha = 0;
            mNinja.Sprite.FadeIn(1);
            mRamen.Sprite.Alpha = 0;
            mRamen.Sprite.FadeIn(1);
            mHeli.Sprite.Alpha = 0;
            mHeli.Sprite.FadeIn(1);
            mCurrentState = State.FadeIn;
        }

        private void DoFadeIn(GameTime gameTime)
        {
            mBG_Scene.Update(gameTime);
            mNinja.Update(gameTime);
            mRamen.Update(gameTime);
            mHeli.Update(gameTime);
            ManticoreEngine.Renderer.DisplayList.AddObject(mBG_Scene, DisplayList.Layer.BG0);
            ManticoreEngine.Renderer.DisplayList.AddObject(mHeli, DisplayList.Layer.Main);
            ManticoreEngine.Renderer.DisplayList.AddObject(mRamen, DisplayList.Layer.MainPlus);
            ManticoreEngine.Renderer.DisplayList.AddObject(mNinja, DisplayList.Layer.FG0);
        }

        #endregion
        #region Main States
        /// <summary>
        /// Per-millisecond rates for DoMain. Over the 7500 ms Main state (500 to 8000 ms), the
        /// ninja and ramen pan 112.5 px left and the helicopter moves 150 px right. Its scale falls
        /// by 0.75, from 1.0 to 0.25.
        /// </summary>
        const float PanSpeedPerMs = 0.015f;
        const float HeliScaleSpeedPerMs = 0.0001f;
        const float HeliMovementSpeedPerMs = 0.02f;

        private void GoToMain()
        {
            mCurrentState = State.Main;
        }

        private void DoMain(GameTime gameTime)
        {
            // ElapsedGameTime.Milliseconds is the whole-millisecond part of the frame time; for a
            // 16 ms frame, pan is 0.24 px and movement is 0.32 px.
            float pan = gameTime.ElapsedGameTime.Milliseconds * PanSpeedPerMs;
            float movement = gameTime.ElapsedGameTime.Milliseconds * HeliMovementSpeedPerMs;
            mNinja.X -= pan;
            mRamen.X -= pan;
            mHeli.X += movement;

            // At 16 ms per frame the scale drops by 0.0016; the floor below keeps it from reaching
            // zero or going negative if Main ran longer.
            mHeli.OverrideSpriteScale -= gameTime.ElapsedGameTime.Milliseconds * HeliScaleSpeedPerMs;
            if (mHeli.OverrideSpriteScale < 0.01f)
            {
                mHeli.OverrideSpriteScale = 0.01f;
            }

            mBG_Scene.Update(gameTime);
            mNinja.Update(gameTime);
            mRamen.Update(gameTime);
            mHeli.Update(gameTime);
            ManticoreEngine.Renderer.DisplayList.AddObject(mBG_Scene, DisplayList.Layer.BG0);
            ManticoreEngine.Renderer.DisplayList.AddObject(mHeli, DisplayList.Layer.Main);
            ManticoreEngine.Renderer.DisplayList.AddObject(mRamen, DisplayList.Layer.MainPlus);
            ManticoreEngine.Renderer.DisplayList.AddObject(mNinja, DisplayList.Layer.FG0);
        }
        #endregion
        #region FadeOut States

        private void GoToFadeOut()
        {
            mBG_Scene.Sprite.FadeOut(1);
            mHeli.Sprite.FadeOut(1);
            mRamen.Sprite.FadeOut(.5f);
            mNinja.Sprite.FadeOut(.5f);
            mCurrentState = State.FadeOut;
        }

        private void DoFadeOut(GameTime gameTime)
        {
            mBG_Scene.Update(gameTime);
            mNinja.Update(gameTime);
            mRamen.Update(gameTime);
            mHeli.Update(gameTime);
            ManticoreEngine.Renderer.DisplayList.AddObject(mBG_Scene, DisplayList.Layer.BG0);
            ManticoreEngine.Renderer.DisplayList.AddObject(mHeli, DisplayList.Layer.Main);
            ManticoreEngine.Renderer.DisplayList.AddObject(mRamen, DisplayList.Layer.MainPlus);
            ManticoreEngine.Renderer.DisplayList.AddObject(mNinja, DisplayList.Layer.FG0);
        }
        #endregion
        #region ShowLastText State
        /// <summary>
        /// From here on only the text is updated and submitted, so the sprites faded out during
        /// FadeOut are no longer drawn.
        /// </summary>
        private void GoToShowLastText()
        {
            mCurrentState = State.ShowLastText;
        }
        private void DoShowLastText(GameTime gameTime)
        {
            mLastText.Update(gameTime);
            ManticoreEngine.Renderer.DisplayList.AddObject(mLastText, DisplayList.Layer.HUD);
        }
        #endregion
        #region FadeOutText State
        private void GoToFadeOutText()
        {
            // The text starts fading at 14000 ms and is still drawn until the 21000 ms runtime
            // ends and Scene.Update stops calling UpdateScene.
            mLastText.FadeOut(1);
            mCurrentState = State.FadeOutText;
        }
        private void DoFadeOutText(GameTime gameTime)
        {
            mLastText.Update(gameTime);
            ManticoreEngine.Renderer.DisplayList.AddObject(mLastText, DisplayList.Layer.HUD);
        }
        #endregion
        #region Member Variables
        private State mCurrentState;
        SimpleSpriteEntity mBG_Scene;
        SimpleSpriteEntity mHeli;
        SimpleSpriteEntity mRamen;
        SimpleSpriteEntity mNinja;
        TextObject mLastText;
        #endregion
    }
}
