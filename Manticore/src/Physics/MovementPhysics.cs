using System;
using Microsoft.Xna.Framework;
using Manticore.Objects;

namespace Manticore.Physics
{
    #region MovementPhysics
    /// <summary>
    /// MovementPhysics handles the applying physics to the player's movement.
    /// </summary>
    public class MovementPhysics
    {
        #region Constructor / Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MovementPhysics"/> class.
        /// </summary>
        /// <param name="host">The host.</param>
        public MovementPhysics(BaseEntity host)
        {
            // The host may be null; ApplyMovementToHost checks for it before moving anything.
            mHost = host;
            mIsBeingPushed = false;

            mEnableMovement = true;
            mEnableFriction = true;
            mIsAirborne = false;
            mEnableAirFriction = false;
            // This runs last so the default limits and gravity flags are set. It does not touch
            // the movement, friction or airborne flags set above.
            ResetSettings();
        } 

        #endregion

        #region Utility Methods

        /// <summary>
        /// Resets the vectors.
        /// </summary>
        public void ResetVectors()
        {
            // Save acceleration data
            mOldNextAccel = mNextAccel;
            // The pending values are copied before they are cleared, so the Queued* properties
            // report what the last Update used, not what is building up for the next one.
            mOldNextMoveForce = mNextMoveForce;
            mOldNextFreeForce = mNextFreeForce;

            // Reset
            mNextMoveForce = Vector2.Zero;
            mNextFreeForce = Vector2.Zero;
            mNextAccel = Vector2.Zero;
        }

        /// <summary>
        /// Resets the settings.
        /// </summary>
        private void ResetSettings()
        {
            this.mMaxMoveVelocity = DefaultMaxMoveVelocity;
            this.mMaxAcceleration = DefaultMaxAcceleration;
            this.mMovingFriction = DefaultFriction;
            this.mTerminalVelocity = DefaultTerminalVelocity;

            this.mCustomGravity = Vector2.Zero;

            // Gravity starts on only when the engine runs in platformer mode; in any other mode
            // bodies start weightless.
            this.mEnableGravity = (ManticoreEngine.CurrentEngineMode == ManticoreEngine.EngineBehaviorTemplate.Platformer);
            this.mEnableCustomGravity = false;
            this.mEnableAirControlWhenPushed = false;
        }

        /// <summary>
        /// Resets the settings for projectiles.
        /// </summary>
        public void ResetSettingsForProjectiles()
        {
            // Projectiles get high limits and no ground friction. mEnableAirFriction is left
            // unchanged, and it can still turn friction on in Update.
            this.mMaxMoveVelocity = ProjectileMaxMoveVelocity;
            this.mMaxAcceleration = ProjectileMaxAcceleration;
            this.mMovingFriction = ProjectileFriction;
            this.mTerminalVelocity = ProjectileTerminalVelocity;
            this.mEnableFriction = false;

            this.mCustomGravity = Vector2.Zero;
            this.mEnableGravity = (ManticoreEngine.CurrentEngineMode == ManticoreEngine.EngineBehaviorTemplate.Platformer);
            this.mEnableCustomGravity = false;
            this.mEnableAirControlWhenPushed = false;
        }

        #endregion

        #region Physics Methods

        /// <summary>
        /// Clamps the velocity.
        /// </summary>
        /// <param name="velocity">The velocity.</param>
        /// <param name="max">The max.</param>
        private void ClampVelocity(ref Vector2 velocity, Vector2 max)
        {
            // X
            if (velocity.X > max.X)
                velocity.X = max.X;
            else if (velocity.X < -max.X)
                velocity.X = -max.X;

            // Y
            if (velocity.Y > max.Y)
                velocity.Y = max.Y;
            else if (velocity.Y < -max.Y)
                velocity.Y = -max.Y;

            // This dead zone snaps any component under 0.2 in size to zero after clamping, so tiny
            // leftovers stop instead of drifting. For example, 0.15 becomes 0. It runs on both
            // clamp passes in Update.
            if (Math.Abs(velocity.X) < 0.2)
                velocity.X = 0;

            if (Math.Abs(velocity.Y) < 0.2)
                velocity.Y = 0;
        }

        /// <summary>
        /// Clamps the acceleration.
        /// </summary>
        /// <param name="accel">The accel.</param>
        /// <param name="max">The max.</param>
        private void ClampAcceleration(ref Vector2 accel, Vector2 max)
        {
            // X
            if ((accel.X > 0.0f) && (accel.X > max.X))
                accel.X = max.X;
            else if ((accel.X < 0.0f) && (accel.X < -max.X))
                accel.X = -max.X;

            // Y
            if ((accel.Y > 0.0f) && (accel.Y > max.Y))
            {
                // The sign checks assume max is not negative. With a negative max a component
                // would be clamped to a value of the opposite sign.
                accel.Y = max.Y;   
            }
            else if ((accel.Y < 0.0f) && (accel.Y < -max.Y))
            {
                accel.Y = -max.Y;
            }
        }

        /// <summary>
        /// Applies the friction
        /// </summary>
        /// <param name="velocity"></param>
        private void ApplyFriction(ref Vector2 velocity)
        {
            // X
            if (velocity.X > 0.0f)
            {
                // Friction takes off a fixed amount per update and stops at zero instead of
                // reversing. With friction 0.45, a velocity of 0.3 becomes 0, not -0.15.
                velocity.X -= mMovingFriction.X;
                if (velocity.X < 0.0f)
                    velocity.X = 0.0f;
            }
            else if (velocity.X < 0.0f)
            {
                velocity.X += mMovingFriction.X;
                if (velocity.X > 0.0f)
                    velocity.X = 0.0f;
            }

            // The tweaking of the Y vector is more complex since if there is gravity
            // we cannot simply turn it off.
            if (!mEnableGravity)
            {
                // Y
                if (velocity.Y > 0.0f)
                {
                    // Vertical friction applies only without gravity. With gravity on, it would
                    // eat into each frame's fall speed.
                    velocity.Y -= mMovingFriction.Y;
                    if (velocity.Y < 0.0f)
                        velocity.Y = 0.0f;
                }
                else if (velocity.Y < 0.0f)
                {
                    velocity.Y += mMovingFriction.Y;
                    if (velocity.Y > 0.0f)
                        velocity.Y = 0.0f;
                }
            }
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Kills the value of the player's vertical velocity
        /// </summary>
        public void KillVerticalVelocity()
        {
            mCurrentVelocity.Y = 0.0f;
        }

        /// <summary>
        /// Kills the value of the player's horizontal velocity
        /// </summary>
        public void KillHorizontalVelocity()
        {
            mCurrentVelocity.X = 0.0f;
        }

        /// <summary>
        /// Move the player (on the ground)
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void Move(float x, float y)
        {
            // Input is taken unless the body is being pushed; while pushed it is taken only if air
            // control is enabled.
            if (((mEnableAirControlWhenPushed) && (mIsBeingPushed)) || !mIsBeingPushed)
            {
                mNextAccel.X += (x);
                mNextAccel.Y += (y);
            }
        }

        /// <summary>
        /// Moves the x.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        public void PushAsMove(float x, float y)
        {
            // This uses the same rule as Move. It adds straight to the move force, so it skips the
            // acceleration clamp.
            if (((mEnableAirControlWhenPushed) && (mIsBeingPushed)) || !mIsBeingPushed)
            {
                mNextMoveForce.X += (x);
                mNextMoveForce.Y += (y);
            }
        }

        /// <summary>
        /// Decellerates the specified x.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        public void Decellerate(float x, float y)
        {
            // This moves pending acceleration toward zero by a fixed step without stopping at
            // zero. With acceleration 1 and x = 3 the result is -2. A component of exactly zero is
            // left alone.
            if (mNextAccel.X < 0.0f)
            {
                mNextAccel.X += x;
            }
            else if (mNextAccel.X > 0.0f)
            {
                mNextAccel.X -= x;
            }

            if (mNextAccel.Y < 0.0f)
            {
                mNextAccel.Y += y;
            }
            else if (mNextAccel.Y > 0.0f)
            {
                mNextAccel.Y -= y;
            }
        }

        /// <summary>
        /// Peu d'impulsion :)
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void Push(float x, float y)
        {
            // Pushes add up within a frame. The free force is added after the move-velocity clamp,
            // so a push can carry the body past MaxMoveVelocity.
            mNextFreeForce.X += x;
            mNextFreeForce.Y += y;

            mIsBeingPushed = true;
        }

        /// <summary>
        /// Pushes with bypassing all acceleration values
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void SuperPush(float x, float y)
        {
            // This replaces any pending free force and zeroes the current velocity, so the push
            // starts from rest whatever the body was doing.
            mNextFreeForce.X = x;
            mNextFreeForce.Y = y;
            mCurrentVelocity = Vector2.Zero;
            mIsBeingPushed = true;
        }

        /// <summary>
        /// Resets all physic values immediately
        /// </summary>
        public void Stop()
        {
            // This clears pending forces and velocity together. The Queued* values keep the
            // cleared frame's input.
            ResetVectors();
            mCurrentVelocity = Vector2.Zero;
        }

        /// <summary>
        /// Determines whether [is within range] [the specified src].
        /// </summary>
        /// <param name="src">The SRC.</param>
        /// <param name="range">The range.</param>
        /// <returns></returns>
        private bool IsWithinRange(Vector2 src, Vector2 range)
        {
            // The bounds are inclusive and symmetric about zero, so the range components are
            // expected to be non-negative.
            if (src.X <= range.X && src.X >= -range.X && src.Y <= range.Y && src.Y >= -range.Y)
                return true;
            return false;
        }

        /// <summary>
        /// Determines whether [is push too great to clamp].
        /// </summary>
        /// <returns></returns>
        private bool IsPushTooGreatToClamp()
        {
            // While a push keeps velocity above the move limit, the move clamp is skipped so a
            // knock-back is not cut back to walking speed.
            if (!IsWithinRange(mCurrentVelocity, mMaxMoveVelocity) && mIsBeingPushed)
                return true;
            return false;
        }

        /// <summary>
        /// Suggests the X facing direction.
        /// </summary>
        /// <param name="targetDir">The target dir.</param>
        /// <param name="currentDir">The current dir.</param>
        /// <returns></returns>
        public BaseEntity.Direction SuggestXFacingDirection(BaseEntity.Direction targetDir, BaseEntity.Direction currentDir)
        {
            // The facing stays put while pushed or standing still, so a knock-back or a stop does
            // not flip the sprite.
            if (mIsBeingPushed || mCurrentVelocity.X == 0.0f)
                return currentDir;
            return targetDir;
        }

        /// <summary>
        /// Suggests the facing direction.
        /// </summary>
        /// <param name="targetDir">The target dir.</param>
        /// <param name="currentDir">The current dir.</param>
        /// <returns></returns>
        public BaseEntity.Direction SuggestFacingDirection(BaseEntity.Direction targetDir, BaseEntity.Direction currentDir)
        {
            if (mIsBeingPushed)
                return currentDir;
            return targetDir;
        }

        /// <summary>
        /// Neutralizes the gravity.
        /// </summary>
        public void NeutralizeGravity()
        {
            // This always uses the global Gravity, never the custom one. Pair it with
            // RestoreGravity, which adds the same amount back.
            mCurrentVelocity.X -= Gravity.X;
            mCurrentVelocity.Y -= Gravity.Y;
        }

        /// <summary>
        /// Restores the gravity.
        /// </summary>
        public void RestoreGravity()
        {
            mCurrentVelocity.X += Gravity.X;
            mCurrentVelocity.Y += Gravity.Y;
        }

        /// <summary>
        /// Applies the gravity.
        /// </summary>
        public void ApplyGravity()
        {
            // Gravity goes into the pending acceleration, so the MaxAcceleration clamp limits it
            // too. Call it before Update each frame, since Update clears the pending acceleration.
            if (mEnableGravity)
            {
                if (!mEnableCustomGravity)
                {
                    mNextAccel.X += Gravity.X;
                    mNextAccel.Y += Gravity.Y;
                }
                else
                {
                    mNextAccel.X += mCustomGravity.X;
                    mNextAccel.Y += mCustomGravity.Y;
                }
            }
        }

        /// <summary>
        /// Updates the specified game time.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public void Update(GameTime gameTime)
        {
            // The order matters here: clamp acceleration, add it to the move force, clamp to move
            // speed, add free force, clamp to terminal velocity, then apply friction. Moving the
            // free-force step before the move clamp would cap knock-backs at walking speed.
            if (mEnableMovement)
            {
                // Clamp values between their own limits
                ClampAcceleration(ref mNextAccel, mMaxAcceleration);

                // Rawvelocity should always be the velocity at which the player should move to when he/she is not being
                // subject to external forces
                mNextMoveForce.X += mNextAccel.X;
                // The move force collects this frame's clamped acceleration plus anything from
                // PushAsMove.
                mNextMoveForce.Y += mNextAccel.Y;

                mCurrentVelocity.X += mNextMoveForce.X;
                mCurrentVelocity.Y += mNextMoveForce.Y;

                // If the value of velocity should not be clamped as it is too great, don't clamp
                if (!IsPushTooGreatToClamp())
                {
                    // The pushed flag clears only once velocity fits inside the move limit again.
                    // Until then, Move and PushAsMove are ignored unless air control is enabled
                    // while pushed.
                    ClampVelocity(ref this.mCurrentVelocity, mMaxMoveVelocity);

                    // Only set this to false if it can be clamped.
                    if (mIsBeingPushed && mNextFreeForce == Vector2.Zero)
                        mIsBeingPushed = false;
                }

                // Only terminal velocity bounds the free force. With the defaults, a walk at 2
                // plus a push of 10 gives 12, below the limit of 35.
                mCurrentVelocity.X += mNextFreeForce.X;
                mCurrentVelocity.Y += mNextFreeForce.Y;

                ClampVelocity(ref mCurrentVelocity, mTerminalVelocity);

                // Air friction turns on the same friction pass as ground friction; there is no
                // separate air friction amount.
                if (mEnableFriction || mEnableAirFriction)
                    ApplyFriction(ref this.mCurrentVelocity);

                // Reset values
                ResetVectors();
            }   
        }

        /// <summary>
        /// Applies the movement to host.
        /// </summary>
        public void ApplyMovementToHost()
        {
            if (mHost != null)
            {
                // Velocity is applied as a per-frame position offset, not scaled by elapsed time.
                mHost.OffsetPosition(mCurrentVelocity.X, mCurrentVelocity.Y);
            }
        }

        #endregion

        #region Getters / Setters
        /// <summary>
        /// Gets or sets the velocity.
        /// </summary>
        /// <value>
        /// The velocity.
        /// </value>
        public Vector2 Velocity
        {
            get { return this.mCurrentVelocity; }
            set { this.mCurrentVelocity = value; }
        }

        /// <summary>
        /// Gets or sets the V_X.
        /// </summary>
        /// <value>
        /// The V_X.
        /// </value>
        public float V_X
        {
            get { return this.mCurrentVelocity.X; }
            set { this.mCurrentVelocity.X = value; }
        }

        /// <summary>
        /// Gets or sets the V_Y.
        /// </summary>
        /// <value>
        /// The V_Y.
        /// </value>
        public float V_Y
        {
            get { return this.mCurrentVelocity.Y; }
            set { this.mCurrentVelocity.Y = value; }
        }

        /// <summary>
        /// Gets or sets the max velocity of the player in both x and y
        /// </summary>
        /// <value>
        /// The max velocity.
        /// </value>
        public Vector2 MaxMoveVelocity
        {
            get { return this.mMaxMoveVelocity; }
            set { this.mMaxMoveVelocity = value; }
        }

        /// <summary>
        /// Gets or sets the X component of the max velocity of the player.
        /// </summary>
        /// <value>
        /// The max velocity X.
        /// </value>
        public float MaxMoveVelocityX
        {
            get { return this.mMaxMoveVelocity.X; }
            set { this.mMaxMoveVelocity.X = value; }
        }

        /// <summary>
        /// Gets or sets the Y component of the max velocity of the player.
        /// </summary>
        /// <value>
        /// The max velocity Y.
        /// </value>
        public float MaxMoveVelocityY
        {
            get { return this.mMaxMoveVelocity.Y; }
            set { this.mMaxMoveVelocity.Y = value; }
        }

        /// <summary>
        /// Gets or sets the max acceleration.
        /// </summary>
        /// <value>
        /// The max acceleration.
        /// </value>
        public Vector2 MaxAcceleration
        {
            get { return this.mMaxAcceleration; }
            set { this.mMaxAcceleration = value; }
        }

        /// <summary>
        /// Gets or sets the terminal velocity.
        /// </summary>
        /// <value>
        /// The terminal velocity.
        /// </value>
        public Vector2 TerminalVelocity
        {
            get { return this.mTerminalVelocity; }
            set { this.mTerminalVelocity = value; }
        }

        /// <summary>
        /// Gets or sets the friction.
        /// </summary>
        /// <value>
        /// The friction.
        /// </value>
        public Vector2 Friction
        {
            get { return this.mMovingFriction; }
            set { this.mMovingFriction = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [enable gravity].
        /// </summary>
        /// <value>
        /// <c>true</c> if [enable gravity]; otherwise, <c>false</c>.
        /// </value>
        public bool EnableGravity
        {
            get { return this.mEnableGravity; }
            set { this.mEnableGravity = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [enable air friction].
        /// </summary>
        /// <value>
        /// <c>true</c> if [enable air friction]; otherwise, <c>false</c>.
        /// </value>
        public bool EnableAirFriction
        {
            get { return this.mEnableAirFriction; }
            set { this.mEnableAirFriction = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [enable air control when pushed].
        /// </summary>
        /// <value>
        /// <c>true</c> if [enable air control when pushed]; otherwise, <c>false</c>.
        /// </value>
        public bool EnableAirControlWhenPushed
        {
            get { return this.mEnableAirControlWhenPushed; }
            set { this.mEnableAirControlWhenPushed = value; }
        }

        /// <summary>
        /// Gets the queued acceleration.
        /// </summary>
        /// <value>
        /// The queued acceleration.
        /// </value>
        public Vector2 QueuedAcceleration
        {
            // This holds the values from the last completed Update, not the ones pending now.
            get { return this.mOldNextAccel; }
        }

        /// <summary>
        /// Gets the queued velocity.
        /// </summary>
        /// <value>
        /// The queued velocity.
        /// </value>
        public Vector2 QueuedVelocity
        {
            get { return mOldNextMoveForce; }
        }

        /// <summary>
        /// Gets the queued free velocity.
        /// </summary>
        /// <value>
        /// The queued free velocity.
        /// </value>
        public Vector2 QueuedFreeVelocity
        {
            get { return mOldNextFreeForce; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [enable movement].
        /// </summary>
        /// <value>
        /// <c>true</c> if [enable movement]; otherwise, <c>false</c>.
        /// </value>
        public bool EnableMovement
        {
            get { return mEnableMovement; }
            set { mEnableMovement = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [enable friction].
        /// </summary>
        /// <value>
        /// <c>true</c> if [enable friction]; otherwise, <c>false</c>.
        /// </value>
        public bool EnableFriction
        {
            get { return mEnableFriction; }
            set { mEnableFriction = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is airborne.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is airborne; otherwise, <c>false</c>.
        /// </value>
        public bool IsAirborne
        {
            get { return this.mIsAirborne; }
            set { this.mIsAirborne = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is being pushed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is being pushed; otherwise, <c>false</c>.
        /// </value>
        public bool IsBeingPushed
        {
            get { return this.mIsBeingPushed; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [enable custom gravity].
        /// </summary>
        /// <value>
        /// <c>true</c> if [enable custom gravity]; otherwise, <c>false</c>.
        /// </value>
        public bool EnableCustomGravity
        {
            get { return this.mEnableCustomGravity; }
            set { this.mEnableCustomGravity = value; }
        }

        /// <summary>
        /// Gets or sets the custom gravity.
        /// </summary>
        /// <value>
        /// The custom gravity.
        /// </value>
        public Vector2 CustomGravity
        {
            get { return this.mCustomGravity; }
            set { this.mCustomGravity = value; }
        }
        #endregion

        #region Member Variables
        private BaseEntity mHost;
        private Vector2 mNextMoveForce;
        private Vector2 mNextFreeForce;
        private Vector2 mNextAccel;

        private Vector2 mOldNextMoveForce;
        private Vector2 mOldNextFreeForce;
        private Vector2 mOldNextAccel;

        /// <summary>
        /// The speed of the player
        /// </summary>
        private Vector2 mCurrentVelocity;

        private bool mIsBeingPushed;
        private bool mIsAirborne;

        /// <summary>
        /// Max movement velocity, or speed
        /// </summary>
        private Vector2 mMaxMoveVelocity;

        /// <summary>
        /// The maximum velocity of the player
        /// </summary>
        private Vector2 mTerminalVelocity;

        /// <summary>
        /// The maximum acceleration of the player
        /// </summary>
        private Vector2 mMaxAcceleration;

        /// <summary>
        /// The friction of the player
        /// </summary>
        private Vector2 mMovingFriction;
        
        /// <summary>
        /// The player's custom gravity
        /// </summary>
        private Vector2 mCustomGravity;

        private bool mEnableMovement;
        private bool mEnableGravity;
        private bool mEnableCustomGravity;
        private bool mEnableFriction;
        private bool mEnableAirFriction;
        private bool mEnableAirControlWhenPushed;
        #endregion

        #region Constants

        /// <summary>
        /// The gravity
        /// </summary>
        public static Vector2 Gravity = new Vector2(0.0f, 1.65f);
        
        /// <summary>
        /// The player's regular friction
        /// </summary>
        public static Vector2 DefaultFriction = new Vector2(0.45f, 0.45f);

        /// <summary>
        /// Player's new max accel value
        /// </summary>
        public static Vector2 DefaultMaxAcceleration = new Vector2(7.0f, 7.0f);

        /// <summary>
        /// Default # for the max velocity of the player
        /// </summary>
        public static Vector2 DefaultMaxMoveVelocity = new Vector2(2.0f, 2.0f);
        
        /// <summary>
        /// Default terminal velocity value
        /// </summary>
        public static Vector2 DefaultTerminalVelocity = new Vector2(35.0f, 35.0f);

        /// <summary>
        /// Default direction change threshold
        /// </summary>
        public static Vector2 DefaultDirChangeThreshold = new Vector2(8.0f, 8.0f);

        /// <summary>
        /// Projectile gravity
        /// </summary>
        public static Vector2 ProjectileGravity = new Vector2(0.0f, 1.0f);

        /// <summary>
        /// Projecltiel friction
        /// </summary>
        public static Vector2 ProjectileFriction = new Vector2(0.0f, 0.0f);

        /// <summary>
        /// Projectile acceleration
        /// </summary>
        public static Vector2 ProjectileMaxAcceleration = new Vector2(20.0f, 20.0f);

        /// <summary>
        /// Projectile max move velocity
        /// </summary>
        public static Vector2 ProjectileMaxMoveVelocity = new Vector2(35.0f, 35.0f);

        /// <summary>
        /// Projectile terminal velocity
        /// </summary>
        public static Vector2 ProjectileTerminalVelocity = new Vector2(35.0f, 35.0f);
        #endregion
    }
    #endregion

    #region PhysicsRecord
    /// <summary>
    /// The PhysicsRecord class contains all information for any body
    /// that had it applied to engine simulation
    /// </summary>
    public class PhysicsRecord
    {
        public PhysicsRecord()
        {
        }

        /// <summary>
        /// This clears all collision flags and vectors so one frame's results do not carry into the
        /// next.
        /// </summary>
        public void Reset()
        {
            this.MovementAppliedByCollision = false;
            this.CollidingWithGround = false;
            this.CollidingWithCeiling = false;
            this.CollidingWithWall = false;
            this.OffsetToMove = Vector2.Zero;
            this.OriginalVelocity = Vector2.Zero;
        }

        public bool MovementAppliedByCollision;

        public bool CollidingWithGround;
        public bool CollidingWithCeiling;
        public bool CollidingWithWall;

        public Vector2 OffsetToMove;
        public Vector2 OriginalVelocity;
    }
    #endregion
}
