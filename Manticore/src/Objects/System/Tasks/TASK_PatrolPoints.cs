/*
 * Drives an entity along a patrol route. Initialize turns the given patrol points into one walk
 * path of waypoints via the graph manager, marks which waypoint indices are patrol points,
 * restores any reversed direction from PatrolShelf and picks the first waypoint past the start
 * point. Each Update walks toward the current waypoint through a MOVETOPOINT subtask and advances
 * when within mMovePrecision. It pauses in LOOKAROUND at patrol-point waypoints. At the path's end
 * it either reverses and shelves the direction or, for a closed loop, restarts at index 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Manticore.Objects.System.Tasks
{
    public class TASK_PatrolPoints : Task
    {
        /// <summary>
        /// Distance, in the same units as positions, within which a waypoint counts as reached. The
        /// 7 is only a default, replaced by the second Initialize argument.
        /// </summary>
        public float mMovePrecision = 7;

        #region Private Properties
        /// <summary>
        /// The entity that actually walks the route and whose position is measured. It comes from
        /// the first Initialize argument, while state changes go to the host.
        /// </summary>
        private EntityHandle mTargetEntity;
        private Vector2 mMaxMoveVelocity;
        private Vector2 mLastMoveVelocity;
        private Task mWalkSubTask;
        private Int32 mCurrentTarget;
        private Boolean mRouteReversed;

        /// <summary>
        /// Initialize assigns the defaults the same list objects as the working lists, not copies,
        /// so ReverseRoute reverses them too.
        /// </summary>
        private List<Vector2> mDefaultWalkPath;
        private List<Vector2> mDefaultPatrolPoints;
        private List<Int32> mDefaultLookAroundSpots;

        private List<Vector2> mWalkPath;
        private List<Vector2> mPatrolPoints;
        private List<Int32> mLookAroundSpots;
        private Guid mIdentifier;
        /// <summary>
        /// True when exactly two identical patrol points are given; the host then idles instead of
        /// walking, and no look-around spots are recorded.
        /// </summary>
        private Boolean mStationaryPatrol;
        #endregion
        #region Public Access
        public Boolean RouteReversed
        {
            get { return mRouteReversed; }
            set { mRouteReversed = value; }
        }

        public Int32 CurrentTarget
        {
            get { return mCurrentTarget; }
            set { mCurrentTarget = value; }
        }

        public Task SubTask
        {
            get { return mWalkSubTask; }
            set { mWalkSubTask = value; }
        }

        public List<Vector2> PatrolPoints
        {
            get { return mPatrolPoints; }
            set { mPatrolPoints = value; }
        }

        public List<Int32> LookAroundSpots
        {
            get { return mLookAroundSpots; }
            set { mLookAroundSpots = value; }
        }
        #endregion

        public TASK_PatrolPoints(EntityHandle host)
            : base(host)
        {
            mWalkPath = new List<Vector2>();
            mLookAroundSpots = new List<Int32>();
            mMaxMoveVelocity = new Vector2(mHost.Entity.Movement.MaxMoveVelocityX, mHost.Entity.Movement.MaxMoveVelocityY);
            mIdentifier = Guid.NewGuid();
            mLastMoveVelocity = mMaxMoveVelocity;
            TaskName = "PATROLPOINTS";
        }

        public override void Initialize(object[] args)
        {
            // Expected arguments are a BaseEntity, a float precision, an int start index and a
            // Vector2[] of points; extra items are ignored. The casts unbox exactly, so a boxed
            // int in slot 1 throws InvalidCastException.
            if (args.Length > 3)
            {
                //Set up TargetEntity
                String entityName = ((BaseEntity)args[0]).Name;
                BaseEntity entity = ManticoreEngine.EntityManager[entityName];
                if (entity != null)
                {
                    mTargetEntity = entity.Handle;
                }
                ///Set up Movement Precision
                mMovePrecision = (float)args[1];

                ///Set up the start index
                Int32 startIndex = (int)args[2];

                ////Set up patrol points
                mPatrolPoints = new List<Vector2>((Vector2[])args[3]);

                // A start index outside the array throws here. The position is captured before any
                // reversal and later matched against the possibly reversed path.
                Vector2 startPos = mPatrolPoints[startIndex];

                //Setting up the initial pathway
                if (mPatrolPoints.Count > 1 || mPatrolPoints.Count == 1)
                {
                    // Joins one graph path per consecutive pair, so points A, B, C give A to B
                    // followed by B to C. A single point yields an empty walk path.
                    for (int k = 1; k < mPatrolPoints.Count; k++)
                    {
                        Vector2 startP = mPatrolPoints[k - 1];
                        Vector2 endP = mPatrolPoints[k];
                        Vector2[] smoothWalkPath = ManticoreEngine.GOM.GraphManager.GenerateMovePath(startP, endP, false);
                        mWalkPath.AddRange(smoothWalkPath);
                    }
                    //so it doesn't visit the same point twice in a row
                    RemoveBack2BackDups(mWalkPath);
                    //takes the patrol points and makes the lookAround spots out of them
                    SetUpLookAroundSpots();

                }
                else
                {
                    throw new ArgumentException("At Least 2 movement points must be supplied.");
                }
                mDefaultLookAroundSpots = mLookAroundSpots;
                mDefaultPatrolPoints = mPatrolPoints;
                mDefaultWalkPath = mWalkPath;

                // Only a stored true changes anything: the route is then reversed to match the
                // last shelved direction. A stored false or no entry keeps the forward order.
                Boolean? currentStatus = PatrolShelf.Instance.GetReversedState(entityName);

                if (currentStatus.HasValue && PatrolShelf.Instance.GetReversedState(entityName).Value != false)
                {
                    mRouteReversed = PatrolShelf.Instance.GetReversedState(entityName).Value;
                    if (RouteReversed)
                    {
                        ReverseRoute();
                    }
                }

                //Calculating the next Target
                CalculateNextTarget(startPos);
            }
            else
            {
                throw new ArgumentException(String.Format("The task expects 4 arguments, but was given {0} instead.", args.Length));
            }
        }

        private void SetUpLookAroundSpots()
        {
            if (mPatrolPoints.Count == 2)
            {
                Vector2 target = mPatrolPoints[0];
                if (target.Equals(mPatrolPoints[1]))
                {
                    mStationaryPatrol = true;
                    return;
                }
            }

            // Records every walk-path index whose waypoint equals a patrol point exactly. A point
            // present twice yields two indices, and a point the path never hits exactly yields
            // none.
            for (int i = 0; i < mPatrolPoints.Count; i++)
            {
                for (int k = 0; k < mWalkPath.Count; k++)
                {
                    if (mWalkPath[k].Equals(mPatrolPoints[i]))
                    {
                        mLookAroundSpots.Add(k);
                    }
                }
            }
        }

        /// <summary>
        /// Each pass removes the earlier element of the first adjacent equal pair and repeats until
        /// a pass finds none. For example, A, A, A, B becomes A, A, B and then A, B.
        /// </summary>
        private void RemoveBack2BackDups(List<Vector2> walkPath)
        {
            List<int> dupLocs = new List<int>();
            do
            {
                dupLocs.Clear();
                for (int i = 0; i < walkPath.Count; i++)
                {
                    if (i < walkPath.Count && (i + 1) < walkPath.Count)
                    {
                        if (Object.Equals(walkPath[i], walkPath[i + 1]))
                        {
                            dupLocs.Add(i);
                            break;
                        }
                    }
                }
                for (int i = 0; i < dupLocs.Count; i++)
                {
                    walkPath.RemoveAt(dupLocs[i]);
                }

            } while (dupLocs.Count > 0);

        }

        /// <summary>
        /// Targets the waypoint after the nearest one, keeping the first on ties. With path (0,0),
        /// (10,0), (20,0) and start (9,0), the nearest index is 1 and the target is 2. If the
        /// nearest is the last waypoint, the target equals Count, which DoMove clamps.
        /// </summary>
        private void CalculateNextTarget(Vector2 patrolPoint)
        {
            float closestDistance = float.MaxValue;
            int currentClosest = 0;
            for (int k = 0; k < mWalkPath.Count; k++)
            {
                float dist = Vector2.Distance(mWalkPath[k], patrolPoint);
                if (dist < closestDistance)
                {
                    closestDistance = dist;
                    currentClosest = k;
                }
            }
            currentClosest = currentClosest + 1;
            mCurrentTarget = currentClosest;
        }

        public override void StartTask()
        {
            GoToMove();
        }

        /// <summary>
        /// Reapplies the moving state, needed because DoMove switches the host to LOOKAROUND when
        /// it pauses.
        /// </summary>
        public override void ResumeTask()
        {
            base.ResumeTask();
            GoToMove();
        }

      public override void Update(GameTime gameTime)
      {
         base.Update(gameTime);
         if (!mIsTaskComplete && !mPaused)
         {
            if (!mTargetEntity.EntityExists)
            {
               this.StopTask();
            }

            DoMove(gameTime);
         }
      }
      #region Moveable Interface Functions
      private Vector2 GetTargetPosition()
      {
         if (mTargetEntity.EntityExists)
         {
            return mTargetEntity.Entity.Position;
         }
         return Vector2.Zero;
      }


      private void GoToMove()
      {
         if (mTargetEntity.EntityExists)
         {
             if (!mStationaryPatrol)
             {
                 if (mHost.Entity.DSM.HasState("RUNNING"))
                 {
                     mHost.Entity.Script_ChangeState("RUNNING");
                 }
                 else if (mHost.Entity.DSM.HasState("WALKING"))
                 {
                     mHost.Entity.Script_ChangeState("WALKING");
                 }
                 mLastMoveVelocity = mMaxMoveVelocity;
             }
             else
             {
                 mHost.Entity.Script_ChangeState("IDLE");
             }
         }
      }

      private void DoMove(GameTime gameTime)
      {
         if (mTargetEntity.EntityExists)
         {
            Vector2 entityPos = GetTargetPosition();
            entityPos = new Vector2((int)Math.Round(entityPos.X), (int)Math.Round(entityPos.Y));
            // A target equal to Count is clamped to the last waypoint; a target beyond Count
            // leaves the entity where it is this frame.
            if (mCurrentTarget <= mWalkPath.Count)
            {
               mLastMoveVelocity = mMaxMoveVelocity;
               if(mCurrentTarget >= mWalkPath.Count)
               {
                  mCurrentTarget = mWalkPath.Count-1;
               }
               Vector2 target = mWalkPath[mCurrentTarget];

               float distance = Vector2.Distance(target, entityPos);
               if (distance > mMovePrecision)
               {
                  // The first frame away from a waypoint only creates the MOVETOPOINT subtask, at
                  // the entity's maximum X speed plus 3. Later frames update it until the waypoint
                  // is within precision.
                  if (mWalkSubTask == null)
                  {
                     object[] args = new object[]
                        {
                           this.mTargetEntity.Entity,
                           this.mTargetEntity.Entity.Position,
                           target,
                           mTargetEntity.Entity.Movement.MaxMoveVelocityX + 3f,
                           "ONPATROL"
                        };

                     mWalkSubTask = TaskFactory.Instance().GetTask("MOVETOPOINT", args);
                  }
                  else
                  {
                     mWalkSubTask.Update(gameTime);
                  }
               }
               else
               {
                  //UPDATE PLACES HERE
                  mWalkSubTask = null;
                  // Checked for the waypoint just reached, before the index moves on. Clearing the
                  // subtask above makes the next waypoint get a fresh MOVETOPOINT.
                  Boolean needsToLookAround = mLookAroundSpots.Contains(mCurrentTarget);
                  mCurrentTarget += 1;
                  if (mCurrentTarget >= mWalkPath.Count)
                  {
                      // Routes of two or fewer points, and open routes, reverse and shelve the new
                      // direction. A closed loop of more than two points restarts at index 0, so
                      // A, B, C, A loops while A, B, C turns back. After a reversal, index 0 is
                      // the waypoint just reached.
                      if ((mDefaultPatrolPoints.Count <= 2) || !mDefaultPatrolPoints[0].Equals(mDefaultPatrolPoints[mPatrolPoints.Count - 1]))
                      {
                          ReverseRoute();
                          mRouteReversed = !mRouteReversed;
                          PatrolShelf.Instance.ShelfPatrol(mTargetEntity.Entity.Name, mRouteReversed);
                      }
                     mCurrentTarget = 0;
                  }
                  if (needsToLookAround)
                  {
                      mPaused = true;
                      mHost.Entity.Script_ChangeState("LOOKAROUND");
                  }
               }
            }
         }
      }

      /// <summary>
      /// Reverses both lists in place and mirrors each look-around index as n - 1 - k, so with 5
      /// waypoints index 1 becomes 3.
      /// </summary>
      private void ReverseRoute()
      {
          mWalkPath.Reverse();
          mPatrolPoints.Reverse();
          for (int k = 0; k < mLookAroundSpots.Count; k++)
          {
              mLookAroundSpots[k] = mWalkPath.Count - 1 - mLookAroundSpots[k];
          }
      }

      /// <summary>
      /// Moves the host along one unit direction and sets its facing. It zeroes the off-axis
      /// component and negates for left or up, so (4, 3) going left becomes (-4, 0). The change
      /// stays in mLastMoveVelocity until reset.
      /// </summary>
      private Vector2 ApplyMove(Vector2 dirPos)
      {
         if (dirPos == Vector2.UnitX)
         {
            mLastMoveVelocity.Y = 0;
            mHost.Entity.Facing = BaseEntity.Direction.Right;
            mHost.Entity.Script_Move(mLastMoveVelocity);
         }
         else if (dirPos == Vector2.UnitY)
         {
            mLastMoveVelocity.X = 0;
            mHost.Entity.Facing = BaseEntity.Direction.Down;
            mHost.Entity.Script_Move(mLastMoveVelocity);
         }
         else if (dirPos == -Vector2.UnitX)
         {
            mLastMoveVelocity.X = -mLastMoveVelocity.X;
            mLastMoveVelocity.Y = 0;
            mHost.Entity.Facing = BaseEntity.Direction.Left;
            mHost.Entity.Script_Move(mLastMoveVelocity);
         }
         else if (dirPos == -Vector2.UnitY)
         {
            mLastMoveVelocity.X = 0;
            mLastMoveVelocity = -mLastMoveVelocity;
            mHost.Entity.Facing = BaseEntity.Direction.Up;
            mHost.Entity.Script_Move(mLastMoveVelocity);
         }

         return dirPos;
      }

      /// <summary>
      /// Snaps a vector to the unit vector of its larger axis, with ties going to Y. For example,
      /// (3, -5) gives -UnitY, and a zero vector also gives -UnitY.
      /// </summary>
      static private Vector2 DetermineMoveVector(Vector2 dirPos)
      {
         if (Math.Abs(dirPos.X) > Math.Abs(dirPos.Y))
         {
            // x > y
            if (dirPos.X > 0)
            {
               dirPos = Vector2.UnitX;
            }
            else
            {
               dirPos = -Vector2.UnitX;
            }
         }
         else
         {
            // x <= y
            if (dirPos.Y > 0)
            {
               dirPos = Vector2.UnitY;
            }
            else
            {
               dirPos = -Vector2.UnitY;
            }
         }

         return dirPos;
      }
      #endregion
    }
}
