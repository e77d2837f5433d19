/*
 * Plays a short scripted cinematic: a centered intro line, then a background image fading in with
 * two sound effects, then a second line that fades in while drifting right, and finally a fade-out
 * of both. Timed keyframe triggers registered in Initialize call KeyframeTriggered, which switches
 * state through the GoTo methods. Each GoTo starts fades or sounds once, and UpdateScene then
 * calls the matching Do method every frame to update and draw that state's objects. Initialize
 * must run before the triggers fire, since it builds the objects they use.
 */
using Manticore.Objects;
using Manticore.Graphics;
using Microsoft.Xna.Framework;
using Manticore.Objects.System;
using Ramen.Objects.System;
using Ramen.Objects.System.Cinematic;
using Manticore;

namespace Ramen.Objects.Cinematics
{
    public class Prologue_1 : Scene
    {
        #region Constants

        public const string SuddenlySound = "Sudden";
        private const string HeliSound = "Cine_HeliShort";
        private const string FireSound = "Cine_FireBurn";
        /// <summary>
        /// Horizontal drift of the second line per elapsed millisecond; a 16 ms frame moves it 0.08
        /// units, and one second moves it about 5.
        /// </summary>
        private const float TextCrawlRatePerMs = 0.005f;

        #endregion

        #region Enums

        private enum KeyFrameIds
        {
            KF0,
            KF1,
            KF2,
            KF3
        }

        private enum State
		{
            None,
            ShowFirstText,
            FadeIn,
            ShowSecondText,
            FadeOut
		}

		#endregion

		#region Members

        /// <summary>
        /// Starts at None, in which UpdateScene draws nothing until the first trigger fires.
        /// </summary>
        private State mCurrentState;
        private SimpleSpriteEntity mBG_Scene;
        private TextObject mTxt_Intro;
        private TextObject mTxt_Scene;

		#endregion

        #region Overridden methods

        public Prologue_1() : base(10000) { }

        public override void Initialize()
        {
            base.Initialize();

            mCurrentState = State.None;

            // Build scene graphics

            mBG_Scene = new SimpleSpriteEntity("Intro-F2");
            mBG_Scene.Position = Vector2.Zero;

            mTxt_Intro = TextFactory.Instance().CreateCinematicText(
                "Suddenly...", ScreenInfo.GetCenterOfScreen(), TextObject.OriginMode.Center, Color.White);
            mTxt_Scene = TextFactory.Instance().CreateCinematicText(
                "Became ruined by the evil UDON Corporation!!!", new Vector2(150, 250), TextObject.OriginMode.Manual, Color.White);
            // Starts fully transparent so it stays invisible until GoToShowSecondText fades it in.
            mTxt_Scene.Alpha = 0;
            mTxt_Scene.EnableBorder = true;

            // Creates cinematic keyframe triggers.

            KeyframeTrigger start = new KeyframeTrigger(200, (int)KeyFrameIds.KF0);
            // The triggers at 200, 2500, 3000 and 9000 map one-to-one to KF0 through KF3, and so
            // to the four states in order.
            KeyframeTrigger fadeIn = new KeyframeTrigger(2500, (int)KeyFrameIds.KF1);
            KeyframeTrigger textIn = new KeyframeTrigger(3000, (int)KeyFrameIds.KF2);
            KeyframeTrigger fadeOut = new KeyframeTrigger(9000, (int)KeyFrameIds.KF3);

            AddTrigger(start);
            AddTrigger(fadeIn);
            AddTrigger(textIn);
            AddTrigger(fadeOut);
        }

        protected override void KeyframeTriggered(int id)
        {
            // The id is the KeyFrameIds value each trigger was built with in Initialize.
            switch ((KeyFrameIds)id)
            {
                case KeyFrameIds.KF0:
                    GoToShowFirstText();
                    break;
                case KeyFrameIds.KF1:
                    GoToFadeIn();
                    break;
                case KeyFrameIds.KF2:
                    GoToShowSecondText();
                    break;
                case KeyFrameIds.KF3:
                    GoToFadeOut();
                    break;
            }
        }

        protected override void UpdateScene(GameTime gameTime)
        {
            switch (mCurrentState)
            {
                case State.ShowFirstText:
                    DoShowFirstText(gameTime);
                    break;
                case State.FadeIn:
                    DoFadeIn(gameTime);
                    break;
                case State.ShowSecondText:
                    DoShowSecondText(gameTime);
                    break;
                case State.FadeOut:
                    DoFadeOut(gameTime);
                    break;
            }
        }

        #endregion

        #region Privates

        private void GoToShowFirstText()
        {
            ManticoreEngine.Sound.PlaySound(SuddenlySound);
            mCurrentState = State.ShowFirstText;
        }

        private void DoShowFirstText(GameTime gameTime)
        {
            mTxt_Intro.Update(gameTime);
            // Only the intro text is drawn in this state.
            ManticoreEngine.Renderer.DisplayList.AddObject(mTxt_Intro, Manticore.Graphics.DisplayList.Layer.BG1);
        }
        
        private void GoToFadeIn()
        {
            mTxt_Intro.FadeOut(0.5f);
            mBG_Scene.Sprite.PlayAnimation("BG");
            // Alpha is zeroed before FadeIn so the fade starts from fully transparent, whatever
            // the sprite's earlier alpha was.
            mBG_Scene.Sprite.Alpha = 0;
            mBG_Scene.Sprite.FadeIn(1F);

            ManticoreEngine.Sound.PlaySound(FireSound);
            ManticoreEngine.Sound.PlaySound(HeliSound);
            mCurrentState = State.FadeIn;
        }

        private void DoFadeIn(GameTime gameTime)
        {
            mBG_Scene.Update(gameTime);
            // In this state only the background is updated and drawn.
            ManticoreEngine.Renderer.DisplayList.AddObject(mBG_Scene, Manticore.Graphics.DisplayList.Layer.BG0);
        }

        private void GoToShowSecondText()
        {
            mTxt_Scene.FadeIn(2.0f);
            mCurrentState = State.ShowSecondText;
        }

        private void DoShowSecondText(GameTime gameTime)
        {
            // ElapsedGameTime.Milliseconds is the whole-millisecond component of the frame time,
            // so a 16.7 ms frame counts as 16.
            mTxt_Scene.X += TextCrawlRatePerMs * gameTime.ElapsedGameTime.Milliseconds;
            mBG_Scene.Update(gameTime);
            // Continue text crawl
            mTxt_Scene.Update(gameTime);
            // The background goes on BG0 and the text on BG1, the same layers DoFadeOut uses.
            ManticoreEngine.Renderer.DisplayList.AddObject(mBG_Scene, Manticore.Graphics.DisplayList.Layer.BG0);
            ManticoreEngine.Renderer.DisplayList.AddObject(mTxt_Scene, Manticore.Graphics.DisplayList.Layer.BG1);
        }

        private void GoToFadeOut()
        {
            mTxt_Scene.FadeOut(2.0f);
            mBG_Scene.Sprite.FadeOut(1.0f);
            mCurrentState = State.FadeOut;
        }

        private void DoFadeOut(GameTime gameTime)
        {
            // The drift continues during the fade-out, so the text keeps moving while it
            // disappears.
            mTxt_Scene.X += TextCrawlRatePerMs * gameTime.ElapsedGameTime.Milliseconds;
            mBG_Scene.Update(gameTime);
            // Continue text crawl
            mTxt_Scene.Update(gameTime);
            ManticoreEngine.Renderer.DisplayList.AddObject(mBG_Scene, Manticore.Graphics.DisplayList.Layer.BG0);
            ManticoreEngine.Renderer.DisplayList.AddObject(mTxt_Scene, Manticore.Graphics.DisplayList.Layer.BG1);
        }

		#endregion
    }
}
