/*
 * Covers the screen with a solid black or white block on the HUD layer to fade the view to or from
 * that color. The constructor only stores the mode and color. Initialize must run before Update:
 * it builds the block from a cloned UI entity, picks its color animation, and either starts a fade
 * or sets alpha outright. Update then pins the block to the camera and queues it for drawing on
 * each call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Ramen.Objects;

namespace Ramen
{
	public class FadingScreen : BaseHUD
	{
		private const string UIElementEntityName = "UI_set_a";
		
		/// <summary>
		/// The names describe the screen, not the block: FadeOut fades the block in to hide the
		/// view, FadeIn fades it out to reveal it, and the two Instant modes set alpha at once.
		/// </summary>
		public enum Mode
		{
			FadeOut,
			FadeIn,
			InstantOut,
			InstantIn
		}

		public enum ColorMode
		{
			Black,
			White
		}

		private GameObject mFadingRect;
		private Mode mMode;
		private ColorMode mColorMode;

		public FadingScreen(Mode mode, ColorMode colorMode)
		{
			mMode = mode;
			mColorMode = colorMode;
		}
		
		public override void Initialize()
		{
			base.Initialize();
			mFadingRect = new GameObject("FadeBlock");
			
			var entityStub = Manticore.ManticoreEngine.ETL.Find(UIElementEntityName).Clone();
			mFadingRect.Initialize(entityStub);
			mFadingRect.CreateSprite( entityStub.AnimationList );
			
			// Apply the color depending on what we are going to do
			switch (mColorMode)
			{
				case ColorMode.Black:
					mFadingRect.Sprite.PlayAnimation("Black");
					break;
				case ColorMode.White:
					mFadingRect.Sprite.PlayAnimation("White");
					break;
			}

			mFadingRect.UseCustomSpriteSize = true;
			mFadingRect.OverrideSpriteHeight = Globals.ScreenHeight_HD;
			mFadingRect.OverrideSpriteWidth = Globals.ScreenWidth_HD;
			if (mMode == Mode.FadeOut)
			{
				// A new sprite is opaque, so the overlay starts clear to fade in at all.
				mFadingRect.Sprite.Alpha = 0.0f;
				mFadingRect.Sprite.FadeIn(2.0f);
			}
			else if (mMode == Mode.FadeIn )
			{
				mFadingRect.Sprite.FadeOut(2.0f);
			} else if( mMode == Mode.InstantOut )
			{
				mFadingRect.Sprite.Alpha = 1.0f;
			} 
			else if (mMode == Mode.InstantIn)
			{
				mFadingRect.Sprite.Alpha = 0.0f;
			}


		}
		
		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
			mFadingRect.Position = Manticore.ManticoreEngine.Camera.LocationF;
			mFadingRect.X -= 1;
			mFadingRect.Y -= 1;
			mFadingRect.Update(gameTime);
			Manticore.ManticoreEngine.Renderer.DisplayList.AddObject(mFadingRect, Manticore.Graphics.DisplayList.Layer.HUD);
		}
	}
}
