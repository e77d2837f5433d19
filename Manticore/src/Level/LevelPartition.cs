/*
 * Represents one rectangular zone of a level and holds the entities, tiles, surfaces and metadata
 * regions that lie in it. AddEntity adds an entity and records this partition on the entity.
 * Update runs each live entity once per manager pass, using an update-parity value shared with the
 * GameObjectManager, so an entity listed in several partitions is updated and queued for drawing
 * only once. Removals requested during Update go to a separate list and are applied at its end, so
 * the entity list never shrinks while it is being walked. In top-down engine mode, entities can be
 * sorted by the bottom edge of their partition bounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Manticore.Objects;

namespace Manticore.Level
{
    public class LevelPartition
    {
        public enum SortMode
        {
            NoSort,
            VerticalAscending,
            VerticalDescending,
        }

        /// <summary>
        /// One comparer of each kind is shared by all partitions and is made once in the static
        /// constructor, so sorting creates no comparer per call.
        /// </summary>
        private static VerticalSorterASC VerticalSorterASC;
        private static VerticalSorterDES VerticalSorterDES;

        /// <summary>
        /// Starts as NoSort, the enum's first value; the constructor only ever changes it to
        /// VerticalAscending.
        /// </summary>
        private SortMode mSortMode;
        private Rectangle mPartitionBox;
        
        private List<EntityHandle> mEntities;
        private List<EntityHandle> mEntitiesToRemove;
        
        private List<Tile> mTiles;
        private List<Surface> mSurfaces;
        private List<MetadataRegion> mRegions;

        private GameObjectManager mManager;

        public Rectangle Zone
        {
            get { return mPartitionBox; }
        }

        public List<EntityHandle> Entities
        {
            get { return mEntities; }
        }

        public List<Surface> Surfaces
        {
            get { return mSurfaces; }
        }

        public List<Tile> Tiles
        {
            get { return mTiles; }
        }

        public List<MetadataRegion> Metadata
        {
            get { return mRegions; }
        }
        

        static LevelPartition()
        {
            VerticalSorterASC = new VerticalSorterASC();
            VerticalSorterDES = new VerticalSorterDES();
        }

        public LevelPartition(Rectangle zone, GameObjectManager partitionManager)
        {
            mPartitionBox = zone;

            // Capacities come from engine-wide limits; they only presize the lists and do not cap
            // how many items can be added.
            mEntities = new List<EntityHandle>(Globals.LevelPartitionEntityLimit);
            mEntitiesToRemove = new List<EntityHandle>(16);
            mSurfaces = new List<Surface>(Globals.LevelPartitionSurfaceLimit);
            mTiles = new List<Tile>(Globals.LevelPartitionEntityLimit);
            mRegions = new List<MetadataRegion>(32);

            mManager = partitionManager;

            // Only top-down mode gets vertical sorting; in any other mode mSortMode stays NoSort
            // and SortEntities does nothing.
            if (ManticoreEngine.CurrentEngineMode == ManticoreEngine.EngineBehaviorTemplate.TopDown)
            {
                mSortMode = SortMode.VerticalAscending;
            }
        }

        public bool Intersects(Rectangle box)
        {
            return mPartitionBox.Intersects(box);
        }

        public void ClearEntities()
        {
            mEntities.Clear();
        }

        public void ClearSurfaces()
        {
            mSurfaces.Clear();
        }

        public void ClearTiles()
        {
            mTiles.Clear();
        }

        /// <summary>
        /// Metadata regions and handles still queued for removal are left in place.
        /// </summary>
        public void Clear()
        {
            ClearEntities();
            ClearSurfaces();
            ClearTiles();
        }

        /// <summary>
        /// A handle whose entity no longer exists is ignored. The Contains check keeps each handle
        /// in the list at most once, but AddParentPartition runs again even when the handle was
        /// already present.
        /// </summary>
        public void AddEntity(EntityHandle handle)
        {
            if (handle.EntityExists)
            {
                if (!mEntities.Contains(handle))
                {
                    mEntities.Add(handle);
                }
                handle.GetEntity().AddParentPartition(this);
            }
        }

        /// <summary>
        /// Only queues the handle; it leaves mEntities at the next PurgeOldEntities call, which
        /// Update makes at its end.
        /// </summary>
        public void RemoveEntity(EntityHandle handle)
        {
            mEntitiesToRemove.Add(handle);
        }

        public void AddMetadata(MetadataRegion data)
        {
            mRegions.Add(data);
        }

        public void AddSurface(Surface surface)
        {
            mSurfaces.Add(surface);
        }

        public void RemoveSurface(Surface surface)
        {
            mSurfaces.Remove(surface);
        }

        public void AddTile(Tile tile)
        {
            mTiles.Add(tile);
        }

        public void RemoveTile(Tile tile)
        {
            mTiles.Remove(tile);
        }

        /// <summary>
        /// With ascending order, entities whose bounds have bottoms of 40, 10 and 25 end up ordered
        /// 10, 25, 40; descending gives 40, 25, 10.
        /// </summary>
        public void SortEntities()
        {
            if (mSortMode == SortMode.VerticalAscending)
            {
                mEntities.Sort(VerticalSorterASC);
            }
            else if (mSortMode == SortMode.VerticalDescending)
            {
                mEntities.Sort(VerticalSorterDES);
            }
        }

        public void Update(GameTime gameTime)
        {
            for (int i = 0; i < mEntities.Count; ++i)
            {
                EntityHandle handle = mEntities[i];
                BaseEntity entity = handle.GetEntity();

                if (entity != null)
                {
                    // If an entity has its MFD flag, then remove it from this partition
                    if (entity.MarkedForDeletion)
                    {
                        // Removal is deferred so that index i stays valid for the rest of this
                        // loop.
                        RemoveEntity(handle);
                    }
                    else
                    {
                        // If another partition has already updated this entity in the current
                        // pass, its parity equals the manager's and it is skipped. Setting the
                        // parity after Update marks it as done. Entities flagged NoGOMUpdate are
                        // neither updated nor sent to the display list here.
                        if (entity.NoGOMUpdate == false && entity.UpdateParity != mManager.UpdateParity)
                        {
                            entity.Update(gameTime);
                            entity.UpdateParity = mManager.UpdateParity;
                            ManticoreEngine.Renderer.DisplayList.AddObject(entity, entity.RenderLayer);
                        }
                    }
                }
            }

            PurgeOldEntities();
        }

        /// <summary>
        /// Uses the same parity scheme as Update, but no tile is removed here and no purge runs.
        /// </summary>
        public void UpdateTiles(GameTime gameTime)
        {
            for (int i = 0; i < mTiles.Count; ++i)
            {
                Tile tile = mTiles[i];

                if (mManager.UpdateParity != tile.UpdateParity)
                {
                    if (tile.NoGOMUpdate == false)
                    {
                        tile.Update(gameTime);
                        tile.UpdateParity = mManager.UpdateParity;
                        ManticoreEngine.Renderer.DisplayList.AddObject(tile, tile.RenderLayer);
                    }
                }
            }
        }

        /// <summary>
        /// List.Remove drops only the first occurrence of a handle and ignores handles not in the
        /// list, so queuing the same handle twice does no harm.
        /// </summary>
        protected void PurgeOldEntities()
        {
            for (int i = 0; i < mEntitiesToRemove.Count; ++i)
            {
                EntityHandle eh = mEntitiesToRemove[i];
                mEntities.Remove(eh);
            }

            mEntitiesToRemove.Clear();
        }
    }

    /// <summary>
    /// Orders handles by the Bottom of each entity's BoundingBoxForParition, smallest first.
    /// </summary>
    class VerticalSorterASC : IComparer<EntityHandle>
    {
        #region IComparer<EntityHandle> Members

        public int Compare(EntityHandle x, EntityHandle y)
        {
            // A pair in which either entity no longer exists compares as equal, so such handles
            // get no ordering relative to the others.
            if (!x.EntityExists || !y.EntityExists)
            {
                return 0;
            }else
            {
                float xval;
                float yval;

                xval = x.Entity.BoundingBoxForParition.Bottom;
                yval = y.Entity.BoundingBoxForParition.Bottom;

                if (xval < yval)
                    return -1;
                if (xval > yval)
                    return 1;

                return 0;
            }
        }

        #endregion
    }

    /// <summary>
    /// Same as VerticalSorterASC with the results reversed, so the entity with the largest bottom
    /// comes first.
    /// </summary>
    class VerticalSorterDES : IComparer<EntityHandle>
    {
        #region IComparer<EntityHandle> Members

        public int Compare(EntityHandle x, EntityHandle y)
        {
            if (!x.EntityExists || !y.EntityExists)
            {
                return 0;
            }else
            {
                float xval;
                float yval;

                xval = x.Entity.BoundingBoxForParition.Bottom;
                yval = y.Entity.BoundingBoxForParition.Bottom;

                if (xval < yval)
                    return 1;
                if (xval > yval)
                    return -1;

                return 0;
            }
        }

        #endregion
    }
}
