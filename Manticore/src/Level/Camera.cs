using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using CoreData2D;
using Manticore.Objects; 
using Manticore.Physics; 

namespace Manticore.Level
{
    public class Camera
    {
        #region Constants

        /// <summary>
        /// Not used in the code shown here.
        /// </summary>
        public const float MinimumThresholdForMovement = 2f;
        /// <summary>
        /// In seeking mode the camera only pushes on an axis when the target is more than this many
        /// pixels from the center; inside that band friction slows it down.
        /// </summary>
        public const float DecellerationThreshold = 32f;
        public const float MoveRateFull = 7f;
        public const float MoveRatePartial = 2f;

        #endregion

        #region Constructors

        /// <summary>
        /// Default Constructor
        /// </summary>
        /// <param name="viewport"></param>
        public Camera(Rectangle viewport)
        {
            // Starts free with no target; Update runs DoFree until FocusOn is called with an
            // existing entity.
            mCamState = State.Free;
            
            mViewport = viewport;
            mPartitionViewport = mViewport;
            mLocationF = new Vector2(mViewport.X, mViewport.Y);
            // The partition rect is the viewport grown by mExtraDimension on every side. Example:
            // an 800x600 viewport at (0,0) becomes 1056x856 at (-128,-128).
            mPartitionViewport.Inflate(mExtraDimension, mExtraDimension);
            // Gravity is turned off and heavy friction is set below, so the camera drifts to a
            // stop instead of falling.
            mMovementPhysics = new MovementPhysics(null);
           
            mMovementPhysics.Friction = new Vector2(.85f, .85f);
            mMovementPhysics.MaxMoveVelocity = new Vector2(50f, 50f);
            mMovementPhysics.MaxAcceleration = new Vector2(50f, 50f);
            mMovementPhysics.EnableGravity = false;
            mFocusOnThisEntity = EntityHandle.Empty;
        }

        #endregion

        #region Position Functions
                
        /// <summary>
        /// Used to set an offset, rather than a pinpoint position for the camera
        /// </summary>
        /// <param name="offsetX"></param>
        /// <param name="offsetY"></param>
        public void OffsetPosition(int offsetX, int offsetY)
        {
            // The viewport, the partition rect and the float location are always moved together so
            // they stay aligned.
            mViewport.X += offsetX;
            mViewport.Y += offsetY;

            mPartitionViewport.X += offsetX;
            mPartitionViewport.Y += offsetY;

            mLocationF.X += offsetX;
            mLocationF.Y += offsetY;
        }
        /// <summary>
        /// Will move the camera using the internal friction and physics equations
        /// </summary>
        /// <param name="offsetX"></param>
        /// <param name="offsetY"></param>
        public void Move(int offsetX, int offsetY)
        {
            // This only adds to the velocity; the position changes on later Updates through DoFree
            // or DoSeeking.
            mMovementPhysics.Move(offsetX, offsetY);
        }

        /// <summary>
        /// Sets the position of the camera by explicitly defining the X and Y coordinates
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void SetPosition(int x, int y)
        {
            mViewport.X = x;
            mViewport.Y = y;

            // Update Parition viewport to align with new camera position
            mPartitionViewport.X = x - mExtraDimension;
            mPartitionViewport.Y = y - mExtraDimension;

            mLocationF.X = x;
            mLocationF.Y = y;
        }

        /// <summary>
        /// Ensures that the camera is not viewing outside of the bounds of the current level.
        /// </summary>
        public void ClampToLevelBounds()
        {
            // The far edges are clamped after the near ones, and 0 is enforced again at the end,
            // so a level smaller than the viewport keeps the camera at the origin.
            int newX = mViewport.X;
            int newY = mViewport.Y;

            if (mViewport.X < 0)
            {
                newX = 0;
            }

            if (mViewport.Y < 0)
            {
                newY = 0;
            }

            int camRight = mViewport.X + mViewport.Width;
            int camBottom = mViewport.Y + mViewport.Height;

            // Example: with a level right edge of 2000 and a width of 800, X is capped at 1200.
            if (camRight > ManticoreEngine.GOM.CurrentLevel.Bounds.Right)
            {
                newX = ManticoreEngine.GOM.CurrentLevel.Bounds.Right - mViewport.Width;
            }

            if (camBottom > ManticoreEngine.GOM.CurrentLevel.Bounds.Bottom)
            {
                newY = ManticoreEngine.GOM.CurrentLevel.Bounds.Bottom - mViewport.Height;
            }

            if (newX < 0)
            {
                newX = 0;
            }

            if (newY < 0)
            {
                newY = 0;
            }

            SetPosition(newX, newY);
        }

        #endregion

        #region Anchor/Center Functions

        /// <summary>
        /// Sets an offset from the traditional camera center to adjust what the camera is centered around. These values are unbounded and will allow the camera
        /// to go outside of any specified limits.
        /// </summary>
        /// <param name="xOffsetFromCenter"></param>
        /// <param name="yOffsetFromCenter"></param>
        public void AdjustFocalCenterOffset(int xOffsetFromCenter, int yOffsetFromCenter)
        {
            mCenterOffset.X = xOffsetFromCenter;
            mCenterOffset.Y = yOffsetFromCenter;
        }

        /// <summary>
        /// Will update the center position based on the width and height of the viewport.   This is the abstracted center position, not the center point of the camera.
        /// </summary>
        private void UpdateCenter()
        {
            // Uses the viewport position from this frame, so Update calls this after clamping. The
            // offset can push the center outside the viewport.
            mCenter.X = mViewport.Width / 2 + mViewport.X + mCenterOffset.X;
            mCenter.Y = mViewport.Height / 2 + mViewport.Y + mCenterOffset.Y;
        }

        /// <summary>
        /// updates the position of the camera based on the center offsets, Center, and the currently locked focus object
        /// </summary>
        public void UpdatePositionBasedOnCenter()
        {
            if (mFocusOnThisEntity.EntityExists)
            {
                // The entity position is treated as its center and cut to whole pixels.
                Point focusEntityCenter = new Point((int)(mFocusOnThisEntity.GetEntity().Position.X), (int)(mFocusOnThisEntity.GetEntity().Position.Y));

                int halfWidth = mViewport.Width / 2;
                int halfHeight = mViewport.Height / 2;

                SetPosition(focusEntityCenter.X - halfWidth, focusEntityCenter.Y - halfHeight);
            }
            else
            {
                // If the target is gone, locked mode falls back to free.
                GoToFree();
            }
        }

        #endregion

        #region State Update Functions

        public void Update(GameTime gameTime)
        {
            // Determine what to do based on the camera state
            switch (mCamState)
            {
                case State.Free:
                    DoFree(gameTime);
                    break;
                case State.Seeking:
                    DoSeeking(gameTime);
                    break;
                case State.Locked:
                    UpdatePositionBasedOnCenter();
                    break;
            }
            // Clamping runs after every state update, so neither seeking nor locking can show area
            // outside the level.
            ClampToLevelBounds();
            UpdateCenter();
        }

        /// <summary>
        /// Sets the camera state to free (no object to follow)
        /// </summary>
        private void GoToFree()
        {
            mCamState = State.Free;
        }

        /// <summary>
        /// Sets the camera state to seeking (gradually follow the focused object)
        /// </summary>
        private void GoToSeeking()
        {
            // If the handle points to no entity, the state does not change and the camera stays in
            // its current mode.
            if (mFocusOnThisEntity.EntityExists)
            {
                mCamState = State.Seeking;
            }
        }

        /// <summary>
        /// Sets the camera state to locked (set locked position)
        /// </summary>
        private void GoToLocked()
        {
            if (mFocusOnThisEntity.EntityExists)
            {
                mCamState = State.Locked;
            }

        }

        private void DoSeeking(GameTime gameTime)
        {
            if (mFocusOnThisEntity.EntityId != EntityHandle.Empty.EntityId)
            {
                BaseEntity focusedEntity = mFocusOnThisEntity.GetEntity();
                if (focusedEntity != null)
                {
                    // Distances are measured from mCenter, which includes the focal offset, so the
                    // offset moves the spot where the target settles.
                    float xDistFromCenter = Math.Abs(mCenter.X - focusedEntity.Position.X);
                    float yDistFromCenter = Math.Abs(mCenter.Y - focusedEntity.Position.Y);

                    float moveAmountX = 0;
                    float moveAmountY = 0;

                    Point entityPos = new Point((int)focusedEntity.Position.X, (int)focusedEntity.Position.Y);
                    Point camPos = new Point(mCenter.X, mCenter.Y);

                    if (xDistFromCenter > DecellerationThreshold)
                    {
                        if (entityPos.X < camPos.X)
                        {
                            // The entity is to the left of the center of the viewport
                            moveAmountX = -MoveRateFull;
                        }
                        else if (entityPos.X > camPos.X)
                        {
                            // The entity is to the right of the center of the viewport
                            moveAmountX = MoveRateFull;
                        }
                    }

                    if (yDistFromCenter > DecellerationThreshold)
                    {
                        if (entityPos.Y < camPos.Y)
                        {
                            // The entity is above the center of the viewport
                            moveAmountY = -MoveRateFull;
                        }
                        else if (entityPos.Y > camPos.Y)
                        {
                            // The entity is below the center of the viewport
                            moveAmountY = MoveRateFull;
                        }
                    }

                    // Move adds acceleration and Update applies friction and speed caps; the
                    // velocity is cut to whole pixels, so speeds under 1 leave the camera still.
                    mMovementPhysics.Move(moveAmountX, moveAmountY);
                    mMovementPhysics.Update(gameTime);

                    OffsetPosition((int)(mMovementPhysics.V_X), (int)(mMovementPhysics.V_Y));
                    
                    
                }
                else
                {
                    // Object we are tracking doesn't exist anymore, go back to free
                    GoToFree();
                }
            }
            else
            {
                // Object we are tracking doesn't exist anymore, go back to free
                GoToFree();
            }
        }

        private void DoFree(GameTime gameTime)
        {
            mMovementPhysics.Update(gameTime);
            OffsetPosition((int)(mMovementPhysics.V_X), (int)(mMovementPhysics.V_Y));
        }

        #endregion

        #region Focal Point Functions

        /// <summary>
        /// Sets the camera center on a specific object and adjusts camera if needed
        /// </summary>
        /// <param name="entityHandle"></param>
        /// <param name="lockedFocus"></param>
        public void FocusOn(EntityHandle entityHandle, bool lockedFocus)
        {
            mFocusOnThisEntity = entityHandle;

            if (mFocusOnThisEntity.EntityExists)
            {
                // The camera top speed is set one unit above the target's, so it can always catch
                // up.
                mMovementPhysics.MaxMoveVelocity = mFocusOnThisEntity.Entity.Movement.MaxMoveVelocity + new Vector2(1, 1);
            }

            // Locked moves the camera straight to the target each frame; seeking moves it there
            // gradually through physics.
            if (lockedFocus)
            {
                GoToLocked();
            }
            else
            {
                GoToSeeking();
            }
        }

        #endregion

        #region Public Properties

        public Point Location
        {
            get { return mViewport.Location; }
        }

        public Vector2 LocationF
        {
            get { return mLocationF; }
        }

        public Rectangle Viewport
        {
            get { return mViewport; }
        }

        public Point Center
        {
            get { return mCenter; }
        }

        public Rectangle PartitionViewport
        {
            get { return mPartitionViewport; }
        }

        /// <summary>
        /// The current target that the camera is following
        /// </summary>
        public EntityHandle FollowTarget
        {
            get { return mFocusOnThisEntity; }
        }

        private enum State
        {
            /// <summary>
            /// There was nothing to follow, so move on our own accord
            /// </summary>
            Free = 0,

            /// <summary>
            /// Gradually update camera position based on currently focused object
            /// </summary>
            Seeking,

            /// <summary>
            /// Follow the focused object EXACTLY.  When object moves, so does viewport.
            /// </summary>
            Locked
        }

        #endregion

        #region Private Data

        /// <summary>
        /// This rectangle is for the actual shown viewport
        /// </summary>
        private Rectangle mViewport;

        /// <summary>
        /// This rectangle is for larger rectangle used to determine partition data objects data.
        /// </summary>
        private Rectangle mPartitionViewport;

        /// <summary>
        /// The camera positioning 'slack'
        /// </summary>
        private Point mCenterOffset;

        /// <summary>
        /// Center of camera, abstracted from center of viewport as mCenterOffset is factored in
        /// </summary>
        private Point mCenter;

        /// <summary>
        /// The same as mViewport.Location, except they are floats instead of ints
        /// </summary>
        private Vector2 mLocationF;

        /// <summary>
        /// The difference between the sizeof the partition rect and the actual rect, abstracted for easy access
        /// </summary>
        private int mExtraDimension = 128;

        /// <summary>
        /// Movement Object that contains the velocity
        /// </summary>
        private MovementPhysics mMovementPhysics;

        private State mCamState;

        /// <summary>
        /// Entity that the camera will focus on, if there is one, set to EntityHandle.Empty if nothing to focus on
        /// </summary>
        private EntityHandle mFocusOnThisEntity;
        #endregion
    }
}
