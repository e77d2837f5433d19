/*
 * Plays a short opening cinematic: a background fades in with music, a caption fades in and drifts
 * right, then both fade out. Initialize registers keyframe triggers at 500, 3000 and 8000 ms. The
 * Scene base hands each trigger's id to KeyframeTriggered, which calls the matching GoTo method to
 * start fades and set mCurrentState. UpdateScene then runs the Do method for that state every
 * frame, updating and queuing the entities; in state None nothing is drawn.
 */
using Manticore;
using static Manticore.Graphics.DisplayList;
using Manticore.Objects;
using Ramen.Objects.System.Cinematic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Ramen.Objects.Cinematics
{
    public class Prologue_0 : Scene
    {
		private const string FarmIntroSound = "Cine_FarmIntro";
		/// <summary>
		/// Caption drift in units per millisecond: a 16 ms frame moves it 0.08, and the 5000 ms
		/// between the second and third triggers move it 25.
		/// </summary>
		private const float TextCrawlRatePerMs = .005f;

        SimpleSpriteEntity mBG_Scene;

		TextObject mTxt_Scene;

        public Prologue_0()
            : base(10000)
        {
        }

        #region Overrides
        public override void Initialize()
        {
			base.Initialize();

			mCurrentState = State.None;

            // Background Scene
            mBG_Scene = new SimpleSpriteEntity("Intro-F1");
            mBG_Scene.Position = Vector2.Zero;

			// Text
			mTxt_Scene = TextFactory.Instance().CreateCinematicText( "What started as a peaceful day on the ramen farm...", new Vector2(100, 275), 
				TextObject.OriginMode.Manual, Color.White);
			mTxt_Scene.TextColor = Color.DimGray;
			// The caption starts transparent so it stays hidden until GoToShowText fades it in;
			// the white passed to the factory is replaced by DimGray just above.
			mTxt_Scene.Alpha = 0.0f;

			// Trigger ids are KeyFrameIds values cast to int so that KeyframeTriggered can cast
			// them back.
			KeyframeTrigger kfFadeIn = new KeyframeTrigger(500, (int)KeyFrameIds.KF0);
			KeyframeTrigger kfShowText = new KeyframeTrigger(3000, (int)KeyFrameIds.KF1);
			KeyframeTrigger kfFadeOut = new KeyframeTrigger(8000, (int)KeyFrameIds.KF2);

			AddTrigger(kfFadeIn);
			AddTrigger(kfShowText);
			AddTrigger(kfFadeOut);
        }

		protected override void KeyframeTriggered(int id)
		{
			switch ((KeyFrameIds)id)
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
				default:
					break;
			}
		}


        #endregion

        #region State Management

        private enum KeyFrameIds
		{
			KF0,
			KF1,
			KF2
		}

		private enum State
		{
            None,
			FadeIn,
			ShowText,
			FadeOut
		}

		private State mCurrentState;

        private void GoToFadeIn()
        {
            // Background Scene
			mBG_Scene.Sprite.PlayAnimation("BG");
            // Alpha is zeroed before FadeIn so the background rises from clear.
            mBG_Scene.Sprite.Alpha = 0.0f;
            mBG_Scene.Sprite.FadeIn(2.0f);

			// Play the music
			ManticoreEngine.Sound.PlaySound("FarmSong1", 0.0f, false, Manticore.SoundManager.PlayType.None);
			ManticoreEngine.Sound.PlaySound(FarmIntroSound);

			mCurrentState = State.FadeIn;
        }

        private void DoFadeIn(GameTime gameTime)
        {
            mBG_Scene.Update(gameTime);

			ManticoreEngine.Renderer.DisplayList.AddObject(mBG_Scene, Layer.BG0);
        }

		private void GoToShowText()
		{
			mTxt_Scene.FadeIn(2.0f);
			mCurrentState = State.ShowText;
		}

		/// <summary>
		/// DoShowText and DoFadeOut keep the caption drifting and draw both layers; only the fades
		/// started by their GoTo methods differ.
		/// </summary>
		private void DoShowText(GameTime gameTime)
		{
			mTxt_Scene.X += TextCrawlRatePerMs * gameTime.ElapsedGameTime.Milliseconds;
			mBG_Scene.Update(gameTime);
			mTxt_Scene.Update(gameTime);
			ManticoreEngine.Renderer.DisplayList.AddObject(mBG_Scene, Layer.BG0);
			ManticoreEngine.Renderer.DisplayList.AddObject(mTxt_Scene, Layer.HUD);
		}

		private void GoToFadeOut()
		{
			mTxt_Scene.FadeOut(2.0f);
			// The background fades over 1.0 while the caption takes 2.0, so the caption outlasts
			// it.
			mBG_Scene.Sprite.FadeOut(1.0f);
			mCurrentState = State.FadeOut;
		}

		private void DoFadeOut(GameTime gameTime)
		{
			mTxt_Scene.X += TextCrawlRatePerMs * gameTime.ElapsedGameTime.Milliseconds;
			mBG_Scene.Update(gameTime);
			mTxt_Scene.Update(gameTime);
			ManticoreEngine.Renderer.DisplayList.AddObject(mBG_Scene, Layer.BG0);
			ManticoreEngine.Renderer.DisplayList.AddObject(mTxt_Scene, Layer.HUD);
		}
        #endregion


    }
}
