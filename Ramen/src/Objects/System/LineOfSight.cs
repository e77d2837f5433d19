using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Manticore;
using Manticore.Objects;
using Manticore.Level;
using Manticore.Graphics;
using Manticore.Physics;
using CoreData2D;

namespace Ramen.Objects.System
{
    /// <summary>
    /// This class provides functionality for acquiring the intersection information between a host entity and a target entity.
    /// </summary>
    public class LineOfSight
    {
		/// <summary>
		/// HalfWall marks surfaces flagged IsHalfHeight; a crouching target behind only half walls
		/// counts as hidden.
		/// </summary>
		public enum ObstructionType 
		{ 
			Wall, 
			Object,
            HalfWall,
		}

        private EntityHandle mHost;           // the ninja's EntityHandle
        private EntityHandle mTarget;         // the target's EntityHandle
        private CoreData2D.Line mLOS;               // the line from the ninja, to the target

        private bool mMissingEntity;

        private List<IntersectionData> mIntersectionCache;   // the cache of all objects in which the LOS is intersecting
        private List<IntersectionData> mIntersectingObjectsCache;   // the cache of all objects in which the LOS is intersecting
        private bool mHalfWallIsOnlyIntersectingSurface;
        private bool mIsTargetCrouching;
        /// <summary>
        /// Compared against the GOM update parity so the line is rebuilt at most once per parity
        /// change however many queries run; -1 forces the first query to rebuild.
        /// </summary>
        private short mUpdateParity;                         // the parity value of when the last time the client called an IsObstructed*() function

        /// <summary>
        /// Constructs an object.
        /// </summary>
        /// <param name="host">The EntityHandle of the entity to start the LOS from. Typically the Ninja.</param>
        /// <param name="target">The EntityHandle of the entity to watch. Typically a goon.</param>
        public LineOfSight(EntityHandle host, EntityHandle target)
        {
            mHost = host;
            mTarget = target;
            mMissingEntity = true;
            mHalfWallIsOnlyIntersectingSurface = false;
            mIsTargetCrouching = false;

            mLOS = new CoreData2D.Line();
			mIntersectionCache = new List<IntersectionData>(16);
            mIntersectingObjectsCache = new List<IntersectionData>(16);

            mUpdateParity = -1;// force a new line of sight determination
        }

        /// <summary>
        /// Called from inside the other functions as a lazy update.
        /// We don't want to wastefully update the line of sight every frame, only on demand.
        /// </summary>
        private void UpdateLOSIfNeeded()
        {
            // Every public query goes through here, so the caches are always for the current
            // parity or for a missing entity.
            if (mUpdateParity != ManticoreEngine.GOM.UpdateParity)
                UpdateLOS();
        }

        /// <summary>
        /// This performs most of the work for this class, which is determining what is intersecting with the LOS.
        /// The Manticore.Camera's viewport is used for finding intersections.
        /// </summary>
        private void UpdateLOS()
        {
            // Clear the intersection cache.
            mIntersectionCache.Clear();
            // Both caches are cleared before the existence check, so a missing host or target
            // leaves them empty and mMissingEntity true.
            mIntersectingObjectsCache.Clear();

            if (!mHost.EntityExists || !mTarget.EntityExists)
            {
                mMissingEntity = true;
                mHalfWallIsOnlyIntersectingSurface = false;
                mIsTargetCrouching = false;
                return;
            }

            // Signal that we are getting new intersecting objects
            mMissingEntity = false;
            mHalfWallIsOnlyIntersectingSurface = false;

            // Recalculate the line
            mLOS.StartPoint = mHost.Entity.Collision.AttackBox.TransformedCenter;
            // The line starts at the host's attack box centre and ends at the target's bounding
            // box centre, both in world space, not at either entity's position.
            mLOS.EndPoint = mTarget.Entity.Collision.BoundingBox.TransformedCenter;
            mLOS.Refresh();

            if (mTarget.Entity is PlayerEntity)
            {
                mIsTargetCrouching = (mTarget.Entity as PlayerEntity).IsCrouching;
            }
            else
            {
                mIsTargetCrouching = false;
            }

            // Only surfaces and entities in partitions touching the camera viewport are tested, so
            // an obstruction off screen is not seen.
            List<Surface> surfaces = ManticoreEngine.GOM.FindAllSurfacesInIntersectingPartitions(ManticoreEngine.Camera.Viewport);
			bool solidSurfaceFound = false;
            bool headIsInWall = false;
            for (int i = 0; i < surfaces.Count; ++i)
            {
                // Only test for surfaces which are not seethrough.
                if (!surfaces[i].IsSeeThrough && surfaces[i].Intersects(mLOS))
                {
                    // Ignore test for head, if NINJA is entering from a DOOR, and not mid action.
                    if (!headIsInWall && HeadInWall(surfaces[i], mLOS.StartPoint, mLOS.EndPoint) &&
                        mHost.Entity.Facing != Manticore.Objects.BaseEntity.Direction.Center)
                    {
                        // Only the first surface holding the host's head is skipped; any later one
                        // still counts. Skipping does not apply while the host faces Center.
                        headIsInWall = true;
                        continue;
                    }

                    // Can see through objects which have a height smaller than half the grid cell size.
	                ObstructionType obj = surfaces[i].IsHalfHeight ? ObstructionType.HalfWall : ObstructionType.Wall;
                    if (obj == ObstructionType.Wall)
                    {
                        solidSurfaceFound = true;
                        // Once a full wall is found the half-wall-only flag stays false for the
                        // rest of this update, whatever order the surfaces come in.
                        mHalfWallIsOnlyIntersectingSurface = false;
                    }
                    else if (obj == ObstructionType.HalfWall && !solidSurfaceFound)
                    {
                        mHalfWallIsOnlyIntersectingSurface = true;
                    }

                    mIntersectionCache.Add(new IntersectionData(obj, EntityHandle.Empty, surfaces[i].InflatedBoundingBox));
                }
            }

            List<BaseEntity> objects = ManticoreEngine.GOM.FindAllEntitiesInIntersectingPartitions(ManticoreEngine.Camera.Viewport);
            for (int i = 0; i < objects.Count; ++i)
            {
                // Only test spawned objects.
                if (objects[i].SpawnType == EntityStubXML.SpawnType.INTERNAL ||
                    objects[i].Collision == null)
                    continue;

                // Don't test the HOST or the TARGET as an obstruction.
                if (objects[i].Handle.Entity == mHost.Entity || objects[i].Handle.Entity == mTarget.Entity)
                    continue;

                // Cheap rectangle test first; the exact line-against-attack-box test runs only
                // when the boxes overlap.
                if (mLOS.BoundingBox.BoundingBoxAsRect.Intersects(objects[i].BoundingBoxForParition))
                {
                    // The 2 boxes intersect, lets see if our line does...
                    if (Boxagon2D.Intersects(objects[i].Collision.AttackBox, mLOS))
                    {
                        // Objects carry a handle and no inflated box; surfaces carry a box and an
                        // empty handle.
                        IntersectionData obj = new IntersectionData(ObstructionType.Object, objects[i].Handle, null);
                        mIntersectionCache.Add(obj);
                        mIntersectingObjectsCache.Add(obj);
                    }
                }

            }

            // Set only after a full rebuild; the missing-entity return leaves the old parity, so
            // the next query rebuilds again.
            mUpdateParity = ManticoreEngine.GOM.UpdateParity;
        }

        #region NEW_PUBLIC_WHEEEE_LOS_INTERFACE
		/// <summary>
		/// True = Target Visible.  False = Target Obscured.
		/// </summary>
		/// <returns></returns>
        public bool CanSeeTarget()
        {
            UpdateLOSIfNeeded();

            // Any intersection at all, object or surface, counts as blocked here.
            bool invalid = (mMissingEntity == true || mIntersectionCache.Count != 0);
            bool halfWallLetsSightThrough = !DetermineHalfHeightObjBlocksSight();

            // Visible when nothing intersects, or when only half walls intersect and the target is
            // not a crouching one inside a half wall's inflated box.
            return !invalid || (invalid && halfWallLetsSightThrough != false && mHalfWallIsOnlyIntersectingSurface == true);
        }

         bool DetermineHalfHeightObjBlocksSight()
        {
            // Half walls hide only crouching targets, and only when the target position lies
            // inside an intersected half wall's inflated box.
            bool intersectsHalf = (mHalfWallIsOnlyIntersectingSurface && mIsTargetCrouching);
            if (intersectsHalf && TargetWithinSurfaceInflateRect() == true)
                return true;
            else
                return false;
        }

        private bool TargetWithinSurfaceInflateRect()
        {
            foreach (IntersectionData itSect in mIntersectionCache)
            {
                if (itSect.Obstruction == ObstructionType.HalfWall &&
                    itSect.InflatedBox != null &&
                    itSect.InflatedBox.Contains(mTarget.Entity.Position))
                {
                    return true;
                }
		    }
		    return false;
        }

        /// <summary>
        /// Now uses the difference in counts between Surfaces and Objects...
        /// </summary>
        /// <returns>returns true or false if we are obstructed by a Level (surface)</returns>
        public bool IsObstructedBySurface()
        {
            UpdateLOSIfNeeded();
            // Surface hits are whatever the cache holds beyond object hits, so this is true only
            // if at least one surface (full or half) was hit.
            return (mIntersectionCache.Count > 0 && mIntersectingObjectsCache.Count < mIntersectionCache.Count);
        }

        /// <summary>
        /// Checks all objects 
        /// </summary>
        /// <returns>returns true or false if we are obstructed by any Object</returns>
        public bool IsObstructedByObject()
        {
            UpdateLOSIfNeeded();
            return mIntersectingObjectsCache.Count > 0;
        }

        /// <summary>
        /// Given the matching EntityType, this function checks if any of the objects
        /// obstructing the line of sight is of that type.
        /// </summary>
        /// <param name="entityType"></param>
        /// <returns>true if the obstruction is by an entity of the given type, false otherwise</returns>
        public bool IsObstructedByObject(string entityType)
        {
            UpdateLOSIfNeeded();
            for (int i = 0; i < mIntersectingObjectsCache.Count; ++i)
            {
                // Handles cached this update may point at entities removed since, so existence is
                // checked before reading the type.
                if (mIntersectingObjectsCache[i].ObjectHandle.EntityExists)
                {
                    if (mIntersectingObjectsCache[i].ObjectHandle.Entity.EntityType.Equals(entityType))
                        return true;
                }
            }
            return false;
        }
        #endregion

        #region GETTER/SETTER_METHODS

        public EntityHandle Target { get { return mTarget; } set { mTarget = value; } }

        #region HELPER_METHODS
        /// <summary>
        /// Whether the host's current mount point (taken as the head) lies inside the surface. A
        /// line running upward or level with an angle in 0..180 does not count as head in wall.
        /// </summary>
        private bool HeadInWall(Surface surface, Vector2 start, Vector2 end)
        {
            Vector2 head = mHost.Entity.Sprite.AnimationControl.CurrentMountVector.Center + mHost.Entity.Position;
            bool headContained = surface.Contains(head);

            if (headContained)
            {
                float angle = VectorLib.FindAngleBetween(start, end);
                if ((start.Y >= end.Y) && (angle >= 0) && (angle <= 180))
                    return false;

                return true;
            }

            return false;
        }
        #endregion

        #endregion

    }

    /// <summary>
    /// What the line of sight intersects with: the kind of obstruction, the entity (for objects)
    /// and the inflated bounding box (for surfaces).
    /// </summary>
    public class IntersectionData
    {
        public LineOfSight.ObstructionType Obstruction;
        public EntityHandle ObjectHandle;
        public Boxagon2D InflatedBox;

        public IntersectionData(LineOfSight.ObstructionType obsType, EntityHandle entity, Boxagon2D inflatedBox)
        {
            Obstruction = obsType;
            ObjectHandle = entity;
            InflatedBox = inflatedBox;
        }
    }

}
