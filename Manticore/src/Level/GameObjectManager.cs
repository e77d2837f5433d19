/*
 * Owns the loaded level's spatial grid and drives each frame through a mode machine: Normal, or on
 * a level change FadeOut, then LoadData, then FadeIn, then Normal again. The level is cut into
 * cells of about 640 by 480, and the Add methods route each entity handle, tile, surface and
 * metadata region into every cell its box overlaps. In Normal mode the visible cells update their
 * entities on the calling thread while a background thread, fed through the shared mGTI record and
 * signalled through ThreadHandles, updates those cells' tiles. Query methods search the grid,
 * caching viewport results for one frame. DeferredInit must run before any fade and Initialize
 * before any update or add, since those use the fade entities and the grid.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using CoreData2D;
using System.IO;
using Microsoft.Xna.Framework.Graphics;
using Manticore.Objects;
using Manticore.Level;
using Manticore.Movement;
using Manticore.Graphics;
using System.Threading;

#endregion

namespace Manticore.Level
{
    public class GameObjectManager : ILevelObjectManager
    {
        #region Constants

        /// <summary>
        /// Cell size used both to count cells and to map coordinates to cells; the last column and
        /// row stretch or shrink to cover whatever is left of the level.
        /// </summary>
        public const int TargetPartitionWidth = 640;
        public const int TargetPartitionHeight = 480;

        /// <summary>
        /// Template name looked up in ManticoreEngine.ETL to build the fading block's sprite.
        /// </summary>
        private const string UIElementEntityName = "UI_set_a";
        /// <summary>
        /// Rate passed to the fading block's sprite for both directions of the fade.
        /// </summary>
        private const float FadingSpeed = 3.5f;

        #endregion

        #region Enumerations

        /// <summary>
        /// Modes run in the order Normal, FadeOut, LoadData, FadeIn, Normal; the GoTo methods only
        /// switch modes, and the Do methods do one frame of work.
        /// </summary>
        public enum UpdateMode { Normal, FadeOut, LoadData, FadeIn }

        #endregion

        #region Constructors

        public GameObjectManager()
        {
            mUpdateParity         = 0;
            mEnableDynamicCache   = false;
            mUpdateMode           = UpdateMode.Normal;
            // mGTI must exist with ThreadFinished already true before the thread starts, because
            // the thread reads it at once; this keeps the thread's inner loop idle until DoNormal
            // hands over a partition list, so it never reads the still-null VisiblePartitions.
            mGTI                  = new GameThreadInfo();
            mGTI.ThreadFinished   = true;
       
            mPlayers = new List<BaseEntity>(4);

            mMetaRegions = new Dictionary<string,MetadataRegion>(64);
            mCached_IntersectingEntities = new List<BaseEntity>(64);
            mCached_IntersectingSurfaces = new List<Surface>(128);
            mAlwaysUpdateList = new List<BaseEntity>(16);

            // The tile thread starts here and runs for the life of the object, spinning until
            // StopThreads ends it; as a background thread it never keeps the process alive.
            ThreadStart update_threaded = DoNormal_Threaded;
            mTileUpdateThread = new Thread(update_threaded);
            mTileUpdateThread.IsBackground = true;
            mTileUpdateThread.Start();

            ClearCachedQueries();
        }

        #endregion

        #region Initialize

        /// <summary>
        /// Needs ManticoreEngine.ETL to already hold the UI_set_a template. It must run before any
        /// fade, since the fade modes use mFadingBlock and mBG without null checks.
        /// </summary>
        public void DeferredInit()
        {
            // Global sprite path
            CoreData2D.PathSettings.GraphicsSpriteSheetsPath = @"Graphics/";
            CoreData2D.PathSettings.GraphicsSpriteSheetsPathWithContentRoot = System.IO.Path.Combine(@"Content/", @"Graphics/");

            // Set up the block thats used to fade in and out
            mFadingBlock = new BaseEntity("FadeBlock");
            // The block is built from a Clone of the template rather than from the library entry
            // itself.
            EntityStubXML xml = ManticoreEngine.ETL.Find(UIElementEntityName).Clone();
            mFadingBlock.Initialize(xml);
            mFadingBlock.CreateSprite(xml.AnimationList);
            mFadingBlock.Sprite.PlayAnimation("Black");
            mFadingBlock.UseCustomSpriteSize = true;
            mFadingBlock.IgnorePartitionCulling = true;

            // Default simple BG that's used during level loads
            mBG = new SimpleTextureEntity();
        }

        /// <summary>
        /// Example: a 1500 by 900 level gives 1500 / 640 = 2 columns and 900 / 480 = 1 row, and
        /// BuildPartitionMatrix stretches the last column and row to fill the rest.
        /// </summary>
        public virtual void Initialize(int levelWidth, int levelHeight)
        {
            mLevelWidth = levelWidth;
            mLevelHeight = levelHeight;
            // With no current level, the next ChangeLevel loads straight away instead of fading
            // out.
            mCurrentLevel = null;

            mPartitionColumns = mLevelWidth / TargetPartitionWidth;
            mPartitionRows    = mLevelHeight / TargetPartitionHeight;

            // A level narrower or shorter than one cell still gets one cell, which
            // BuildPartitionMatrix sizes to the whole level.
            if (mPartitionColumns == 0)
                mPartitionColumns = 1;

            if (mPartitionRows == 0)
                mPartitionRows = 1;

            BuildPartitionMatrix();
            mCBGController = new CompositeBackgroundController();
        }

        /// <summary>
        /// The matrix is indexed [column, row], and every lookup in this class uses that order.
        /// </summary>
        protected void BuildPartitionMatrix()
        {
            mPartitionMatrix = new LevelPartition[mPartitionColumns, mPartitionRows];

            int width  = GameObjectManager.TargetPartitionWidth;
            int height = GameObjectManager.TargetPartitionHeight;

            for (int r = 0; r < mPartitionRows; r++)
            {
                for (int c = 0; c < mPartitionColumns; c++)
                {
                    int posX = c * width;
                    int posY = r * height;
                    int zoneHeight = height;
                    int zoneWidth = width;

                    // Example: with width 1500 and 2 columns, column 1 starts at x = 640 and gets
                    // width 1500 - 640 = 860. With width 300 and a forced single column, that
                    // column gets width 300.
                    if (c == mPartitionColumns - 1)
                        zoneWidth = mLevelWidth - posX;

                    if (r == mPartitionRows - 1)
                        zoneHeight = mLevelHeight - posY;

                    Rectangle zoneRect = new Rectangle(posX, posY, zoneWidth, zoneHeight);
                    mPartitionMatrix[c, r] = new LevelPartition(zoneRect, this);
                }
            }
        }

        #endregion

        #region Update/Draw

        /// <summary>
        /// Exactly one mode's work runs per call. LoadData finishes a whole level load inside one
        /// call and then switches to FadeIn.
        /// </summary>
        public void Update(GameTime gameTime, Rectangle viewport)
        {
            switch (mUpdateMode)
            {
                case UpdateMode.Normal:
                    DoNormal(gameTime, viewport);
                    break;
                case UpdateMode.FadeOut:
                    DoFadeOut(gameTime, viewport);
                    break;
                case UpdateMode.FadeIn:
                    DoFadeIn(gameTime, viewport);
                    break;
                case UpdateMode.LoadData:
                    DoLoadData(gameTime);
                    break;
            }
        }

        /// <summary>
        /// Called at the end of every Normal update, after the visible cells and the always-update
        /// list have been updated, and before this frame's cached queries are cleared.
        /// </summary>
        protected virtual void Extension_PostPartitionUpdate(GameTime gameTime)
        {
        }

        /// <summary>
        /// Called during a level change after the always-update list has been emptied and the
        /// players' entities collected, but before the old level is cleared. Entities the override
        /// adds to the always-update list are carried into the new level.
        /// </summary>
        protected virtual void Extension_SaveEntitiesForNextLevel()
        {
        }
        /// <summary>
        /// Called from LoadLevel once the new level has loaded successfully, before its load script
        /// can run.
        /// </summary>
        protected virtual void Extension_PostDataLoad()
        {
        }

        /// <summary>
        /// Called after players are placed at the spawn region, but before their associated
        /// entities go back into the grid and before the load script runs.
        /// </summary>
        protected virtual void Extension_PostPlayersSpawned()
        {
        }

        #endregion

        #region Normal Mode

        private void GoToNormal()
        { 
            mUpdateMode = UpdateMode.Normal;
        }

        private void DoNormal(GameTime gameTime, Rectangle viewport)
        {
            // Reset comes before ThreadFinished is set to false, so the tile thread's Set for this
            // frame cannot be erased by a later Reset; a waiter on the handle blocks until this
            // frame's tiles are done.
            ThreadHandles[0].Reset();

            List<LevelPartition> partitions = FindIntersectingPartitions(viewport);
            mGTI.VisiblePartitions = partitions;
            mGTI.GameTime = gameTime;
            // Clearing this flag is what releases the tile thread, so the partition list and
            // GameTime must be stored first.
            mGTI.ThreadFinished = false;

            // The controller is null after ClearAll until Initialize makes a new one.
            if (mCBGController != null)
                mCBGController.ManualUpdate(gameTime, viewport);

            // Update the entities within each partition
            for (int i = 0; i < partitions.Count; i++)
                partitions[i].Update(gameTime);

            //Update the stuff that's alway updating
            for (int i = 0; i < mAlwaysUpdateList.Count; i++)
            {
                BaseEntity entity = mAlwaysUpdateList[i];
                // An entity whose UpdateParity already equals the manager's value is skipped, so
                // anything stamped with the same value this pass is not updated twice; entities
                // marked for deletion are skipped too.
                if (entity != null && entity.UpdateParity != mUpdateParity && !entity.MarkedForDeletion)
                {
                    entity.Update(gameTime);
                    entity.UpdateParity = mUpdateParity;
                }
            }

            Extension_PostPartitionUpdate(gameTime);
            // Cached viewport queries last only until the end of this frame's update.
            ClearCachedQueries();
        }

        /// <summary>
        /// Runs for the life of the manager: each time DoNormal clears ThreadFinished, it updates
        /// the tiles of that frame's visible cells while the main thread updates their entities.
        /// </summary>
        private void DoNormal_Threaded()
        {
            mTileUpdateThread.SetProcessorAffinity(3);
         
            // The outer loop polls without sleeping and ends only after StopThreads sets the
            // volatile flag.
            while (!mStopThreads)
            {
                while (!mGTI.ThreadFinished)
                {
                    for (int i = 0; i < mGTI.VisiblePartitions.Count; i++)
                        mGTI.VisiblePartitions[i].UpdateTiles(mGTI.GameTime);

                    // The flag is set before the handle is signalled, so a thread woken by the
                    // handle sees AllThreadsFinished as true.
                    mGTI.ThreadFinished = true;
                    ThreadHandles[0].Set();
                }
            }
        }

        #endregion

        #region FadeOut Mode

        /// <summary>
        /// The screen under the fade is a frozen copy of the last rendered frame: the frame buffer
        /// without the HUD becomes mBG, and the renderer stops updating its target.
        /// </summary>
        private void GoToFadeOut()
        {
            mUpdateMode = UpdateMode.FadeOut;
            mFadingBlock.Position = ManticoreEngine.Camera.LocationF;
            mBG.SetTexture(ManticoreEngine.Renderer.FrameBufferNoHUD);

            ManticoreEngine.Renderer.DoRenderTheTarget = false;
            ManticoreEngine.Renderer.DoNotUpdateRenderTarget = true;

            // Starting at alpha 0 and fading in makes the black block go from clear to opaque.
            mFadingBlock.Sprite.Alpha = 0;
            mFadingBlock.Sprite.FadeIn(FadingSpeed);
        }

        /// <summary>
        /// The level itself is not updated during fade-out; only the block moves with the camera
        /// and advances its fade.
        /// </summary>
        private void DoFadeOut(GameTime gameTime, Rectangle viewport)
        {
            // Make sure that the fading block is the right size to cover the whole screen
            mFadingBlock.OverrideSpriteHeight = viewport.Height + 32;
            // The 32-pixel margin keeps the block covering the view edges while the camera moves.
            mFadingBlock.OverrideSpriteWidth = viewport.Width + 32;
            mFadingBlock.Position = ManticoreEngine.Camera.LocationF;
            mBG.Position = ManticoreEngine.Camera.LocationF;

            // Update the fading block as it fades
            mFadingBlock.Update(gameTime);

            // Once it's completely faded, goto loaddata mode
            if (mFadingBlock.Sprite.Alpha == 1)
                GoToLoadData();

            // Add the fade block to the HUD so we get a nice smooth fade over the BG and FG under it
            ManticoreEngine.Renderer.DisplayList.AddObject(mBG, DisplayList.Layer.HUD);
            ManticoreEngine.Renderer.DisplayList.AddObject(mFadingBlock, DisplayList.Layer.HUD);
        }

        #endregion

        #region LoadData Mode

        private void GoToLoadData()
        {
            mUpdateMode = UpdateMode.LoadData;
        }

        /// <summary>
        /// The previous level's player entities and any entities saved by the subclass survive the
        /// load; everything else goes with ClearAll in LoadLevel. gameTime is null when ChangeLevel
        /// calls this directly for the first level.
        /// </summary>
        private void DoLoadData(GameTime gameTime)
        {
            // Before Initialize there is no grid, so the fading block is not updated.
            if (mPartitionMatrix != null)
            {
                mFadingBlock.Position = ManticoreEngine.Camera.LocationF;
                mFadingBlock.Update(gameTime);
            }

            List<BaseEntity> playerEntities = new List<BaseEntity>();
            // The list is emptied first, so only what Extension_SaveEntitiesForNextLevel adds is
            // kept.
            mAlwaysUpdateList.Clear();

            // Remove players and their stuff from the level
            if (mPlayers != null)
            {
                for (int i = 0; i < mPlayers.Count; i++)
                {
                    // Player entities are gathered before LoadLevel empties the entity manager,
                    // then re-added to the new level's cells after the players spawn.
                    playerEntities.AddRange(mPlayers[i].GetAssociatedEntities());
                }
            }

            // Save off any entities we want to save off. This also sets the always updating list.
            Extension_SaveEntitiesForNextLevel();

            // Load the level; ClearAll empties the always updating list, so it is restored after
            List<BaseEntity> savedAlwaysUpdate = new List<BaseEntity>(mAlwaysUpdateList);
            // The load script is deferred here with false and run below, after the players and
            // their entities are back in the level.
            LoadLevel(mNextLevelXML, mNextSpawnName, false);
            for (int i = 0; i < savedAlwaysUpdate.Count; i++)
                AddToAlwaysActiveList(savedAlwaysUpdate[i]);

            // Spawn the players for this level
            SpawnPlayers(mNextSpawnName, mNextSpawnDirection);

            // The always-update entries were restored right after LoadLevel, so the override sees
            // them in place.
            Extension_PostPlayersSpawned();

            // Add the players' entities back into the level
            for (int i = 0; i < playerEntities.Count; i++)
                AddEntityToPartitions(playerEntities[i]);

            // Execute the level's load script
            if (!String.IsNullOrEmpty(mLoadScript))
            {
                ManticoreEngine.Logger.LogMessage("Executing Level Load Script");
                ManticoreEngine.GlobalScriptProcessor.LoadScript(mLoadScript, false, null, null);
            }

            // The mode switches first so the block is opaque when it is drawn below, keeping the
            // screen black through the load frame.
            GoToFadeIn();
            ManticoreEngine.Renderer.DisplayList.AddObject(mFadingBlock, DisplayList.Layer.HUD);
        }

        #endregion

        #region FadeIn Mode

        /// <summary>
        /// Rendering to the target is turned back on, so the live level shows through as the block
        /// fades to clear.
        /// </summary>
        private void GoToFadeIn()
        {
            mUpdateMode              = UpdateMode.FadeIn;
            mFadingBlock.Position    = ManticoreEngine.Camera.LocationF;
            mFadingBlock.Sprite.Alpha = 1;
            mFadingBlock.Sprite.FadeOut(FadingSpeed);

            ManticoreEngine.Renderer.DoRenderTheTarget = true;
            ManticoreEngine.Renderer.DoNotUpdateRenderTarget = false;
        }

        /// <summary>
        /// Unlike fade-out, the level runs every fade-in frame through DoNormal, including the
        /// frame that switches back to Normal.
        /// </summary>
        private void DoFadeIn(GameTime gameTime, Rectangle viewport)
        {
            // Make sure that the fading block is the right size to cover the whole screen
            mFadingBlock.OverrideSpriteHeight = viewport.Height + 32;
            mFadingBlock.OverrideSpriteWidth = viewport.Width + 32;
            mFadingBlock.Position = ManticoreEngine.Camera.LocationF;
            mBG.Position = ManticoreEngine.Camera.LocationF;

            // Update the fading block as it fades
            mFadingBlock.Update(gameTime);

            // Once it's completely faded, goto normal mode
            if (mFadingBlock.Sprite.Alpha == 0)
                GoToNormal();

            // Update the level this frame
            DoNormal(gameTime, viewport);

            // Add the fade block to the HUD so we get a nice smooth fade over the BG and FG under it
            ManticoreEngine.Renderer.DisplayList.AddObject(mFadingBlock, DisplayList.Layer.HUD);
        }

        #endregion

        #region AlwaysUpdateList

        /// <summary>
        /// Entities here update every Normal frame whether or not their cell is visible; adding one
        /// twice has no effect.
        /// </summary>
        public void AddToAlwaysActiveList(BaseEntity entity)
        {
            if (!mAlwaysUpdateList.Contains(entity))
                mAlwaysUpdateList.Add(entity);
        }

        /// <summary>
        /// Removing an entity that is not in the list does nothing.
        /// </summary>
        public void RemoveFromAlwaysActiveList(BaseEntity entity)
        {
            mAlwaysUpdateList.Remove(entity);
        }

        public void RemoveAllFromAlwaysActiveList()
        {
            mAlwaysUpdateList.Clear();
        }

        #endregion

        #region Add/Remove

        /// <summary>
        /// The entity is registered with the EntityManager first so that its Handle is valid before
        /// the cells store it. Cells hold only the handle.
        /// </summary>
        public void AddEntityToPartitions(BaseEntity entity)
        {
            ManticoreEngine.EntityManager.AddEntity(entity);
       
            List<LevelPartition> partitions = FindIntersectingPartitions(entity.BoundingBoxForParition);
            if (partitions != null)
            {
                for (int i = 0; i < partitions.Count; i++)
                    partitions[i].AddEntity(entity.Handle);
            }
            else
            {
                // A null cell list undoes the registration above, so the entity is not left in the
                // manager without a cell.
                ManticoreEngine.Logger.LogWarning("Can't add entity into the void; removing entity: " + entity.Name);
                ManticoreEngine.EntityManager.RemoveEntity(entity.Handle.EntityId);
            }
        }

        /// <summary>
        /// Surfaces and metadata are stored by reference in each overlapping cell; if no cell list
        /// comes back, nothing is stored.
        /// </summary>
        public void AddSurfaceToPartitions(Surface surface)
        {
            List<LevelPartition> partitions = FindIntersectingPartitions(surface.BoundingBoxForParition);
            if (partitions != null)
            {
                for (int i = 0; i < partitions.Count; i++)
                    partitions[i].AddSurface(surface);
            }
        }

        public void AddMetadataToPartitions(MetadataRegion region)
        {
            List<LevelPartition> partitions = FindIntersectingPartitions(region.ZoneRect);
            if (partitions != null)
            {
                for (int i = 0; i < partitions.Count; i++)
                    partitions[i].AddMetadata(region);
            }
        }

        public void AddTileToPartitions(Tile tile)
        {
            List<LevelPartition> partitions = FindIntersectingPartitions(tile.BoundingBoxForParition);
            if (partitions != null)
            {
                for (int i = 0; i < partitions.Count; i++)
                    partitions[i].AddTile(tile);
            }
        }

        /// <summary>
        /// The entity is cleaned up and dropped from this frame's cached entity list, so later
        /// queries this frame do not return it. Cells keep only handles, which the queries test
        /// with EntityExists or GetEntity, so the cells are not cleaned here.
        /// </summary>
        public void RemoveEntity(BaseEntity entity)
        {
            entity.Cleanup();
            PurgeFromEntityCache(entity);
            ManticoreEngine.EntityManager.RemoveEntity(entity.EntityId);
        }

        /// <summary>
        /// Needs the controller made by Initialize; ClearAll sets it to null.
        /// </summary>
        public void SetBackground(CompositeBackground cbg)
        {
            mCBGController.SetCBG(cbg);
        }

        /// <summary>
        /// Empties the cells, the metadata, the always-update list, the caches and the entity
        /// manager, but leaves mPlayers and the grid shape untouched.
        /// </summary>
        public void ClearAll()
        {
            ManticoreEngine.GlobalScriptProcessor.FlushProcessors();

            // With the controller null, DoNormal skips the background update.
            mCBGController = null;

            if (mPartitionMatrix != null)
            {
                // foreach over a two-dimensional array visits every cell.
                foreach (LevelPartition partition in mPartitionMatrix)
                {
                    partition.Clear();
                }
            }

            mAlwaysUpdateList.Clear();
            mMetaRegions.Clear();
            ClearCachedQueries();

            ManticoreEngine.EntityManager.Clear();
        }

        /// <summary>
        /// Ends the tile thread's loop (Thread.Abort does not exist on this runtime).
        /// </summary>
        public void StopThreads()
        {
            // The tile thread checks this only between passes, so a pass already running finishes
            // first.
            mStopThreads = true;
        }

        #endregion

        #region Searching

        /// <summary>
        /// Removes the entity from the list that the cached entity query returns, which affects
        /// later callers in the same frame.
        /// </summary>
        public void PurgeFromEntityCache(BaseEntity entity)
        {
            mCached_IntersectingEntities.Remove(entity);
        }

        public void ClearCachedQueries()
        {
            mCached_IntersectingSurfaces.Clear();
            mCached_IntersectingEntities.Clear();
        }

        /// <summary>
        /// Looks the entity up by name through the entity manager's indexer.
        /// </summary>
        public BaseEntity FindEntity(string name)
        {
            return ManticoreEngine.EntityManager[name];
        }

        /// <summary>
        /// When DynamicCache is on and a non-empty result is cached, that list is returned and the
        /// viewport argument is ignored; an empty result is never reused. Callers receive the cache
        /// list itself, not a copy.
        /// </summary>
        public List<Surface> FindAllSurfacesInIntersectingPartitions(Rectangle viewport)
        {
            if (mEnableDynamicCache && mCached_IntersectingSurfaces.Count > 0)
                return mCached_IntersectingSurfaces;

            List<LevelPartition> partitions = FindIntersectingPartitions(viewport);
            List<Surface> surfaces = new List<Surface>(9);

            for (int i = 0; i < partitions.Count; i++)
            {
                for (int j = 0; j < partitions[i].Surfaces.Count; j++)
                {
                    // A surface that spans several cells is stored in each of them, so Contains
                    // keeps only the first copy.
                    if (!surfaces.Contains(partitions[i].Surfaces[j]))
                        surfaces.Add(partitions[i].Surfaces[j]);
                }
            }

            mCached_IntersectingSurfaces = surfaces;
            return mCached_IntersectingSurfaces;
        }

        /// <summary>
        /// Searches only the cells the given entity is already in. Unlike the viewport queries, it
        /// does not remove duplicates, so an entity that shares two of those cells is listed twice.
        /// </summary>
        public List<BaseEntity> FindEntitiesByTypeNear(BaseEntity entity, EntityStubXML.SpawnType targetType)
        {
            List<LevelPartition> partitionsNearTheEntity = entity.ParentPartitions;
            List<BaseEntity> entities = new List<BaseEntity>(32);

            for (int i = 0; i < partitionsNearTheEntity.Count; i++)
            {
                for (int j = 0; j < partitionsNearTheEntity[i].Entities.Count; j++)
                {
                    // Handles whose entity has gone are skipped.
                    if (partitionsNearTheEntity[i].Entities[j].EntityExists)
                    {
                        if (partitionsNearTheEntity[i].Entities[j].Entity.SpawnType == targetType)
                            entities.Add(partitionsNearTheEntity[i].Entities[j].Entity);
                    }
                }    
            }

            return entities;
        }

        /// <summary>
        /// Matches by runtime type, so subclasses of T are included.
        /// </summary>
        public List<T> FindEntitiesByTypeNear<T>(BaseEntity entity) where T : BaseEntity
        {
            List<LevelPartition> partitionsNearTheEntity = entity.ParentPartitions;
            List<T> entities = new List<T>(32);

            for (int i = 0; i < partitionsNearTheEntity.Count; i++)
            {
                for (int j = 0; j < partitionsNearTheEntity[i].Entities.Count; j++)
                {
                    if (partitionsNearTheEntity[i].Entities[j].EntityExists)
                    {
                        if (partitionsNearTheEntity[i].Entities[j].Entity is T)
                            entities.Add(partitionsNearTheEntity[i].Entities[j].Entity as T);
                    }
                }
            }

            return entities;
        }

        /// <summary>
        /// Same search as above, but over the cells that overlap a rectangle instead of an entity's
        /// cells.
        /// </summary>
        public List<BaseEntity> FindEntitiesByTypeNear(Rectangle region, EntityStubXML.SpawnType targetType)
        {
            List<LevelPartition> partitionsNear = FindIntersectingPartitions(region);
            List<BaseEntity> entities = new List<BaseEntity>(32);

            for (int i = 0; i < partitionsNear.Count; i++)
            {
                for (int j = 0; j < partitionsNear[i].Entities.Count; j++)
                {
                    if (partitionsNear[i].Entities[j].EntityExists)
                    {
                        if (partitionsNear[i].Entities[j].Entity.SpawnType == targetType)
                            entities.Add(partitionsNear[i].Entities[j].Entity);
                    }
                }
            }

            return entities;
        }

        /// <summary>
        /// Only regions that are neither InfoNode nor WayPointNode are stored in mMetaRegions, so
        /// those two kinds are never found here.
        /// </summary>
        public MetadataRegion FindRegion(string regionName)
        {
            if (mMetaRegions.ContainsKey(regionName))
                return mMetaRegions[regionName];
            else
                return null;
        }

        public List<MetadataRegion> FindRegionsByType(MetadataRegion.RegionType type)
        {
            List<MetadataRegion> list = new List<MetadataRegion>();

            foreach (KeyValuePair<string, MetadataRegion> meta in mMetaRegions)
            {
                if (meta.Value.Type == type)
                    list.Add(meta.Value);
            }

            return list;
        }

        /// <summary>
        /// Same caching rules as the surface query; GetEntity gives null for handles whose entity
        /// has gone, and those are skipped.
        /// </summary>
        public List<BaseEntity> FindAllEntitiesInIntersectingPartitions(Rectangle viewport)
        {
            if (mEnableDynamicCache && mCached_IntersectingEntities.Count > 0)
                return mCached_IntersectingEntities;

            List<LevelPartition> partitions = FindIntersectingPartitions(viewport);
            List<BaseEntity> entities = new List<BaseEntity>(32);

            for (int i = 0; i < partitions.Count; i++)
            {
                for (int j = 0; j < partitions[i].Entities.Count; j++)
                {
                    BaseEntity entity = partitions[i].Entities[j].GetEntity();
                    if (entity != null)
                    {
                        if (!entities.Contains(entity))
                            entities.Add(entity);
                    }
                }
            }

            mCached_IntersectingEntities = entities;
            return mCached_IntersectingEntities;
        }

        /// <summary>
        /// Example: box (700, 500, 100, 100) starts at column 700 / 640 = 1 and row 500 / 480 = 1,
        /// then tests every cell from there to the grid's end with Intersects. A box whose edge
        /// only touches a cell's edge is not counted, because Rectangle.Intersects needs an
        /// overlap.
        /// </summary>
        public List<LevelPartition> FindIntersectingPartitions(Rectangle boundingBox)
        {
            int maxColumns = mPartitionMatrix.GetLength(0);
            int maxRows = mPartitionMatrix.GetLength(1);

            // Negative corners are moved, not trimmed: a box at X = -100 with width 200 is tested
            // as 0 to 200 instead of 0 to 100.
            if (boundingBox.X < 0)
                boundingBox.X = 0;

            if (boundingBox.Y < 0)
                boundingBox.Y = 0;

            int columnStart = boundingBox.X / GameObjectManager.TargetPartitionWidth;
            int rowStart    = boundingBox.Y / GameObjectManager.TargetPartitionHeight;

            if (columnStart < 0 || rowStart < 0)
                return null;

            // A box that starts past the level still tests the last column or row, so it can match
            // cells whose area it does not overlap only if Intersects allows it.
            if (columnStart >= maxColumns)
                columnStart = maxColumns - 1;

            if (rowStart >= maxRows)
                rowStart = maxRows - 1;

            List<LevelPartition> partitions = new List<LevelPartition>(9);

            // The scan runs to the end of the grid rather than stopping at the box's far edge;
            // Intersects filters the cells.
            for (int r = rowStart; r < maxRows; r++)
            {
                for (int c = columnStart; c < maxColumns; c++)
                {
                    Rectangle zone = mPartitionMatrix[c, r].Zone;
                    if (boundingBox.Intersects(zone))
                        partitions.Add(mPartitionMatrix[c, r]);
                }
            }

            return partitions;
        }

        /// <summary>
        /// Points on the far edge, x equal to the level width, are accepted and go to the last
        /// column or row. Width per column is the target width, matching the zone layout. Points
        /// outside the level give null.
        /// </summary>
        public LevelPartition FindContainingPartitionAtPoint(int x, int y)
        {
            if (x < 0 || y < 0 || x > mLevelWidth || y > mLevelHeight)
                return null;

            int widthpercolumn = GameObjectManager.TargetPartitionWidth;
            int heightperrow   = GameObjectManager.TargetPartitionHeight;

            int column   = x / widthpercolumn;
            int row      = y / heightperrow;

            // Example with width 1500 and two columns: x = 1400 gives 1400 / 640 = 2, which is
            // past the matrix, so it is clamped to column 1; x = 1500 is also clamped to column 1.
            if (x > (mPartitionColumns - 1) * widthpercolumn)
                column = mPartitionColumns - 1;

            if (y > (mPartitionRows - 1) * heightperrow)
                row = mPartitionRows - 1;
            
            return mPartitionMatrix[column, row];
        }

        #endregion

        #region Level Loads

        /// <summary>
        /// Always starts from an empty level through ClearAll. Level files are read from
        /// Content/World/.
        /// </summary>
        protected void LoadLevel(string levelXmlFile, string spawnArea, bool executeLoadScript)
        {
            ClearAll();
            mNextSpawnName = spawnArea;
            mLevelFile = levelXmlFile;

            mCurrentLevel = Level.Load(Path.Combine(@"Content/World/", levelXmlFile), this);

            if (mCurrentLevel != null)
            {
                // The per-frame query caches are turned on through the engine's global manager
                // once a level is loaded.
                ManticoreEngine.GOM.DynamicCache = true;
                mLoadScript = mCurrentLevel.LoadScript;
                Extension_PostDataLoad();

                if (executeLoadScript && !String.IsNullOrEmpty(mLoadScript))
                {
                    ManticoreEngine.Logger.LogMessage("Executing Level Load Script");
                    ManticoreEngine.GlobalScriptProcessor.LoadScript(mLoadScript, false, null, null);
                }
            }
            else
                throw new NPException("Failed to load level: " + levelXmlFile);
        }

        /// <summary>
        /// Reloads the current file at the last spawn name and runs the load script at once; it
        /// does not spawn the players again.
        /// </summary>
        public void ReloadLevel()
        {
            LoadLevel(mLevelFile, mNextSpawnName, true);
        }

        /// <summary>
        /// With a level already loaded, the change runs over later Update calls; the first level
        /// loads inside this call, with a null GameTime.
        /// </summary>
        public void ChangeLevel(string levelXmlFile, string spawnRegion, BaseEntity.Direction facing)
        {
            ManticoreEngine.Logger.LogMessage("Changing level to: " + levelXmlFile);
            mNextLevelXML = levelXmlFile;
            mNextSpawnName = spawnRegion;
            mNextSpawnDirection = facing;

            if (mCurrentLevel != null)
                GoToFadeOut();
            else
                DoLoadData(null);
        }

        /// <summary>
        /// Example: a spawn region of (100, 200, 50, 40) puts every player at its center, (125,
        /// 220). An unknown region only logs an error and leaves the players where they were.
        /// </summary>
        public void SpawnPlayers(string spawnRegion, BaseEntity.Direction facingDir)
        {
            ManticoreEngine.Logger.LogMessage(String.Format("Spawning players at {0} facing {1}", spawnRegion, facingDir.ToString()));
            MetadataRegion region = FindRegion(spawnRegion);

            if (region != null)
            {
                Vector2 spawnPos = new Vector2(region.ZoneRect.Center.X, region.ZoneRect.Center.Y);

                for (int i = 0; i < mPlayers.Count; i++)
                {
                    // Old cells are dropped before the position changes, so the partition box and
                    // the parent cells are rebuilt from the spawn point.
                    mPlayers[i].ParentPartitions.Clear();
                    mPlayers[i].Position = spawnPos;
                    mPlayers[i].Facing = facingDir;
                    mPlayers[i].UpdatePartitionBoundingBox();
                    mPlayers[i].Collision.BoundingBox.Position = spawnPos;

                    // After ClearAll the entity manager is empty, so players loaded through a
                    // level change are registered again; players still present only refresh their
                    // cells.
                    if (!mPlayers[i].Handle.EntityExists)
                        ManticoreEngine.EntityManager.AddEntity(mPlayers[i]);
                    else
                        mPlayers[i].UpdateParentPartitions();
                }
            }
            else
            {
                ManticoreEngine.Logger.LogError(String.Format("Could not spawn at spawn point: {0} because it doesn't exist", spawnRegion));
            }
        }

        #endregion

        #region Level Loads

        /// <summary>
        /// Must run before any InfoNode or WayPointNode region reaches AddMetadata, which writes
        /// into mGraphManager.
        /// </summary>
        public virtual void StartingMetadataLoad(int levelWidth, int levelHeight)
        {
            mGraphManager = new GraphManager(levelWidth, levelHeight);
        }

        /// <summary>
        /// Runs once all metadata has been added, so the neighborhood sees every waypoint and
        /// impassable cell.
        /// </summary>
        public virtual void DoneLoadingMetadata()
        {
            mGraphManager.GenerateNeighborhood();
        }

        #endregion

        #region Searching By Type

        public List<T> FindAllEntitiesByType<T>() where T : BaseEntity
        {
            return ManticoreEngine.EntityManager.GetEntitiesByType<T>();
        }

        #endregion

        #region Level Callbacks

        /// <summary>
        /// Only the entity manager is emptied; the cells, the metadata and the players stay.
        /// </summary>
        public virtual void Reset()
        {
            ManticoreEngine.EntityManager.Clear();
        }

        /// <summary>
        /// A player already in the list is left as it is; a new one starts with no cells and is
        /// placed by SpawnPlayers.
        /// </summary>
        public virtual void AddPlayer(BaseEntity player)
        {
            if (!mPlayers.Contains(player))
            {
                player.ParentPartitions.Clear();
                mPlayers.Add(player);
            }
        }

        /// <summary>
        /// Fills the stub in from its ETL template and then returns null; overrides are expected to
        /// create the entity itself. A type missing from the ETL throws.
        /// </summary>
        public virtual BaseEntity AddEntity(EntityStubXML entityStub)
        {
            EntityStubXML etl = ManticoreEngine.ETL.Find(entityStub.EntityType);
            if (etl != null)
            {
                // Copy out the properties from the etl and replace what's in the stub
                if (entityStub.UseDefaultProperties)
                {
                    if (etl != null)
                        entityStub.Properties = etl.Properties.Clone();
                    else
                        ManticoreEngine.Logger.LogWarning("Could not find property table for entity in ETL: " + entityStub.EntityType);
                }
                else
                {
                    // If any defaults from the ETL aren't in the level, copy down the defaults
                    for (int i = 0; i < etl.Properties.Table_XML.Length; i++)
                    {
                        // Only template properties the level leaves out are copied, so values set
                        // in the level win.
                        if (!entityStub.Properties.ContainsProperty(etl.Properties.Table_XML[i].Name))
                        {
                            TableData etldata = etl.Properties.Table_XML[i];
                            entityStub.Properties[etldata.Name] = new TableData(etldata);
                        }
                    }
                }

                // Copy over the animation list...
                entityStub.AnimationList = etl.AnimationList;

                // The etl is pretty authoritative on DEFINITIONS
                if (etl.EntitySpawnType != EntityStubXML.SpawnType.Player && etl.DST != null)
                    entityStub.DST = etl.DST.Clone();
                else
                    entityStub.DST = null;
            }
            else
                throw new NPException(String.Format("Couldn't add the entity: {0} because it does not exist in the template library", entityStub.Name));

            // The base version always returns null after preparing the stub.
            return null;
        }

        /// <summary>
        /// InfoNode regions mark an impassable cell by region name, WayPointNode regions become
        /// waypoints, and only the other kinds are stored by name and placed in the grid.
        /// </summary>
        public virtual void AddMetadata(MetadataRegion region)
        {
            if (region.Type == MetadataRegion.RegionType.InfoNode)
            {
                mGraphManager.SetImpassableCell(region.RegionName);
            }
            else if (region.Type == MetadataRegion.RegionType.WayPointNode)
            {
                mGraphManager.AddWaypoint(region);
            }
            else
            {
                // With duplicate names, the first region keeps the name in the dictionary, but
                // every one is still added to the cells.
                if (!mMetaRegions.ContainsKey(region.RegionName))
                    mMetaRegions.Add(region.RegionName, region);

                AddMetadataToPartitions(region);
            }
        }

        public virtual void AddTile(Tile tile)
        {
            AddTileToPartitions(tile);
        }

        public virtual void AddSurface(Surface surface)
        {
            AddSurfaceToPartitions(surface);
        }

        #endregion

        #region Properties

        public LevelPartition[,] PartitionMatrix
        {
            get { return mPartitionMatrix; }
        }

        public Level CurrentLevel
        {
            get { return mCurrentLevel; }
        }

        /// <summary>
        /// Compared with each always-update entity's parity in DoNormal to avoid updating it twice.
        /// </summary>
        public short UpdateParity
        {
            get { return mUpdateParity; }
            set { mUpdateParity = value; }
        }

        public bool DynamicCache 
        {
            get { return mEnableDynamicCache; }
            set { mEnableDynamicCache = value; }
        }

        /// <summary>
        /// Returns the live list, not a copy.
        /// </summary>
        public List<BaseEntity> Players
        {
            get { return mPlayers; }
        }

        public GraphManager GraphManager
        {
            get { return mGraphManager; }
        }

        public string NextSpawnName
        {
            get { return mNextSpawnName; }
            set { mNextSpawnName = value; }
        }

        public string LevelFile 
        {
            get { return mLevelFile; }
            set { mLevelFile = value; }
        }

        /// <summary>
        /// True between frames once the tile thread has finished its pass.
        /// </summary>
        public bool AllThreadsFinished
        {
            get { return mGTI.ThreadFinished; }
        }

        #endregion

        #region Members

        /// <summary>
        /// Static, so every instance shares these handles; entry 0 is reset by DoNormal and set by
        /// the tile thread.
        /// </summary>
        public static ManualResetEvent[] ThreadHandles = new ManualResetEvent[] { new ManualResetEvent(false) };
        private UpdateMode mUpdateMode;

        // Fade mode members
        private SimpleTextureEntity mBG;
        private BaseEntity mFadingBlock;

        // Next level members
        private string mNextLevelXML;
        /// <summary>
        /// Also read by ReloadLevel as the spawn name of the current level.
        /// </summary>
        private string mNextSpawnName;
        private BaseEntity.Direction mNextSpawnDirection;

        protected CompositeBackgroundController mCBGController;
        protected LevelPartition[,] mPartitionMatrix;
        protected Dictionary<string, MetadataRegion> mMetaRegions;
        protected List<BaseEntity> mPlayers;
        protected List<BaseEntity> mAlwaysUpdateList;
        protected int mLevelWidth;
        protected int mLevelHeight;
        protected int mPartitionColumns;
        protected int mPartitionRows;
        protected Thread mTileUpdateThread;
        protected volatile bool mStopThreads;
        /// <summary>
        /// Written by the main thread in DoNormal and read by the tile thread; ThreadFinished is
        /// the handoff flag between the two.
        /// </summary>
        protected GameThreadInfo mGTI;

        // Cached members
        private List<Surface>       mCached_IntersectingSurfaces;
        /// <summary>
        /// Filled by the viewport queries and emptied at the end of each Normal update and in
        /// ClearAll.
        /// </summary>
        private List<BaseEntity> mCached_IntersectingEntities;

        protected Level mCurrentLevel;
        protected bool mEnableDynamicCache;

        protected GraphManager mGraphManager;

        /// <summary>
        /// Compared with each entity's UpdateParity; set from outside through the UpdateParity
        /// property.
        /// </summary>
        protected short mUpdateParity;

        protected string mLevelFile;
        protected string mLoadScript;
        #endregion
    }
}
