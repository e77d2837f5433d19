/*
 * Runs the in-game heads-up display: a two-piece board, one ramen icon and an "x N" collected
 * count, all pinned to the camera, plus a passive text dialog for level names. Initialize builds
 * every element and must run before Update. Each Update reads the primary session player's
 * collected ramen count and refreshes the icons and text. It then moves the board's hit rectangle
 * with the board and fades the whole HUD down while the player's box overlaps the board, back up
 * once it leaves. Finally it updates the elements and queues them on the HUD layer.
 */
using Microsoft.Xna.Framework;
using Ramen.Objects;
using Ramen.Objects.System.UI;
using Manticore;
using static Manticore.Graphics.DisplayList;
using Manticore.Graphics;
using Manticore.Objects;

namespace Ramen
{
	public class InGameHUD : BaseHUD
	{
		/// <summary>
		/// Horizontal spacing between ramen slots; Update places slot i at i times this past
		/// mRamenPosition.
		/// </summary>
		private const float RamenElementOffset = 30.0F;
		/// <summary>
		/// These are the visible and faded alpha limits; each HUD sprite takes them as MaxAlpha and
		/// MinAlpha, and the count text takes them as its alpha range.
		/// </summary>
		private const float HUDAlpha        	  = 0.8f;
		private const float HUDHiddenAlpha  	  = 0.1f;
		private const int ShowLevelNameTime 	  = 1500;

		private SimpleSpriteEntity[] mRamen;
		private SimpleSpriteEntity mBoardTop;
		private SimpleSpriteEntity mBoardBottom;
		private TextObject mRamenCountText;
		private PassiveTextDialog mLevelDisplayDialog;

		private Vector2 mRamenPosition;
		private Vector2 mBoardTopPosition;
		private Rectangle mBoardBounds;

		/// <summary>
		/// Starts at -1 so the first Update, where the count is at least 0, always sets each icon's
		/// animation.
		/// </summary>
		private int mLastRamenCollectedValue;
		private bool mHudIsFaded;
		private bool mIsPlayerOverlapping;

		public InGameHUD() { }

		public override void Initialize()
		{
			base.Initialize();

			// Ramen position to the first one, all ramen's are drawn after position
			mRamenPosition = new Vector2(160.0f, 55.0f);
			mBoardTopPosition = new Vector2(128.0F , 64.0F);
			mRamen         = new SimpleSpriteEntity[1];
			// A 128 by 128 hit area whose corner follows mBoardTop; Update realigns it before
			// testing for overlap with the player.
			mBoardBounds   = new Rectangle((int)mBoardTopPosition.X, (int)mBoardTopPosition.Y, 128, 128);

			for (int i = 0; i < mRamen.Length; ++i)
			{
				mRamen[i] = new SimpleSpriteEntity("item_ramen");
				mRamen[i].Sprite.PlayAnimation("hud_empty");
				mRamen[i].Position = mRamenPosition;
				mRamen[i].X       += RamenElementOffset;

				mRamen[i].Sprite.Alpha    = HUDAlpha;
				mRamen[i].Sprite.MaxAlpha = HUDAlpha;
				mRamen[i].Sprite.MinAlpha = HUDHiddenAlpha;
			}
			mLastRamenCollectedValue = -1;
			mHudIsFaded              = false;
			mIsPlayerOverlapping     = false;
			
			mBoardTop = new SimpleSpriteEntity("env_objects_a");
			mBoardTop.Sprite.PlayAnimation("B_HUD_Board_Top");
			mBoardTop.Rotation = MathHelper.ToRadians(-90.0f);
			mBoardTop.Position = mBoardTopPosition;

			mBoardTop.Sprite.Alpha = HUDAlpha;
			mBoardTop.Sprite.MaxAlpha = HUDAlpha;
			mBoardTop.Sprite.MinAlpha = HUDHiddenAlpha;

			mBoardBottom = new SimpleSpriteEntity("env_objects_a");
			mBoardBottom.Sprite.PlayAnimation("B_HUD_Board_Bottom");
			mBoardBottom.Rotation = MathHelper.ToRadians(-90.0f);
			mBoardBottom.Position = new Vector2(mBoardTopPosition.X, mBoardTopPosition.Y + 64.0f);

			mBoardBottom.Sprite.Alpha = HUDAlpha;
			mBoardBottom.Sprite.MaxAlpha = HUDAlpha;
			mBoardBottom.Sprite.MinAlpha = HUDHiddenAlpha;

			// Ramen Count
			mRamenCountText = new TextObject("RamenCount", "Motorwerk32");
			mRamenCountText.Position   = mRamenPosition;
			mRamenCountText.EnableBorder = true;
			mRamenCountText.Text       = "x 0";
			mRamenCountText.SetAlphaRange(HUDHiddenAlpha, HUDAlpha);

			// Level Display for the level name fade in
			mLevelDisplayDialog = new PassiveTextDialog(ShowLevelNameTime, new Rectangle(0, ManticoreEngine.Renderer.ScreenSize.Y / 2, 
											ManticoreEngine.Renderer.ScreenSize.X, 48));

			ManticoreEngine.Renderer.DoRenderTheTarget = true;
			ManticoreEngine.Renderer.DoNotUpdateRenderTarget = false;
		}

		public override void Update(GameTime gameTime)
		{
			int totalCollected = GameSession.Instance().GetPrimarySession().Player.RamensCollected.Count;

			#region Updates Ramen HUD

				// Animations are replayed only when the count changes; slot i shows filled when i
				// is below the count, so a count of 1 fills slot 0.
				if (mLastRamenCollectedValue != totalCollected)
				{
					mLastRamenCollectedValue = totalCollected;
					for (int i = 0; i < mRamen.Length; ++i)
					{ 
						if (i < totalCollected) // set the hud board to filled
						{ mRamen[i].Sprite.PlayAnimation("hud_filled"); }
						else // Set hud board to empty
						{ mRamen[i].Sprite.PlayAnimation("hud_empty"); }
					}
				}

				// Positions are rebuilt from mRamenPosition every frame rather than accumulated,
				// so slot i sits at (160 + 30i, 55) plus the camera location.
				for (int i = 0; i < mRamen.Length; ++i)
				{
					mRamen[i].Position  = mRamenPosition;
					mRamen[i].X        += (i * RamenElementOffset) + ManticoreEngine.Camera.LocationF.X;
					mRamen[i].Y        += ManticoreEngine.Camera.LocationF.Y;
				}

				mRamenCountText.Text = "x " + totalCollected;
				mRamenCountText.Position = mRamen[0].Position;
				mRamenCountText.X += 24.0f;
				mRamenCountText.Y -= 24.0f;
		
			#endregion 

			#region Updates Board HUD

				mBoardTop.Position = mBoardTopPosition + ManticoreEngine.Camera.LocationF;
				mBoardBottom.X = mBoardTop.X;
				mBoardBottom.Y = mBoardTop.Y + 32.0f;

				// Offsetting by the gap between the board's position and the rectangle's current
				// corner moves the corner onto the board: a corner at (128, 64) with the board at
				// (428, 364) shifts by (300, 300).
				mBoardBounds.Offset((-mBoardBounds.Left + (int)mBoardTop.X), (-mBoardBounds.Top + (int)mBoardTop.Y));
				mIsPlayerOverlapping = GameSession.Instance().GetPrimarySession().Player.BoundingBoxForParition.Intersects(mBoardBounds);
				// mHudIsFaded makes the fade calls fire only when the overlap changes, so each
				// fade over 3.0 starts once per entry or exit rather than restarting every frame.
				if (mIsPlayerOverlapping == true && mHudIsFaded != mIsPlayerOverlapping)
				{
					mBoardTop.Sprite.FadeOut(3.0f);
					mBoardBottom.Sprite.FadeOut(3.0f);
					mRamen[0].Sprite.FadeOut(3.0f);
					mRamenCountText.FadeOut(3.0f);
					

					mHudIsFaded = true;
				}
				else if (mIsPlayerOverlapping == false && mHudIsFaded != mIsPlayerOverlapping)
				{
					mBoardTop.Sprite.FadeIn(3.0f);
					mBoardBottom.Sprite.FadeIn(3.0f);
					mRamen[0].Sprite.FadeIn(3.0f);
					mRamenCountText.FadeIn(3.0f);

					mHudIsFaded = false;
				}

				mRamen[0].Update(gameTime);
				mRamenCountText.Update(gameTime);
				mBoardTop.Update(gameTime);
				mBoardBottom.Update(gameTime);

				// The level-name dialog is updated only while active, after ShowPassiveText opens
				// it.
				if (mLevelDisplayDialog.IsDialogActive)
					mLevelDisplayDialog.Update(gameTime);

			#endregion
			ManticoreEngine.Renderer.DisplayList.AddObject(mBoardTop, Layer.HUD);
			ManticoreEngine.Renderer.DisplayList.AddObject(mBoardBottom, Layer.HUD);
			ManticoreEngine.Renderer.DisplayList.AddObject(mRamen[0], Layer.HUD);
			ManticoreEngine.Renderer.DisplayList.AddObject(mRamenCountText, Layer.HUD);
		}

		public void ShowPassiveText(string text) 
		{
			mLevelDisplayDialog.ShowDialog(text);
		}
	}
}
