/*
 * Steps an NPAnimation through its frames one Update call at a time and exposes the data stored
 * for the current frame. PlayAnimation loads speed, frame count and loops from AnimationInfo.
 * Update then calls AdvanceFrame with +1 or -1, which moves the frame once every Speed calls and
 * pins it at the end when the loops run out. The Current* properties index per-frame arrays by
 * that frame, using the flipped arrays while the host sprite is flipped.
 */
using System;
using Microsoft.Xna.Framework;

namespace CoreData2D
{
	public class NPAnimationController 
	{
		public enum PlayMode { NullMode, Forward, Reverse, Pause }; 

		private NPAnimation mCurrentAnim;
		private int mCurrentSpeed;
		private int mSpeed;

		private int mFrame;
		private int mMaxFrames;
		private int mLoopCounter;

		private PlayMode mMode;

		private NPSprite mHostSprite;

		public NPAnimationController(NPSprite hostSprite)
		{
			// Counters start at -1, and the tick count never equals an mSpeed of -1, so Update
			// before PlayAnimation moves no frame.
			mFrame = mMaxFrames = mCurrentSpeed = mSpeed = -1;
			mLoopCounter = 0;
			mMode = PlayMode.Forward;

			mHostSprite = hostSprite;
		}

		public void PlayAnimation(NPAnimation anim)
		{
			PlayAnimation(anim, PlayMode.Forward);
		}

		public void PlayAnimation(NPAnimation anim, PlayMode mode)
		{
			mCurrentAnim = anim;
			mMode = mode;
			mCurrentSpeed = 0;
			mSpeed = anim.AnimationInfo.Speed;
			mMaxFrames = anim.AnimationInfo.Frames;
			// Each wrap past an end uses one loop; at zero the frame holds at the end instead.
			mLoopCounter = anim.AnimationInfo.Loop;

			if(mode == PlayMode.Reverse)
				mFrame = mMaxFrames - 1;
			else
				mFrame = 0;
		}

		private void AdvanceFrame(int offset)
		{
			// With Speed 3, calls one and two only count, and call three resets the count and
			// moves the frame.
			mCurrentSpeed++;

			if(mCurrentSpeed == mSpeed)
			{
				mCurrentSpeed = 0;
				mFrame += offset;

				if(mFrame >= mMaxFrames)
				{
					if(mLoopCounter != 0)
					{
						mLoopCounter--;
						mFrame = 0;
					}
					else 
					{
						// Setting the count to mSpeed - 1 makes the next call overshoot and land
						// here again, so with 4 frames and Speed 2 the state stays at frame 3,
						// count 1, which is what IsDoneAnimating tests.
						mFrame = mMaxFrames - 1;
						mCurrentSpeed = mSpeed - 1;
					}
				}
				else if(mFrame < 0)
				{
					if(mLoopCounter != 0)
					{
						mLoopCounter--;
						mFrame = mMaxFrames - 1;
					}
					else
					{
						mFrame = 0;
						mCurrentSpeed = mSpeed - 1;
					}
				}
			}
		}

		public void GoToLastFrame()
		{
			if(mMode == PlayMode.Forward)
				mFrame = mMaxFrames - 1;
			else if(mMode == PlayMode.Reverse)
				mFrame = 0;
		}

		public void PauseAnimation()
		{
			mMode = PlayMode.Pause;
		}

		public void Update(GameTime gameTime)
		{
			switch(mMode)
			{
			case PlayMode.Forward:
				AdvanceFrame(1);
				break;
			case PlayMode.Reverse:
				AdvanceFrame(-1);
				break;
			default:
				throw new NPException(Errors.AnimationControllerNullMode);
			case PlayMode.Pause:
				break;
			}
		}

		public PlayMode PlaybackMode
		{
			get { return mMode; }
			set { mMode = value; }
		}

		public bool HasAnAnimation
		{
            get { return mCurrentAnim != null; }
		}

		public bool IsDoneAnimating
		{
			get
			{
				switch(mMode)
				{
				case PlayMode.Forward:
					// This also requires that no loops are left; Pause and NullMode always report
					// false.
					return (mFrame == mMaxFrames - 1) && mLoopCounter == 0 && (mSpeed - 1) == mCurrentSpeed; 
				case PlayMode.Reverse:
					return (mFrame == 0) && mLoopCounter == 0 && (mSpeed - 1) == mCurrentSpeed;
				}

				return false;
			}
		}

		public Rectangle CurrentCell
		{
			get { return mCurrentAnim.CellBoxes[mFrame]; }
		}

		public Boxagon2D CurrentCollisionBox
		{
			get 
			{ 

				// Flipped is read on every access, so flipping the sprite takes effect without
				// replaying the animation.
				if(mHostSprite.Flipped)
				{
					return mCurrentAnim.FlippedCollisionBoxes[mFrame];
				}

				return mCurrentAnim.CollisionBoxes[mFrame]; 
			}
		}

		public Boxagon2D CurrentHitBox
		{
			get 
			{ 
				return mHostSprite.Flipped ? mCurrentAnim.FlippedHitBoxes[mFrame] : mCurrentAnim.HitBoxes[mFrame]; 
			}
		}

		public Boxagon2D CurrentAttackBox
		{
			get 
			{ 
				if(mHostSprite.Flipped)
					return mCurrentAnim.FlippedAttackBoxes[mFrame];

				return mCurrentAnim.AttackBoxes[mFrame]; 
			}
		}

		public Vector2 CurrentCenter
		{
			get
			{
				if(mHostSprite.Flipped)
					return mCurrentAnim.FlippedCenters[mFrame];

				return mCurrentAnim.Centers[mFrame];
			}
		}

		public Vector2 CurrentHotSpot
		{
			get
			{
				if(mHostSprite.Flipped)
					return mCurrentAnim.FlippedHotSpots[mFrame];

				return mCurrentAnim.HotSpots[mFrame];
			}
		}

		public Line CurrentMountVector
		{
			get
			{
				if(mHostSprite.Flipped) 
				   return mCurrentAnim.FlippedMountVectors[mFrame];

				return mCurrentAnim.MountVectors[mFrame];
			}
		}

		public NPAnimation CurrentAnimation
		{
			get { return mCurrentAnim; }
		}

		public int CurrentFrameNumber
		{
			get { return mFrame; }
		}
	}
}
