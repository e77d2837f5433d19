/*
 * Controls a player-controlled entity with a state machine driven by a virtual controller.
 * Initialize builds the movement and collision physics, fetches the session's controller and
 * starts in Idle with a fresh score. Each Update adds elapsed time to the score, and while input
 * is enabled it runs the handler for the current state. The movement states call shared movement,
 * interaction and stomp handlers and, on timers, post suspicious noises to the GOM's virtual sound
 * mapper. GoTo methods switch state by setting the speed cap and the directional animation. After
 * the base update, the interaction box is repositioned in front of the player to pick an object to
 * activate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Manticore;
using Manticore.Objects;
using Manticore.Level;
using Manticore.Physics;
using Ramen.Objects.System.Level;
using Microsoft.Xna.Framework.Input;
using Ramen.Objects.System;

namespace Ramen.Objects
{
	public class PlayerEntity : GameObject
	{
		/// <summary>
		/// Update has no case for GetHit, Dying or Dead, so a player in one of those states gets no
		/// per-frame handling there.
		/// </summary>
		public enum PlayerState : int
		{
			Idle = 0,
			Running,
			Sneaking,
			Crouching,
			Crawling,
			Stomping,
			Stunned,
			GetHit,

			Dying,
			Dead
		}

		/// <summary>
		/// Names of sounds passed to ManticoreEngine.Sound.PlaySound.
		/// </summary>
		private const string Sound_Stomp = "Stomp1";
		private const string Sound_Sneak = "SneakNew";
		private const string Sound_Run = "FootStepsNew2";
		private const string Sound_Crawl = "CrawlNew";

		private Score mPlayerScore = null;

		/// <summary>
		/// Copied into mHitCooldownSetting during Initialize.
		/// </summary>
		public const int PlayerHitCooldown = 600;
		/// <summary>
		/// A thumbstick axis whose absolute value is at or below 0.4 counts as no input; above it,
		/// movement starts or continues.
		/// </summary>
		public const float InputDeadLimit = 0.4f;
		protected int mPlayerId;
		protected PlayerIndex mPlayerIndex;
		protected Manticore.VirtualController mController;
		protected bool mEnableInput;

		protected PlayerState mCurrentState;

		protected int mStunnedTime = 0;
		protected bool mCanAttack;
		protected bool mCanPressMenu;
		protected bool mCanInteract;
		protected bool mHoldingSneakButton;
		protected bool mHoldingCrouchButton;
		protected float mMovementScalar;

		/// <summary>
		/// Action ids passed to mController.IsActionPressed.
		/// </summary>
		public const int Action_NormalAttack = 0;
		public const int Action_Sneak = 1;
		public const int Action_Use = 2;
		public const int Action_Crouch = 4;
		public const int Action_Stomp = 8;
		public const int Action_ToggleMenu = 64;

		/// <summary>
		/// Countdown in milliseconds to the next footstep noise, reduced by
		/// ElapsedGameTime.Milliseconds. The GoTo methods for moving states reset it to 0, so the
		/// first step fires on the first update.
		/// </summary>
		protected int mSoundTimer = 0;
		/// <summary>
		/// Each moving state pairs an interval in milliseconds with a volume for the sound mapper.
		/// Faster movement emits noise more often and louder: running 300 ms at 250, sneaking 400
		/// ms at 135, crawling 1000 ms at 75.
		/// </summary>
		protected const int RunningSoundTimer = 300;
		protected const int RunningSoundVolume = 250;
		protected const int SneakingSoundTimer = 400;
		protected const int SneakingSoundVolume = 135;
		protected const int CrawlingSoundTimer = 1000;
		protected const int CrawlingSoundVolume = 75;
		protected const int StompingSoundVolume = 450;
		/// <summary>
		/// Milliseconds left before a finished stomp returns to Idle; set to StompPostCooldown
		/// after each stomp noise.
		/// </summary>
		protected int mStompCooldown = 0;
		protected const int StompPostCooldown = 200;

		private Vector2 mLastSoundLocation = Vector2.Zero;

		/// <summary>
		/// Speed caps assigned by the GoTo methods; crouching and crawling share the crawling cap.
		/// </summary>
		protected readonly Vector2 DefaultMaxMoveVelocity = new Vector2(4.0f, 4.0f);
		protected readonly Vector2 DefaultMaxSneakingVelocity = new Vector2(2f, 2f);
		protected readonly Vector2 DefaultMaxCrawlingVelocity = new Vector2(1.5f, 1.5f);
		protected readonly Vector2 DefaultFriction = new Vector2(0.75f, 0.75f);
		protected readonly Vector2 DefaultTerminalVelocity = new Vector2(6.0f, 6.0f);
		protected readonly Vector2 DefaultMaxAccel = new Vector2(4f, 4f);

		protected int mCurrentStunnedTime;

		protected Rectangle mInteractionBox;
		protected EntityHandle mInteractingEntity;

		// added from script support
		protected int mStepInterval = 0;

		// The following are associated with player score.
		protected List<string> mRamensCollected = null;



		public PlayerEntity(string name,
							int playerId,
							PlayerIndex gamePadPlayerIndex
							) : base(name)
		{
			mPlayerId = playerId;
			mPlayerIndex = gamePadPlayerIndex;
			mTeam = Globals.PlayerTeam;
			mCanPressMenu = false;
		}

		/// <summary>
		/// Physics must exist before GoToIdle, which writes mMovePhysics.MaxMoveVelocity, and the
		/// controller must be fetched before any Update reads it.
		/// </summary>
		public override void Initialize(EntityStubXML xmlData)
		{
			base.Initialize(xmlData);

			mMovePhysics = new MovementPhysics(this);
			mCollidePhysics = new CollisionPhysics(this);
			mMovePhysics.EnableAirControlWhenPushed = false;
			mMovePhysics.EnableFriction = true;
			mMovePhysics.Friction = DefaultFriction;
			mMovePhysics.MaxAcceleration = DefaultMaxAccel;
			mMovePhysics.MaxMoveVelocity = DefaultMaxMoveVelocity;
			mMovePhysics.TerminalVelocity = DefaultTerminalVelocity;
			mMovementScalar = 1.5f;

			mCollidePhysics.Pushable = true;
			mCollidePhysics.Elastic = false;

			mHitCooldownSetting = PlayerHitCooldown;
			mStompCooldown = 0;
			mStats = new Stats();

			mEnableInput = true;
			mInteractingEntity = EntityHandle.Empty;
			// The box is 64 by 64, taken from the value of Action_ToggleMenu. Its position is set
			// later by UpdateInteractions.
			mInteractionBox = new Rectangle(0, 0, Action_ToggleMenu, Action_ToggleMenu);
			mEmoticon = new Emotion(this.Handle);

			mFacingDirection = Direction.Down;
			mCanAttack = true;
			mCanInteract = true;
			mHoldingCrouchButton = false;
			mHoldingSneakButton = false;

			// The controller comes from the session that matches this player's pad index.
			mController = GameSession.Instance().GetSession(mPlayerIndex).Controller;

			GoToIdle();
			InitializeScore();
		}

		public void InitializeScore()
		{
			mPlayerScore = new Score();
			mPlayerScore.AlertEvents = 0;
			mPlayerScore.AmountOfTimeToComplete = TimeSpan.Zero;
			mPlayerScore.NoodlesCollected = 0;
			mRamensCollected = new List<string>();
		}

		/// <summary>
		/// Puts the player back to Idle with a new score and no emoticon; the stun countdown in
		/// mCurrentStunnedTime is left as it is.
		/// </summary>
		public void ResetState()
		{
			this.GoToIdle();
			this.InitializeScore();
			this.mEmoticon.EmotionIcon = Emotion.EmotionType.None;
			mStunnedTime = 0;
		}

		/// <summary>
		/// Collisions with no source entity, or from a Player spawn type, are dropped without
		/// calling the base handler. When the attack force equals the default response force, Y is
		/// always negated and X is negated if the source lies to the right; a source at X 100
		/// against a player at X 50 flips X.
		/// </summary>
		public override void HandleCollisionWith(CollisionData collisionData, CollisionData.CollisionFlags collisionTypeFlags)
		{
			CollisionDataEx cdEx = collisionData as CollisionDataEx;

			// other players cannot hurt us!
			if (cdEx.SourceEntity != null &&
				cdEx.SourceEntity.SpawnType != EntityStubXML.SpawnType.Player
				)
			{
				if (cdEx.AttackResponse.Force == CollisionPhysics.DefaultResponse.AttackResponse.Force)
				{
					cdEx.AttackResponse.Force.Y *= -1;
					if (cdEx.SourceEntity.X > this.X)
					{
						cdEx.AttackResponse.Force.X *= -1;
					}
				}
				base.HandleCollisionWith(cdEx, collisionTypeFlags);
			}
		}



		private void UpdateInteractions()
		{
			// Runs on one update in five, so the interacting entity can lag up to four frames
			// behind movement.
			if (mUpdateParity % 5 != 0) return;

			switch (this.mFacingDirection)
			{
				case Direction.Right:
					// The box straddles the facing edge. Facing Right with a bounds Right of 200
					// and width 64 gives X = 168, so the box spans 168 to 232.
					mInteractionBox.X = (int)(mBoundingBoxForPartition.Right - mInteractionBox.Width / 2);
					mInteractionBox.Y = (int)(mBoundingBoxForPartition.Top + mBoundingBoxForPartition.Height / 4);
					break;
				case Direction.Left:
					mInteractionBox.X = (int)(mBoundingBoxForPartition.Left - mInteractionBox.Width / 2);
					mInteractionBox.Y = (int)(mBoundingBoxForPartition.Top + mBoundingBoxForPartition.Height / 4);
					break;
				case Direction.Up:
					mInteractionBox.X = (int)(mBoundingBoxForPartition.Left + mBoundingBoxForPartition.Width / 4);
					mInteractionBox.Y = (int)(mBoundingBoxForPartition.Top - mInteractionBox.Height / 2);
					break;
				case Direction.Down:
					mInteractionBox.X = (int)(mBoundingBoxForPartition.Left + mBoundingBoxForPartition.Width / 4);
					mInteractionBox.Y = (int)(mBoundingBoxForPartition.Bottom - mInteractionBox.Height / 2);
					break;
			}

			// The first nearby Object whose bounds intersect the box wins, and the loop stops
			// there. If none intersects, the handle is cleared, so a stale target never stays
			// selected.
			List<BaseEntity> interactables = ManticoreEngine.GOM.FindEntitiesByTypeNear(mInteractionBox, EntityStubXML.SpawnType.Object);
			bool atLeastOne = false;

			for (int idx = 0;  idx < interactables.Count; ++idx)
			{
				if (interactables[idx].BoundingBoxForParition.Intersects(mInteractionBox))
				{
					this.mInteractingEntity = interactables[idx].Handle;
					atLeastOne = true;
					break;
				}
			}

			if (!atLeastOne)
			{
				this.mInteractingEntity = EntityHandle.Empty;
			}
		}

		public PlayerIndex PlayerIndex
		{
			get
			{
				return mPlayerIndex;
			}
			set
			{
				mPlayerIndex = value;
			}
		}
		public int PlayerId
		{
			get
			{
				return mPlayerId;
			}
		}

		public bool IsCrouching
		{
			get
			{
				// Crawling counts as crouching, so the check covers both stationary and moving
				// crouch.
				return (mCurrentState == PlayerState.Crouching ||
						mCurrentState == PlayerState.Crawling);
			}
		}

		public bool EnableInput
		{
			get
			{
				return mEnableInput;
			}
			set
			{
				mEnableInput = value;
			}
		}

		public EntityHandle OverlappingNPC
		{
			get
			{
				return mInteractingEntity;
			}
		}

		/// <summary>
		/// This method applies the intended physics simulation calculations to the
		/// player.  It should only run once per update cycle.
		/// </summary>
		/// <param name="gameTime"></param>
		private void HandlePhysics(GameTime gameTime)
		{
			UpdateMovePhysics(gameTime);
			UpdateCollisionPhysics(gameTime);

			// Movement is applied here only when collision handling has not already moved the
			// entity; the record is then reset for the next cycle.
			if (mMovePhysics != null && mPhysicsRecord.MovementAppliedByCollision == false)
			{
				// move actual entity
				mMovePhysics.ApplyMovementToHost();
			}

			// reset physics record preparing for next update cycle
			mPhysicsRecord.Reset();
		}

		public void StunPlayer(int stunTime)
		{
			GoToStunned(stunTime);
		}

		public override void Update(GameTime gameTime)
		{
			// Time accumulates on every update, including while input is disabled.
			mPlayerScore.AmountOfTimeToComplete += gameTime.ElapsedGameTime;
			Score.CalculateScoreAgainstPar(mPlayerScore, Globals.CurrentLevelPar).ToString();

			if (mEnableInput)
			{
				HandleMiscInput();
				switch (mCurrentState)
				{
					case PlayerState.Idle: DoIdle(gameTime); break;
					case PlayerState.Running: DoRunning(gameTime); break;
					case PlayerState.Sneaking: DoSneaking(gameTime); break;
					case PlayerState.Crawling: DoCrawling(gameTime); break;
					case PlayerState.Crouching: DoCrouching(gameTime); break;
					case PlayerState.Stomping: DoStomping(gameTime); break;
					case PlayerState.Stunned: DoStunned(gameTime); break;
				}
			}

			// Interactions are refreshed after the base update so the box follows this frame's
			// bounds.
			base.Update(gameTime);

			UpdateInteractions();
		}

		protected override void ApplyAttackResponse(CollisionDataEx data)
		{

		}

		protected void ApplyDamage(DamageInfo dmgInfo, GameObject src)
		{
			Stats srcStats;
			if (src != null)
			{
				srcStats = src.EntityStats;
			}
			else
			{
				// shouldn't get here
				srcStats = new Stats();
			}

			// The final amount comes from this player's own stats and dmgInfo. It is shown as
			// orange-red floating text in the world channel, then taken off HP.
			int fDmg = DamageSolver.ResolveDamage(this.mStats, dmgInfo);

			String text = fDmg.ToString();

			TextObject floater = TextFactory.Instance().CreateFloaterText(text, Position, Color.OrangeRed);

			Globals.HUDManager.AddText(floater, HUDManager.TextChannel.World);

			this.mStats.OffsetHP(-fDmg);
		}

		public Score PlayerScore
		{
			get { return this.mPlayerScore; }
			set { this.mPlayerScore = value; }
		}

		public void BustPlayer()
		{
			Globals.HUDManager.SetHUDMode(HUDManager.HUDMode.LevelLostMenu);
			Globals.GameModeMgr.CurrentMode.ExecMode = GameMode.ExecutionMode.Paused_Partial;
			// Clearing the latch means the menu button must be released before it can open the
			// menu again.
			this.mCanPressMenu = false;
		}

		protected void HandleMiscInput()
		{
			// Latch pattern: releasing the button re-arms it, and one press opens the menu only
			// from the InGamePlaying HUD, then disarms it until the next release.
			if (mController.IsActionPressed(Action_ToggleMenu) == false && mCanPressMenu == false)
			{
				mCanPressMenu = true;
			}

			if (mController.IsActionPressed(Action_ToggleMenu) &&
				mCanPressMenu == true &&
				Globals.HUDManager.Mode == HUDManager.HUDMode.InGamePlaying)
			{
				Globals.HUDManager.SetHUDMode(HUDManager.HUDMode.InGameMenu);		
				Globals.GameModeMgr.CurrentMode.ExecMode = GameMode.ExecutionMode.Paused_Partial;
				mCanPressMenu = false;
			}
		}

		protected void HandleStomp()
		{
			// mCanAttack stays false until a handler runs while the button is up. The Stomping
			// state does not call this, so the latch re-arms only after returning to a moving or
			// idle state.
			if (mController.IsActionPressed(Action_Stomp) && mCanAttack)
			{
				mCanAttack = false;
				GoToStomping();
			}
			else if (mController.IsActionPressed(Action_Stomp) == false && mCanAttack == false)
			{
				mCanAttack = true;
			}
		}

		protected void HandleInteract()
		{
			// Same latch as the menu: one activation per press, and only while an interacting
			// entity still exists.
			if (mCanInteract == false && mController.IsActionPressed(Action_Use) == false)
			{
				mCanInteract = true;
			}
			else if (mCanInteract &&
				mInteractingEntity.EntityExists &&
				mController.IsActionPressed(Action_Use))
			{
				mCanInteract = false;
				mInteractingEntity.Entity.Script_OnActivate();
			}
		}

		protected void HandleMovement()
		{
			// Stick input is ignored entirely while the player is being pushed.
			if (mMovePhysics.IsBeingPushed) { return; }

			GamePadState gpState = mController.State.Current;
			GamePadThumbSticks sticks = gpState.ThumbSticks;
			Vector2 moveDir = sticks.Left;
			// Releases are computed from the previous frame's held flags before those flags are
			// overwritten; reversing the order would never detect a release.
			bool releaseSneakButton = (mHoldingSneakButton == true && mController.IsActionPressed(Action_Sneak) == false);
			bool releaseCrouchButton = (mHoldingCrouchButton == true && mController.IsActionPressed(Action_Crouch) == false);
			mHoldingSneakButton = mController.IsActionPressed(Action_Sneak);
			mHoldingCrouchButton = mController.IsActionPressed(Action_Crouch);

			// player will always be in one of these states
			if (mCurrentState == PlayerState.Idle ||
				mCurrentState == PlayerState.Crouching)
			{
				float xAbs = global::System.Math.Abs(moveDir.X);
				float yAbs = global::System.Math.Abs(moveDir.Y);

				// any movement at all is starting movement
				if (xAbs > InputDeadLimit || yAbs > InputDeadLimit)
				{
					// Sneak alone gives Sneaking and crouch alone gives Crawling; both held or
					// neither gives Running.
					if (mHoldingSneakButton && !mHoldingCrouchButton)
					{
						GoToSneaking();
					}
					else if (mHoldingCrouchButton && !mHoldingSneakButton)
					{
						GoToCrawling();
					}
					else
					{
						GoToRunning();
					}
				}
				// cannot enter crouch state without pressing button while stationary
				else
				{
					// While stationary, holding crouch enters Crouching, and releasing it returns
					// to Idle.
					if (mHoldingCrouchButton && mCurrentState != PlayerState.Crouching)
					{
						GoToCrouching(false);
					}
					else if (releaseCrouchButton)
					{
						GoToIdle();
					}
				}
			}
			// player can be in one of three states
			else if (mCurrentState == PlayerState.Running ||
					 mCurrentState == PlayerState.Sneaking ||
					 mCurrentState == PlayerState.Crawling)
			{
				// if player joystick is near 0 then...
				if (global::System.Math.Abs(mController.State.Current.ThumbSticks.Left.X) <= InputDeadLimit &&
					global::System.Math.Abs(mController.State.Current.ThumbSticks.Left.Y) <= InputDeadLimit)
				{
					// Stopping with crouch held jumps straight to the last crouch frame instead of
					// replaying the crouch-down animation.
					if (mHoldingCrouchButton)
					{
						// did not reach last frame before stopping!
						// this will force animation to last frame
						GoToCrouching(true);
					}
					else
					{
						GoToIdle();
					}
					return;
				}

				// Mode switches happen while moving; releasing sneak or crouch falls back to
				// Running.
				if (mHoldingSneakButton && 
					mCurrentState != PlayerState.Sneaking &&
					!mHoldingCrouchButton)
				{
					GoToSneaking();
				}
				else if (releaseSneakButton && mCurrentState == PlayerState.Sneaking)
				{
					GoToRunning();
				}
				else if (mHoldingCrouchButton && 
						 mCurrentState != PlayerState.Crawling && 
						 !mHoldingSneakButton)
				{
					GoToCrawling();
				}
				else if (releaseCrouchButton && mCurrentState == PlayerState.Crawling)
				{
					GoToRunning();
				}

				bool directionChange = false;
				// X is tested before Y, so only one axis moves per frame. A stick at (0.5, 0.9)
				// faces Right and moves X by 0.5 × 1.5 = 0.75.
				if (moveDir.X < -InputDeadLimit)
				{
					mFacingDirection = Direction.Left;
					mMovePhysics.Move(moveDir.X * mMovementScalar, 0);
					directionChange = true;
				}
				else if (moveDir.X > InputDeadLimit)
				{
					mFacingDirection = Direction.Right;
					mMovePhysics.Move(moveDir.X * mMovementScalar, 0);
					directionChange = true;
				}
				else if (moveDir.Y < -InputDeadLimit)
				{
					mFacingDirection = Direction.Down;
					// Stick Y is positive when pushed up, so it is negated for Move. Down at -0.8
					// gives Move(0, 1.2).
					mMovePhysics.Move(0, -moveDir.Y * mMovementScalar);
					directionChange = true;
				}
				else if (moveDir.Y > InputDeadLimit)
				{
					mFacingDirection = Direction.Up;
					mMovePhysics.Move(0, -moveDir.Y * mMovementScalar);
					directionChange = true;
				}
				if (directionChange)
				{
					// tell what direction we are facing to animation
					String newAnimationName = GetDirectionalAnimationName(mCurrentState);
					// The animation restarts only when its name changes, so holding a direction
					// does not reset the frames.
					if (!mSprite.PlayingAnimationName.Equals(newAnimationName))
					{
						mSprite.PlayAnimation(newAnimationName);
					}
				}
			}
		}

		private String GetDirectionalAnimationName(PlayerState state)
		{
			// Left reuses the Right animation name: Running facing Left gives "RunningRight", and
			// facing Up gives "RunningUp".
			string directionOn = ((this.mFacingDirection == Direction.Left) ? "Right" : mFacingDirection.ToString());
			return state.ToString() + directionOn;
		}

		private void GoToIdle()
		{
			mMovePhysics.MaxMoveVelocity = DefaultMaxMoveVelocity;
			mSprite.PlayAnimation(this.GetDirectionalAnimationName(PlayerState.Idle));
			mCurrentState = PlayerState.Idle;
		}
		private void GoToRunning()
		{
			mMovePhysics.MaxMoveVelocity = DefaultMaxMoveVelocity;
			mSprite.PlayAnimation(this.GetDirectionalAnimationName(PlayerState.Running));
			mSoundTimer = 0;
			mCurrentState = PlayerState.Running;
		}
		private void GoToSneaking()
		{
			mMovePhysics.MaxMoveVelocity = DefaultMaxSneakingVelocity;
			mSprite.PlayAnimation(this.GetDirectionalAnimationName(PlayerState.Sneaking));
			mSoundTimer = 0;
			mCurrentState = PlayerState.Sneaking;
		}
		private void GoToCrouching(bool startAtLastFrame)
		{
			mMovePhysics.MaxMoveVelocity = DefaultMaxCrawlingVelocity;
			mSprite.PlayAnimation(this.GetDirectionalAnimationName(PlayerState.Crouching));
			if (startAtLastFrame)
			{
				mSprite.AnimationControl.GoToLastFrame();
			}
			mCurrentState = PlayerState.Crouching;
		}
		private void GoToCrawling()
		{
			mMovePhysics.MaxMoveVelocity = DefaultMaxCrawlingVelocity;
			mSprite.PlayAnimation(this.GetDirectionalAnimationName(PlayerState.Crawling));
			mSoundTimer = 0;
			mCurrentState = PlayerState.Crawling;
		}
		private void GoToStomping()
		{
			// Movement stops at once so the stomp happens in place.
			mMovePhysics.Stop();
			mSprite.PlayAnimation(this.GetDirectionalAnimationName(PlayerState.Stomping));
			mCurrentState = PlayerState.Stomping;
		}
		private void GoToDying()
		{
			mSprite.PlayAnimation(GetDirectionalAnimationName(PlayerState.Dying));
			mCurrentState = PlayerState.Dying;
			// A dying player no longer collides with objects.
			mCollidePhysics.CollidesWithObjects = false;
			mSprite.FadeOut(0.95f);
		}
		private void GoToDead()
		{
			mCurrentState = PlayerState.Dead;
			// Disposes the entity itself.
			this.Dispose();
		}
		private void GoToGetHit()
		{
			mCurrentState = PlayerState.GetHit;
			mSprite.PlayAnimation(GetDirectionalAnimationName(PlayerState.GetHit));

			// the get hit animation (as of right now) only has one entry frame
			// for sound effects to play.  Don't allow other state handling for
			// 2 frames.
			mFrameDelayHack = 2;
		}
		/// <summary>
		/// Uses the Idle animation with a stunned emoticon; DoStunned counts the time down.
		/// </summary>
		private void GoToStunned(int stunnedTime)
		{
			this.mCurrentState = PlayerState.Stunned;
			this.mCurrentStunnedTime = stunnedTime;
			mSprite.PlayAnimation(GetDirectionalAnimationName(PlayerState.Idle));
			mEmoticon.EmotionIcon = Emotion.EmotionType.Stunned;
		}


		private void DoDead(GameTime gameTime)
		{
			// wait for things to go black before doing anything.
		}
		private void DoDying(GameTime gameTime)
		{
			// skip dying state -- go to dead.
			GoToDead();
		}

		private void DoIdle(GameTime gameTime)
		{
			HandleMovement();
			HandleInteract();
			HandleStomp();
		}
		private void DoStunned(GameTime gameTime)
		{
			// The countdown is clamped at 0. A stun time of 0 returns to Idle on the next update.
			if (mCurrentStunnedTime > 0)
			{
				mCurrentStunnedTime -= gameTime.ElapsedGameTime.Milliseconds;
				if (mCurrentStunnedTime < 0)
				{
					mCurrentStunnedTime = 0;
				}
			}

			if (mCurrentStunnedTime == 0)
			{
				mEmoticon.EmotionIcon = Emotion.EmotionType.None;
				GoToIdle();
			}
		}
		
		private void DoGetHit(GameTime gameTime)
		{
			// Animation thinks it has additional frame to play -- only play
			// one total for now!
			if (mFrameDelayHack == 0)
			{
				GoToIdle();
			}
		}

		private void DoRunning(GameTime gameTime)
		{
			// perform current state actions
			HandleMovement();
			HandleInteract();
			HandleStomp();

			// update sound watching
			if (mSoundTimer > 0)
			{
				// With 16 ms frames and a 300 ms interval, the timer reaches -4 on the 19th frame
				// and is clamped to 0. The noise then fires in that same update, so steps come
				// every 19 frames.
				mSoundTimer -= gameTime.ElapsedGameTime.Milliseconds;
				if (mSoundTimer < 0)
				{
					mSoundTimer = 0;
				}
			}
			
			if (mSoundTimer == 0)
			{
				mSoundTimer = RunningSoundTimer;
				(ManticoreEngine.GOM as GOM).VirtualSoundMapper.AddSound(this.mPosition, RunningSoundVolume, SoundEvent.SoundType.SuspiciousNoise, false);
				ManticoreEngine.Sound.PlaySound(Sound_Run);
			}
		}
		private void DoCrouching(GameTime gameTime)
		{
			HandleMovement();
			HandleInteract();
			HandleStomp();
		}
		private void DoCrawling(GameTime gameTime)
		{
			// perform current state actions
			HandleMovement();
			HandleInteract();
			HandleStomp();

			// update sound watching
			if (mSoundTimer > 0)
			{
				mSoundTimer -= gameTime.ElapsedGameTime.Milliseconds;
				if (mSoundTimer < 0)
				{
					mSoundTimer = 0;
				}
			}
			
			if (mSoundTimer == 0)
			{
				mSoundTimer = CrawlingSoundTimer;
				(ManticoreEngine.GOM as GOM).VirtualSoundMapper.AddSound(this.mPosition, CrawlingSoundVolume, SoundEvent.SoundType.SuspiciousNoise, false);
				ManticoreEngine.Sound.PlaySound(Sound_Crawl);
			}
		}
		private void DoSneaking(GameTime gameTime)
		{
			// perform current state actions
			HandleMovement();
			HandleInteract();
			HandleStomp();

			// update sound watching
			if (mSoundTimer > 0)
			{
				mSoundTimer -= gameTime.ElapsedGameTime.Milliseconds;
				if (mSoundTimer < 0)
				{
					mSoundTimer = 0;
				}
			}

			if (mSoundTimer == 0)
			{
				mSoundTimer = SneakingSoundTimer;
				(ManticoreEngine.GOM as GOM).VirtualSoundMapper.AddSound(this.mPosition, SneakingSoundVolume, SoundEvent.SoundType.SuspiciousNoise, false);
				ManticoreEngine.Sound.PlaySound(Sound_Sneak);
			}
		}
		private void DoStomping(GameTime gameTime)
		{
			// play multiple stomps to convey more noise.
			if (mSprite.AnimationControl.IsDoneAnimating && mStompCooldown == 0)
			{
				(ManticoreEngine.GOM as GOM).VirtualSoundMapper.AddSound(this.mPosition, StompingSoundVolume, SoundEvent.SoundType.SuspiciousNoise, true);
				ManticoreEngine.Sound.PlaySound(Sound_Stomp);
				mStompCooldown = StompPostCooldown;
			}
			else
			{
				if (mStompCooldown > 0)
				{
					mStompCooldown -= gameTime.ElapsedGameTime.Milliseconds;
					if (mStompCooldown < 0)
					{
						mStompCooldown = 0;
					}
				}

				if (mStompCooldown == 0 && mSprite.AnimationControl.IsDoneAnimating)
				{
					GoToIdle();
				}
			}
		}


		private Guid objId = Guid.NewGuid();
		public List<string> RamensCollected
		{
			get { return mRamensCollected; }
			set { mRamensCollected = value; }
		}
	}
}
