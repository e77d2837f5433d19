/*
 * A GameObject that draws one string with a SpriteFont, with an optional one-pixel border and drop
 * shadow, and that can fade, expire after a time and drift under movement physics. Each color is
 * kept twice: the Target fields hold what callers set, and UpdateAlpha derives the drawn colors by
 * scaling each target by mAlpha. For this reason, color and Alpha setters call UpdateAlpha. Update
 * counts down the time to live, steps any fade by elapsed time, then runs movement physics. Draw
 * recomputes the origin from the current text before drawing the border, shadow and main text.
 */
using System;
using Manticore.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Manticore;
using Manticore.Physics;
using static Manticore.Graphics.DisplayList;
using CoreData2D;
using Ramen.Objects;

namespace Ramen
{
	public class TextObject : GameObject
	{
		public enum OriginMode
		{
			Left,
			Right,
			Center,
			Manual
		}

		/// <summary>
		/// A TTL equal to this sentinel means the object never expires on its own.
		/// </summary>
		private const int NoTTLValue = -999;
		private Layer mTargetLayer;
		private NPSprite.RenderState mRenderState;
		private float mAlphaRampSpeed;
		private SpriteFont mFont;
		private string mText;
		private Color mTextColor;
		private Color mTargetTextColor;
		private float mAlpha;
		private float mMaxAlpha;
		private float mMinAlpha;
		private bool mKillOnFadeOut;
		/// <summary>
		/// Counted down in milliseconds by Update.
		/// </summary>
		private int mTTL;
		private OriginMode mOriginMode;
		private Vector2 mOrigin;

		private bool mEnableBorder;
		private Color mBorderColor;
		private Color mTargetBorderColor;
		/// <summary>
		/// Drawing the text at these four diagonal one-pixel offsets produces an outline around the
		/// main text.
		/// </summary>
		private readonly Vector2 BorderTLOffset = new Vector2(-1, -1);
		private readonly Vector2 BorderBROffset = new Vector2(+1, +1);
		private readonly Vector2 BorderTROffset = new Vector2(+1, -1);
		private readonly Vector2 BorderBLOffset = new Vector2(-1, +1);

		private bool mEnableDropShadow;
		private Color mDropShadowColor;
		private Color mTargetDropShadowColor;
		private Vector2 mDropShadowOffset;

		public TextObject(string name, string fontName) :
			this(name, fontName, Layer.HUD)
		{
		}

		public TextObject(string name, string fontName, Layer renderLayer) :
			base(name)
		{
			mTargetLayer = renderLayer;

			mFont = Globals.FontManager[fontName];
			mText = string.Empty;
			mTextColor = Color.White;
			mTargetTextColor = Color.White;

			mPosition = Vector2.Zero;
			mOriginMode = OriginMode.Left;
			mOrigin = Vector2.Zero;
			mKillOnFadeOut = false;
			mTTL = NoTTLValue;
			mRotation = 0.0f;

			mAlpha = 1.0F;
			mMinAlpha = 0.0F;
			mMaxAlpha = 1.0F;
			mAlphaRampSpeed = 1.0F;
			mRenderState = NPSprite.RenderState.Normal;

			// Partition culling is skipped for this object.
			mIgnorePartitionCulling = true;

			mDropShadowColor = Color.DarkGray;
			mTargetDropShadowColor = Color.DarkGray;
			mDropShadowOffset = new Vector2(2, 2);

			mEnableBorder = false;
			mBorderColor = Color.Black;
			mTargetBorderColor = Color.Black;

			// Text drifts without gravity, slowed by friction of 0.2 on each axis and capped at
			// 8.5 per axis.
			mMovePhysics = new MovementPhysics(this);
			mMovePhysics.EnableGravity = false;
			mMovePhysics.EnableAirFriction = true;
			mMovePhysics.Friction = new Vector2(0.2f, 0.2f);
			mMovePhysics.MaxMoveVelocity = new Vector2(8.5f, 8.5f);
		}

		#region Methods

		private void UpdateAlpha()
		{
			// Multiplying a Color by a float scales all four channels, alpha included, so an
			// mAlpha of 0.5 draws White at about half of every channel.
			mTextColor = mTargetTextColor * mAlpha;
			mBorderColor = mTargetBorderColor * mAlpha;
			mDropShadowColor = mTargetDropShadowColor * mAlpha;
		}

		/// <summary>
		/// These bounds only limit fades in UpdateRenderState; writing Alpha directly is not
		/// clamped.
		/// </summary>
		public void SetAlphaRange(float min, float max)
		{
			mMinAlpha = min;
			mMaxAlpha = max;
		}

		public void ChangeText(string text, Color color)
		{
			mText = text;
			mTargetTextColor = color;
			UpdateAlpha();
		}

		public void ChangeDropShadow(Color color, Vector2 offset)
		{
			mTargetDropShadowColor = color;
			mDropShadowOffset = offset;
			UpdateAlpha();
		}

		private void CalculateOrigin()
		{
			// Example: for a string 80 wide and 20 high, Center gives an origin of (40,10) and
			// Right gives (80,0).
			Vector2 dims = mFont.MeasureString(mText);

			switch (mOriginMode)
			{
				case OriginMode.Left:
					mOrigin = Vector2.Zero;
					break;
				case OriginMode.Center:
					mOrigin = dims / 2.0f;
					break;
				case OriginMode.Right:
					mOrigin = new Vector2(dims.X, 0);
					break;
				// Manual keeps the value written to Origin.
				default: //Case OriginMode.MANUAL
					break;
			}
		}

		protected void UpdateRenderState(GameTime gameTime)
		{
			if (mRenderState == NPSprite.RenderState.FadingOut)
			{
				if (mAlpha > mMinAlpha)
				{
					// Example: at 2 units per second, a 16 ms frame lowers alpha by 0.032.
					Alpha -= mAlphaRampSpeed * gameTime.ElapsedGameTime.Milliseconds / 1000.0f;
				}

				// This is a separate check rather than an else, so a step that crosses the minimum
				// is clamped and ends the fade in the same frame.
				if (mAlpha <= mMinAlpha)
				{
					Alpha = mMinAlpha;
					mRenderState = NPSprite.RenderState.Normal;

					if (mKillOnFadeOut)
					{
						// Deletion follows only a completed fade-out, never a fade-in.
						mMarkedForDeletion = true;
					}
				}
			}
			else if (mRenderState == NPSprite.RenderState.FadingIn)
			{
				if (mAlpha < mMaxAlpha)
				{
					Alpha += mAlphaRampSpeed * gameTime.ElapsedGameTime.Milliseconds / 1000.0f;
				}

				if (mAlpha >= mMaxAlpha)
				{
					Alpha = mMaxAlpha;
					mRenderState = NPSprite.RenderState.Normal;
				}
			}
		}

		public void FadeIn(float unitsPerSecond)
		{
			// Calling this again during a fade-in keeps the original speed. These calls also skip
			// the 0–1 clamp applied by AlphaRampSpeed.
			if (mRenderState != NPSprite.RenderState.FadingIn)
			{
				mRenderState = NPSprite.RenderState.FadingIn;
				mAlphaRampSpeed = unitsPerSecond;
			}
		}

		public void FadeOut(float unitsPerSecond)
		{
			if (mRenderState != NPSprite.RenderState.FadingOut)
			{
				mRenderState = NPSprite.RenderState.FadingOut;
				mAlphaRampSpeed = unitsPerSecond;
			}
		}

		public override void Update(GameTime gameTime)
		{
			if (mTTL != NoTTLValue)
			{
				// When a positive TTL has run down to zero or below, the else branch below acts on
				// every later frame.
				if (mTTL > 0)
				{
					mTTL -= gameTime.ElapsedGameTime.Milliseconds;
				}
				else
				{
					if (mKillOnFadeOut)
					{
						// At 16 units per second, a fade from 1 to 0 takes about 62 ms. Repeated
						// calls while the fade is running do nothing, and the fade's end marks the
						// object for deletion because KillOnFadeOut is set.
						FadeOut(16);
					}
					else
					{
						mMarkedForDeletion = true;
					}
				}
			}

			UpdateRenderState(gameTime);
			UpdateMovePhysics(gameTime);

			// Physics movement is applied only when a collision has not already moved the object
			// this frame.
			if (mMovePhysics != null && !mPhysicsRecord.MovementAppliedByCollision)
			{
				mMovePhysics.ApplyMovementToHost();
			}
		}

		public override void Draw(Vector2 screenPosition)
		{
			if (mDrawEnabled)
			{
				// The origin is recomputed on each draw, so edits to Text or OriginPreset take
				// effect on the next frame without other calls.
				CalculateOrigin();

				if (mEnableBorder)
				{
					// The border pass uses layer depth 0.5, the shadow 0.1 and the main text 1.0.
					ManticoreEngine.Renderer.Sprite.DrawString(mFont, mText, screenPosition + BorderTLOffset, mBorderColor, mRotation, mOrigin, 1.0f, SpriteEffects.None, 0.5f);
					ManticoreEngine.Renderer.Sprite.DrawString(mFont, mText, screenPosition + BorderBROffset, mBorderColor, mRotation, mOrigin, 1.0f, SpriteEffects.None, 0.5f);
					ManticoreEngine.Renderer.Sprite.DrawString(mFont, mText, screenPosition + BorderTROffset, mBorderColor, mRotation, mOrigin, 1.0f, SpriteEffects.None, 0.5f);
					ManticoreEngine.Renderer.Sprite.DrawString(mFont, mText, screenPosition + BorderBLOffset, mBorderColor, mRotation, mOrigin, 1.0f, SpriteEffects.None, 0.5f);
				}

				if (mEnableDropShadow)
				{
					ManticoreEngine.Renderer.Sprite.DrawString(mFont, mText, screenPosition + mDropShadowOffset, mDropShadowColor, mRotation, mOrigin, 1.0f, SpriteEffects.None, 0.1f);
				}

				ManticoreEngine.Renderer.Sprite.DrawString(mFont, mText, screenPosition, mTextColor, mRotation, mOrigin, 1.0f, SpriteEffects.None, 1.0f);
			}
		}
		#endregion

		#region Members

		public string Text
		{
			get { return mText; }
			// Setting Text does not call UpdateAlpha because it changes no color.
			set { mText = value; }
		}

		public Color TextColor
		{
			// This returns the color set by the caller, not the faded color that is drawn.
			get { return mTargetTextColor; }
			set { mTargetTextColor = value; UpdateAlpha(); }
		}

		public SpriteFont FontObject
		{
			get { return mFont; }
		}

		public Vector2 TextSize
		{
			get { return mFont.MeasureString(mText); }
		}

		public int TTL
		{
			set { mTTL = value; }
			get { return mTTL; }
		}

		public bool KillOnFadeOut
		{
			set { mKillOnFadeOut = value; }
			get { return mKillOnFadeOut; }
		}

		public Vector2 Origin
		{
			set { mOrigin = value; }
			get { return mOrigin; }
		}

		public OriginMode OriginPreset
		{
			set { mOriginMode = value; }
			get { return mOriginMode; }
		}

		public float Angle
		{
			// The angle is set and read in degrees but stored in radians, so an Angle of 90 stores
			// PiOver2.
			set { mRotation = MathHelper.ToRadians(value); }
			get { return MathHelper.ToDegrees(mRotation); }
		}

		public float Alpha
		{
			set { mAlpha = value; UpdateAlpha(); }
			get { return mAlpha; }
		}

		public float AlphaRampSpeed
		{
			set
			{
				// The value is clamped to 0..1; for example, 16 is stored as 1 and -2 as 0.
				if (value < 0)
				{
					mAlphaRampSpeed = 0;
				}
				else if (value > 1)
				{
					mAlphaRampSpeed = 1;
				}
				else
				{
					mAlphaRampSpeed = value;
				}
			}
			get { return mAlphaRampSpeed; }
		}

		public bool EnableDropShadow
		{
			set { mEnableDropShadow = value; }
			get { return mEnableDropShadow; }
		}

		public Color DropShadowColor
		{
			set { mTargetDropShadowColor = value; UpdateAlpha(); }
			get { return mTargetDropShadowColor; }
		}

		public Vector2 DropShadowOffset
		{
			set { mDropShadowOffset = value; }
			get { return mDropShadowOffset; }
		}

		public bool EnableBorder
		{
			set { mEnableBorder = value; }
			get { return mEnableBorder; }
		}

		public Color BorderColor
		{
			set { mTargetBorderColor = value; UpdateAlpha(); }
			get { return mTargetBorderColor; }
		}
		#endregion

		#region Accessors

		public Vector2 GetTextSize()
		{
			// Unlike TextSize, this returns Vector2.Zero when there is no font or no text, without
			// measuring.
			if (mFont != null && !String.IsNullOrEmpty(Text))
			{
				return mFont.MeasureString(Text);
			}
			return Vector2.Zero;
		}
		#endregion
	}
}
