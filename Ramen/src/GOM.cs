/*
 * Extends the engine's game object manager with game-specific hooks. After each partition update
 * it advances the sound map. After level data loads it records which world and level were loaded
 * and resets sound and alert state. After players spawn it centres the camera on the primary
 * player. Entities read from level stubs become monsters, items or generic level objects; each is
 * added to the spatial partitions and then given its state machine. The manager owns the sound map
 * and exposes it so other code can post sound events into it.
 */
using System;
using System.Collections.Generic;
using Manticore.Level;
using Manticore.Objects;
using Ramen.Objects;
using Microsoft.Xna.Framework;
using Ramen.Objects.System;
using Ramen.Objects.System.Tasks;
using Ramen.Objects.System.Commands;
using Manticore;
using System.IO;

namespace Ramen
{
    public class GOM : GameObjectManager
    {
        /// <summary>
        /// Created once per manager and cleared, not replaced, on each level load, so the object
        /// returned by VirtualSoundMapper stays the same across levels.
        /// </summary>
        private VirtualSoundMap mSoundMapManager;

        public GOM()
        {
            mSoundMapManager = new VirtualSoundMap();
        }

        /// <summary>
        /// Runs after the partitions update each frame, so sound events are tested against the
        /// on-screen entities of the current frame.
        /// </summary>
        protected override void Extension_PostPartitionUpdate(GameTime gameTime)
        {
            mSoundMapManager.Update(gameTime);
        }

        protected override void Extension_PostDataLoad()
        {
            // Level bookkeeping is skipped when no world is selected; the sound and alert resets
            // below still run either way.
            if (GameSession.Instance().GetPrimarySession().SelectedWorldInfo != null)
            {
                this.SetGlobalLevelIndex();
                // SetSelectedLevel is passed the current level even when SetGlobalLevelIndex found
                // no table listing it.
                GameSession.Instance().GetPrimarySession().SelectedWorldInfo.SetSelectedLevel(mCurrentLevel);
            }

            // Sound events and bubbles from the previous level are dropped, so no monster hears a
            // noise made before the load.
            mSoundMapManager.Clear();
            ManticoreEngine.Sound.Reset();
            
            // The alert flag is only reset when a script has already declared it; it is not
            // created here.
            if (ManticoreEngine.GlobalRunSpace.VariableExists("$g_IsInAlert"))
            { 
                ManticoreEngine.GlobalRunSpace["$g_IsInAlert"].IntegerValue = 0;
            }
        }

        protected override void Extension_PostPlayersSpawned()
        {
            // The camera focuses on the primary session's player before its position is recomputed
            // from the new centre.
            ManticoreEngine.Camera.FocusOn(GameSession.Instance().GetPrimarySession().Player.Handle,true);
            ManticoreEngine.Camera.UpdatePositionBasedOnCenter();

            // Each spawned player starts the level from a reset state.
            foreach (PlayerEntity ent in mPlayers)
            {
                ent.ResetState();
            }
        }

        /// <summary>
        /// Looks up the level table that lists the current level. Regular worlds are searched first
        /// and tutorial worlds only if none match, so a level file listed in both resolves to the
        /// regular world.
        /// </summary>
        private void SetGlobalLevelIndex()
        {
            WorldInfo worldParam;
            LevelTableXML table = GetCurrentWorldLevelTableXML(out worldParam, GameSession.Instance().WorldList.Worlds);
            if (table == null)
            {
                table = GetCurrentWorldLevelTableXML(out worldParam, GameSession.Instance().TutorialWorldList.Worlds);
            }
            if (table != null)
            {
                int stateDataIndex = table.GetLevelIndex(mCurrentLevel.LevelFile);
                // The table index is zero-based and the global is one-based, so the first listed
                // level, index 0, is stored as 1. If neither list contains the level, none of
                // these globals change.
                Globals.LastLevelLoaded = stateDataIndex + 1;
                Globals.LastWorldLoaded = worldParam.WorldName;
                // ChangeLevel and LoadLevel name levels of the world being played.
                ManticoreEngine.LevelTable = table;
            }
        }

        /// <summary>
        /// Loads each world's level table from Content/World/ under the title container and returns
        /// the first table that lists the current level file, reporting its WorldInfo through
        /// worldParam. Tables that fail to load are skipped. If nothing matches, it returns null
        /// and sets worldParam to null.
        /// </summary>
        private LevelTableXML GetCurrentWorldLevelTableXML(out WorldInfo worldParam, List<WorldInfo> worldToSearch)
        {
            String contentLocation = Path.Combine(GameSession.Instance().TitleContainerLocation, "Content/World/");
            foreach (WorldInfo world in worldToSearch)
            {
                String worldPath = Path.Combine(contentLocation, world.WorldPath);
                LevelTableXML table = LevelTableXML.Load(worldPath);
                if (table != null)
                {
                    if (table.ContainsLevelByFileName(mCurrentLevel.LevelFile))
                    {
                        worldParam = world;
                        return table;
                    }
                }
            }
            worldParam = null;
            return null;
        }

        private LevelObjectEntity CreateLevelObject(EntityStubXML entityStub)
        {
            LevelObjectEntity entity = new LevelObjectEntity(entityStub.Name);
            entity.Initialize(entityStub);
            return entity;
        }

        private ItemEntity CreateItemObject(EntityStubXML entityStub)
        {
            // Only stubs carrying an ItemLink property become items; any other stub yields null,
            // which AddEntity returns without touching the partitions.
            if (entityStub.Properties.ContainsProperty("ItemLink"))
            {
                //object properties can be whatever we want
                ItemEntity entity = new ItemEntity(entityStub.Name);
                entity.Initialize(entityStub);
                return entity;
            }

            return null;
        }

        private ActorEntity CreateMonster(EntityStubXML entityStub)
        {
            //object properties can be whatever we want
            ActorEntity entity = new ActorEntity(entityStub.Name);
            entity.Initialize(entityStub);
            return entity;
        }

        /// <summary>
        /// Registers the stub with the base lists first, then builds the concrete entity for its
        /// spawn type. The entity is added to the partitions, and only then is its state machine
        /// initialised from the stub. Any spawn type other than Monster or Item becomes a generic
        /// level object.
        /// </summary>
        public override Manticore.Objects.BaseEntity AddEntity(EntityStubXML entityStub)
        {
            //add it to all owned entity lists
            base.AddEntity(entityStub);

            BaseEntity ent = null;
            switch (entityStub.EntitySpawnType)
            {
                case global::Manticore.Level.EntityStubXML.SpawnType.Monster:
                {
                    ActorEntity mon = CreateMonster(entityStub);
                    ent = mon;
                    base.AddEntityToPartitions(mon);
                    mon.InitializeDSM(entityStub);
                } break;

                case global::Manticore.Level.EntityStubXML.SpawnType.Item:
                {
                    ItemEntity item = CreateItemObject(entityStub);
                    ent = item;
                    if (item != null)
                    {
                        base.AddEntityToPartitions(item);
                        item.InitializeDSM(entityStub);
                    }
                }break;

                default:
                {
                    //generic level object
                    LevelObjectEntity lvlObj = CreateLevelObject(entityStub);
                    ent = lvlObj;
                    base.AddEntityToPartitions(lvlObj);
                    lvlObj.InitializeDSM(entityStub);
                }break;
            }

            return ent;
        }

        public VirtualSoundMap VirtualSoundMapper { get { return mSoundMapManager; } }
    }
}
