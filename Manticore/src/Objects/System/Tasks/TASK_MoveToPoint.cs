using Manticore.Graphics;
using Manticore.Movement;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using System;
using Microsoft.Xna.Framework.Graphics;
using CoreData2D;

namespace Manticore.Objects.System.Tasks
{
    /// <summary>
    /// This task will take an entity and a map location, find a path to that location, and make
    /// the entity travel there.  It has several default settings, but can be overridden by
    /// properties.
    /// </summary>
    public class TASK_MoveToPoint :
        Task
    {
        #region Nested Class Definition
        /// <summary>
        /// This class holds the route data between two mNodes, along with
        /// the mRoute it took to get there.
        /// </summary>
        public class Route
        {

            /// <summary>
            /// Which route node are we in
            /// </summary>
            private int mSpotInRoute;


            /// <summary>
            /// The route node data
            /// </summary>
            private List<int> mNodeIds;


            /// <summary>
            /// What nodes we passed on to get to where we are
            /// </summary>
            public List<int> NodeIds
            {
                get { return mNodeIds; }
                set { mNodeIds = value; }
            }


            /// <summary>
            /// Which node in our route we are in
            /// </summary>
            public int SpotInRoute
            {
                get { return mSpotInRoute; }
                set { mSpotInRoute = value; }
            }


            #region Other definitions the caller may need

            /// <summary>
            /// Starting point of the route
            /// </summary>
            private Vector2 mStartPoint;

            public Vector2 StartPoint
            {
                get { return mStartPoint; }
                set { mStartPoint = value; }
            }


            /// <summary>
            /// End point of the route
            /// </summary>
            private Vector2 mEndPoint;

            public Vector2 EndPoint
            {
                get { return mEndPoint; }
                set { mEndPoint = value; }
            }


            /// <summary>
            /// Individual mRoute points
            /// </summary>
            private List<Vector2> mRoute;

            public List<Vector2> RoutePoints
            {
                get { return mRoute; }
                set { mRoute = value; }
            }

            #endregion
        }
        #endregion
     
        /// <summary>
        /// The entity to move
        /// </summary>
        protected EntityHandle mTargetEntity;


        /// <summary>
        /// The actual move speed we want to use.
        /// </summary>
        protected Vector2 mMoveSpeed;


        /// <summary>
        /// Used to track what the last move velocity is in each direction
        /// </summary>
        protected Vector2 mLastMoveVelocity;


        /// <summary>
        /// The current mRoute we are looking at, and possibly the one we use to resume.
        /// </summary>
        protected Route mCurrentRoute;


        /// <summary>
        /// A mRoute that can be set from either input to force a change
        /// </summary>
        protected Route mRouteChange;


        /// <summary>
        /// Whether there is a mRoute change needed.
        /// </summary>
        protected bool mRouteChangeQueued;

        /// <summary>
        /// The name of the state to switch to when we are done walking, or to revert to
        /// when this task suspends
        /// </summary>
        protected string mEndStateName;


        /// <summary>
        /// The name of the state to switch to when we are done walking, or to revert to
        /// when this task suspends
        /// </summary>
        public string EndStateName
        {
            get { return mEndStateName; }
            set { mEndStateName = value; }
        }


        /// <summary>
        /// Internally used to determine whether the next spot to move to is closer than what we are currently
        /// moving towards
        /// </summary>
        protected float mSpaceBetweenPoints = int.MaxValue;

        /// <summary>
        /// Sets up the controller
        /// </summary>
        public TASK_MoveToPoint(EntityHandle host)
            : base(host)
        {
            // Starts from the entity's movement limits; GetMoveSpeedFromTable can override these
            // from properties.
            mMoveSpeed = new Vector2(mHost.Entity.Movement.MaxMoveVelocityX, mHost.Entity.Movement.MaxMoveVelocityY);
            mLastMoveVelocity = mMoveSpeed;
            GetTaskName();
        }

        /// <summary>
        /// Virtual so subclasses can register a different task name while sharing this movement
        /// logic.
        /// </summary>
        protected virtual void GetTaskName()
        {
            TaskName = "MOVETOPOINT";
        }

        /// <summary>
        /// Pulls the movement speed from the entity a a property, and
        /// if we find it, replaces the internal move speeds with those
        /// provided by the entity.
        /// </summary>
        protected virtual void GetMoveSpeedFromTable()
        {
            // Writing back into MaxMoveVelocityX keeps the movement component's cap in step with
            // the speed this task will push.
            if (mHost.Entity.Properties.ContainsProperty("MoveSpeedX"))
            {
                mMoveSpeed.X = mHost.Entity.Properties["MoveSpeedX"].Number;
                mHost.Entity.Movement.MaxMoveVelocityX = mMoveSpeed.X;
            }

            if (mHost.Entity.Properties.ContainsProperty("MoveSpeedY"))
            {
                mMoveSpeed.Y = mHost.Entity.Properties["MoveSpeedY"].Number;
                mHost.Entity.Movement.MaxMoveVelocityY = mMoveSpeed.Y;
            }
        }

        /// <summary>
        /// Sets up the move path based on the given points and direction for the entity.  It will behave differently based
        /// on the following conditions:
        /// 
        /// a) Given a start and end point, and a direction, it will find a path and move to it.
        /// </summary>
        /// <param name="args"></param>
        public override void Initialize(Object[] args)
        {            
            // Needs at least five arguments: [0] tracked entity, [1] start, [2] end, [4] optional
            // end state; [3] is not read here.
            if (args.Length > 4)
            {
                string entityName = ((BaseEntity)args[0]).Name;
                // Looked up again by name so that an entity no longer registered leaves
                // mTargetEntity unset instead of holding a stale handle.
                BaseEntity entityToTrack = ManticoreEngine.EntityManager[entityName];

                //Get and (optional) state to change to on finish
                string endState = (string)args[4];
                if (!string.IsNullOrEmpty(endState))
                {
                    mEndStateName = endState;
                }
                else
                {
                    // An empty or null end state falls back to "Idle", so the later IsNullOrEmpty
                    // checks always pass after this.
                    mEndStateName = "Idle";
                }

                if (entityToTrack != null)
                {
                    mTargetEntity = entityToTrack.Handle;
                }

                //sort out the points
                Vector2 startPoint = (Vector2)args[1];
                Vector2 endPoint = (Vector2)args[2];
                List<int> nodeIds;
                Vector2[] route = ManticoreEngine.GOM.GraphManager.GenerateMovePath(startPoint, endPoint, out nodeIds);
                // No path found: the task finishes at once and the entity is snapped back to the
                // start point.
                if (route == null)
                {
                    mIsTaskComplete = true;
                    if (!string.IsNullOrEmpty(mEndStateName))    
                    {
                        mHost.Entity.SetPosition(startPoint.X, startPoint.Y);
                        mHost.Entity.Script_ChangeState(mEndStateName);
                    }
                    return;
                }

                List<Vector2> walkPath = new List<Vector2>(route);
                // Zero or one waypoint means there is nothing to walk, so the entity is placed
                // straight at the end point.
                if (walkPath.Count <= 1)
                {
                    mIsTaskComplete = true;
                    if (!string.IsNullOrEmpty(mEndStateName))
                    {
                        mHost.Entity.SetPosition(endPoint.X, endPoint.Y);
                        mHost.Entity.Script_ChangeState(mEndStateName);
                    }
                    return;
                }

                SetCurrentRoute(ref startPoint, ref endPoint, walkPath, nodeIds);
                
            }
            else
            {
                throw new ArgumentException(string.Format("The task expects three arguments, but was given {0} instead.", args.Length));
            }
        }


        /// <summary>
        /// Grab the next mRoute and set it as the default mRoute
        /// </summary>
        protected void SetCurrentRoute(ref Vector2 startPoint, ref Vector2 endPoint, List<Vector2> walkPath, List<int> nodeIds)
        {
            //We are either changing routes, or we are starting fresh
            mCurrentRoute = CreateRoute(ref startPoint, ref endPoint, walkPath, nodeIds);
        }

        protected Route CreateRoute(ref Vector2 startPoint, ref Vector2 endPoint, List<Vector2> walkPath, List<int> nodeIds)
        {
            return new Route()
            {
                StartPoint = startPoint,
                EndPoint = endPoint,
                SpotInRoute = 0,
                RoutePoints = walkPath,
                NodeIds = nodeIds
            };
        }


        /// <summary>
        /// The call (from Script_) will do the mRoute and target setting, this function
        /// will handle how the target entity will change its path, for smooth transitions.  It will NOT
        /// completely stop the target entity in order to change the mRoute.
        /// </summary>
        public void QueueChangeRoute(Object[] args, bool forceImmediate)
        {
            string entityName = ((BaseEntity)args[0]).Name;
            BaseEntity entityToTrack = ManticoreEngine.EntityManager[entityName];

            if (entityToTrack != null)
            {
                mTargetEntity = entityToTrack.Handle;
            }

            //sort out the points
            Vector2 startPoint = (Vector2)args[1];
            Vector2 endPoint = (Vector2)args[2];

            //is this end point already represented by a mRoute node?
            int routeNodeId = -1;
            // If the new destination resolves to the same graph node the current route already
            // ends on, the request is ignored to avoid restarting the walk.
            GraphManager.CalculateClosestNodeToPoint(endPoint, out routeNodeId);
            if (routeNodeId == mCurrentRoute.NodeIds.Last())
            {
                return;
            }

            List<int> nodeIds;
            // Must run before the route is queued; a null path leaves the current route untouched.
            Vector2[] route = ManticoreEngine.GOM.GraphManager.GenerateMovePath(startPoint, endPoint, out nodeIds); ;
            if (route == null)
            {
                return;
            }

            List<Vector2> walkPath = new List<Vector2>(route);
            Route newRoute = CreateRoute(ref startPoint, ref endPoint, walkPath, nodeIds);
            mRouteChange = newRoute;
            mRouteChangeQueued = true;

            if (forceImmediate)
            {
                mSpaceBetweenPoints = int.MaxValue;
                // Forcing applies the change toward the new route's first point; ApplyRouteChange
                // only switches if that point also appears in the queued route or a bridging path
                // is generated.
                ApplyRouteChange(newRoute.RoutePoints[newRoute.SpotInRoute]);
            }
        }

        public override void StartTask()
        {
            GoToMove();
        }

        public override void ResumeTask()
        {
            base.ResumeTask();
            GoToMove();
        }

        public override void StopTask()
        {
            base.StopTask();
        }

        public override void Update(GameTime gameTime)
        {            
            base.Update(gameTime);
            // Paused or completed tasks neither move nor check the target.
            if (!mIsTaskComplete && !mPaused)
            {
                if (!mTargetEntity.EntityExists)
                {
                    // StopTask is called and DoMove is skipped, since DoMove throws when the
                    // target is gone.
                    this.StopTask();
                    return;
                }

                DoMove(gameTime);
            }
        }

        /// <summary>
        /// Sets the host entity to the provided point with NO CHECKS
        /// </summary>
        /// <param name="targetPos"></param>
        protected Vector2 SetToSpecificPosition(Vector2 targetPos)
        {
            mHost.Entity.Movement.ResetVectors();
            mHost.Entity.Movement.KillHorizontalVelocity();
            mHost.Entity.Movement.KillVerticalVelocity();
            mHost.Entity.SetPosition(targetPos.X, targetPos.Y);
            return targetPos;
        }

        /// <summary>
        /// Gets the position of the target to move
        /// </summary>
        /// <returns></returns>
        protected Vector2 GetTargetPosition()
        {
            if (mTargetEntity.EntityExists)
            {
                return mTargetEntity.Entity.Position;
            }
            // Zero is returned when the target is gone; callers in this file check EntityExists
            // first.
            return Vector2.Zero;
        }

        /// <summary>
        /// Central logic pathway for starting walking off to a point.
        /// </summary>
        public void GoToMove()
        {
            if (mTargetEntity.EntityExists)
            {
                // Only switches state when the current animation is not "Walk", so repeated calls
                // do not restart the walking state.
                if ((mHost.Entity.DSM.GetCurrentStateAnimationName() != "Walk"))
                {
                    mHost.Entity.Script_ChangeState("WALKING");
                }
                mLastMoveVelocity = mMoveSpeed;
            }
        }

        /// <summary>
        /// Core logic for moving.  This will apply a mTargetEntity position and a direction mMoveSpeed and
        /// approximate a smooth motion towards it.
        /// </summary>
        /// <param name="gameTime"></param>
        protected virtual void DoMove(GameTime gameTime)
        {
            if (!mTargetEntity.EntityExists)
            {
                throw new Exception("Trying to move a entity that doesn't exist");
            }

            Vector2 currentEntityPos = GetTargetPosition();

            // SpotInRoute reaching RoutePoints.Count means every waypoint is reached and the end
            // state is applied.
            if (mCurrentRoute.SpotInRoute < mCurrentRoute.RoutePoints.Count)
            {
                Vector2 currentTargetPos = mCurrentRoute.RoutePoints[mCurrentRoute.SpotInRoute];

                Vector2 targetVector = currentTargetPos - currentEntityPos;

                //we want to always face the direction we are facing while walking.
                BaseEntity.Direction forceDirection = DetermineMoveVector(targetVector);
                
                float distanceToPoint = Vector2.Distance(currentTargetPos, currentEntityPos);
                // Distance after one more step; stepping is only worthwhile while it brings the
                // entity closer.
                float distanceTo = Vector2.Distance(currentTargetPos, currentEntityPos + mLastMoveVelocity );

                // Keeps stepping only while distance shrinks each frame; e.g. 10 away with speed 4
                // moves to 6, then 2, then the next step would give 2 again (overshoot), so the
                // entity snaps onto the point.
                if (distanceToPoint < mSpaceBetweenPoints && distanceToPoint != 0f && distanceToPoint > distanceTo)
                {
                    // int.MaxValue marks the first step toward a waypoint; facing is forced only
                    // on later steps.
                    if (mSpaceBetweenPoints != int.MaxValue)
                    {
                        mTargetEntity.Entity.Facing = forceDirection;
                    }

                    //go towards the target
                    mHost.Entity.Script_Move(mLastMoveVelocity);
                    mSpaceBetweenPoints = distanceToPoint;
                    return;
                }

                // Snap exactly onto the waypoint so rounding drift does not build up across the
                // route, then reset the progress marker for the next leg.
                SetToSpecificPosition(currentTargetPos);
                mSpaceBetweenPoints = int.MaxValue;
                mCurrentRoute.SpotInRoute++;              
                // Route changes are applied only when standing on a waypoint, so the entity never
                // turns mid-segment.
                currentTargetPos = ApplyRouteChange(currentTargetPos);
            }
            else
            {                
                mHost.Entity.Script_ChangeState(mEndStateName);                                
                mIsTaskComplete = true;
            }
        }

        /// <summary>
        /// Looks at when we are getting close to the current target (mTargetEntity) and sees if there
        /// is a mRoute change queued.  If one is, it inserts itself into the new mRoute and uses the new
        /// mRoute.  The problem is there could be a sharp turn.  Consider changing the NPC to walk INTO
        /// the node, sharply turning, and also getting a new target.  The best way to approach this
        /// would be for the NPC to get to the node and stop walking, then adjust the new mRoute start
        /// point, and start to walk away to the new mRoute.  This keeps the NPC from walking past a node
        /// and not being able to respond to a mRoute change naturally.
        /// </summary>
        /// <param name="targetPos"></param>
        /// <returns>The target position to actually use</returns>
        protected Vector2 ApplyRouteChange(Vector2 targetPos)
        {
            if (mRouteChangeQueued)
            {
                //Does the target pos exist in the mRoute we want to change to?  This typically
                //only happens when we are on a side mRoute (and not a primary mRoute) that converges on
                //a already established mRoute (the mRoute we are about to leave) and we are already
                //in a node, so we won't have a problem switching to a mRoute we are in the middle of
                //(but haven't changed our focus to.
                bool routeNodeExists = false;
                for (int i = 0; i < mRouteChange.RoutePoints.Count; i++)
                {
                    // Exact float equality works because the entity was just snapped onto a
                    // generated waypoint.
                    if (mRouteChange.RoutePoints[i] == targetPos)
                    {
                        ChangeToQueuedRoute(i);
                        routeNodeExists = true;
                        break;
                    }
                }


                //this should never happen.
                if (!routeNodeExists)
                {
                    // Bridges from the current point to the start of the queued route, which is
                    // then walked from its new first point.
                    List<Vector2> newRoute = new List<Vector2>(ManticoreEngine.GOM.GraphManager.GenerateMovePath(targetPos, mRouteChange.RoutePoints[0]));
                    mRouteChange.RoutePoints.InsertRange(0, newRoute);
                    ChangeToQueuedRoute(0);
                }
            }
            return targetPos;
        }


        /// <summary>
        /// Starts to use the mRoute change
        /// </summary>
        protected void ChangeToQueuedRoute(int spotInRoute)
        {
            mCurrentRoute = mRouteChange;
            // Shares the queued Route object rather than copying it; the queued slot is cleared so
            // it is applied only once.
            mCurrentRoute.SpotInRoute = spotInRoute;
            mRouteChange = null;
            mRouteChangeQueued = false;
        }

        /// <summary>
        /// Determines the direction the entity will likely face at the next mRoute target after
        /// we make it there.
        /// </summary>
        /// <param name="dirPos"></param>
        protected BaseEntity.Direction DetermineMoveVector(Vector2 dirPos)
        {
            //not so nice way of doing this
            BaseEntity.Direction dir = mHost.Entity.Facing;
            // Vertical movement is checked first, so a diagonal vector moves up or down before
            // left or right.
            if (dirPos.Y > 0.0f)
            {
                dir = BaseEntity.Direction.Down;
                mLastMoveVelocity.X = 0.0f;
                mLastMoveVelocity.Y = mMoveSpeed.Y;
            }
            else if (dirPos.Y < 0.0f)
            {
                dir = BaseEntity.Direction.Up;
                mLastMoveVelocity.X = 0.0f;
                mLastMoveVelocity.Y = -mMoveSpeed.Y;
            }
            else if (dirPos.X > 0.0f)
            {
                dir = BaseEntity.Direction.Right;
                mLastMoveVelocity.Y = 0.0f;
                mLastMoveVelocity.X = mMoveSpeed.X;
            }
            else if (dirPos.X < 0.0f)
            {
                dir = BaseEntity.Direction.Left;
                mLastMoveVelocity.X = -mMoveSpeed.X;
                mLastMoveVelocity.Y = 0.0f;
            }
            else
            {
                // A zero vector stops motion but keeps the current facing.
                mLastMoveVelocity.X = 0.0f;
                mLastMoveVelocity.Y = 0.0f;
            }

            return dir; ;
        }
    }
}
