using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using CoreData2D;
using Manticore.Level;
using Manticore.Physics; 

namespace Manticore.Objects
{
    /// <summary>
    /// A named rectangle in a level that can run scripts when entities enter or leave it, or serve
    /// as a spawn, transition or pathfinding node, depending on its type.
    /// </summary>
    public class MetadataRegion
    {
        #region Nested Types

        public enum Function
        {
            /// <summary>
            /// Has no effect on world, can just be checked for in code
            /// </summary>
            Passive = 0,

            /// <summary>
            /// TriggerZone ONLY -- Is Triggered on Players Only
            /// </summary>
            TriggerOnPlayer = 1,
            
            /// <summary>
            /// TriggerZone ONLY -- Is Triggered on Monsters Only
            /// </summary>
            TriggerOnMonster = 2,

            /// <summary>
            /// TriggerZone ONLY -- Is Triggered on Players or Monsters Only
            /// </summary>
            TriggerOnPlayerOrMonster = 3,

            /// <summary>
            /// TriggerZone ONLY -- Is Triggered on NPCs Only
            /// </summary>
            TriggerOnNPC = 4,

            /// <summary>
            /// TriggerZone ONLY -- Is Triggered on Players or NPCs Only
            /// </summary>
            TriggerOnPlayerOrNPC = 5,

            /// <summary>
            /// TriggerZone ONLY -- Is Triggered on all Actor types
            /// </summary>
            TriggerOnActor = 6,

            /// <summary>
            /// TriggerZone ONLY -- Is Triggered on any entity
            /// </summary>
            TriggerOnObject = 7
        } 

        public enum RegionType
        {
            /// <summary>
            /// Will usually have an arguement (so we know what to run) and
            /// an OnExit Argument (so we know what to run when all entities have left the region).
            /// </summary>
            TriggerZone,

            /// <summary>
            /// Will usually have two qualifiers.  A qualification integer, which tells
            /// how many monsters can spawn from this zone at any one time, and an
            /// argument that is what to spawn from this zone (must be valid);
            /// </summary>
            SpawnZone,

            /// <summary>
            /// These type of zones will, without warning, flip a level transition for the player.  They will
            /// have an Arg0 that is the name of the level to transition to, and an Arg1 that is the name of the
            /// spawn zone to spawn at in the new level.  Arg2 is optional, and denotes which direction the player
            /// should initially be facing when spawned. 
            /// </summary>
            TransitionZone,

            /// <summary>
            /// Info nodes are used as guideposts for the pathfinding engine and do not have and 'Function' to
            /// speak of, but should have a value set that denotes all other 'InfoNode' types it is connected to.
            /// Pathfinders should traverse the info node graph with this key. 
            /// </summary>
            InfoNode,

            /// <summary>
            /// These are just like Info nodes but have an associated Metadata region that helps the AI Pathfinders 
            /// get from place to place.  They are populated when the AIController (or wrapper) computes
            /// its pathfinding directions and are reset asynchronously.  No not rely on these data to exist at all
            /// </summary>
            WayPointNode
        }

        #endregion

        #region Constants

        /// <summary>
        /// The prefix for the neighbour list of an info node.
        /// </summary>
        private const string InfoNode_Arg_NeighborPrefix = "NODES=";
        #endregion

        #region Constructors

        /// <summary>
        /// Default Constructor
        /// </summary>
        public MetadataRegion()
        {
            // A new region starts untriggered; the other fields stay at their defaults until
            // Initialize is called.
            ResetTriggered();
        }

        /// <summary>
        /// Initializes the Metadata region from a Level XML object
        /// </summary>
        /// <param name="regionXML"></param>
        public void Initialize(MetadataRegionXML regionXML)
        {
            mZoneRect = regionXML.ZoneRect;

            // Center of rect
            mNodePoint = new Vector2(mZoneRect.Center.X, mZoneRect.Center.Y);

            mType = regionXML.Type;
            mRegionName = regionXML.Name;
            mFunction = regionXML.RegionFunction;
            mArg0 = regionXML.Arg0;
            mArg1 = regionXML.Arg1;

            // Initialize creates a new list, so calling it again drops every entity that was
            // tracked before.
            mOverlappingEntities = new List<EntityHandle>(8);

            mEnabled = regionXML.Enabled;

            mWaypointId = regionXML.WaypointId;

            mPreComputedPathToNeighbors = new Dictionary<int, int[]>();

            // Paths are only kept for waypoint regions; -1 means the region is not a waypoint and
            // the dictionary stays empty.
            if (mWaypointId != -1)
            {
                for (int i = 0; i < regionXML.NeighborPaths.Count; i++)
                {
                    // If a neighbour id appears twice, only its first path is kept, so Add never
                    // throws on a duplicate key.
                    if (!mPreComputedPathToNeighbors.ContainsKey(regionXML.NeighborPaths[i].NeighborId))
                    {
                        mPreComputedPathToNeighbors.Add(regionXML.NeighborPaths[i].NeighborId, regionXML.NeighborPaths[i].Path);
                    }
                }
            }
        }

        #endregion

        #region Triggered Flag

        /// <summary>
        /// Untriggers a region (if needed)
        /// </summary>
        public void ResetTriggered()
        {
            mTriggered = false;
        }

        #endregion

        #region Intersection Predicate

        /// <summary>
        /// Detects a intersection with an entity and sees if
        /// we should trigger
        /// </summary>
        /// <param name="entity"></param>
        public void DetectIntersectionWith(BaseEntity entity)
        {
            // Call out to physics engine to do the actual detection of the collision, we just worry about handling it.
            if (mEnabled && entity.Collision != null && entity.Collision.BoundingBox != null)
            {
                // Entities with no collision or no bounding box are skipped entirely; they can
                // never enter or leave a region.
                if (mZoneRect.Intersects(entity.Collision.BoundingBox.BoundingBoxAsRect))
                {
                    // See if we should trigger for each entity type
                    if (this.Type == RegionType.TriggerZone)
                    {
                        // Passive and any unlisted function fall through to the default case and
                        // never set the trigger.
                        switch (mFunction)
                        {
                            case Function.TriggerOnPlayer:
                                if (entity.SpawnType == EntityStubXML.SpawnType.Player)
                                    mTriggered = true;
                                break;
                            case Function.TriggerOnPlayerOrMonster:
                                if (entity.SpawnType == EntityStubXML.SpawnType.Player || entity.SpawnType == EntityStubXML.SpawnType.Monster)
                                    mTriggered = true;
                                break;
                            case Function.TriggerOnPlayerOrNPC:
                                if (entity.SpawnType == EntityStubXML.SpawnType.Player || entity.SpawnType == EntityStubXML.SpawnType.NPC)
                                    mTriggered = true;
                                break;
                            case Function.TriggerOnMonster:
                                if (entity.SpawnType == EntityStubXML.SpawnType.Monster)
                                    mTriggered = true;
                                break;
                            case Function.TriggerOnNPC:
                                if (entity.SpawnType == EntityStubXML.SpawnType.NPC)
                                    mTriggered = true;
                                break;
                            case Function.TriggerOnActor:
                                if (entity.SpawnType == EntityStubXML.SpawnType.Player || entity.SpawnType == EntityStubXML.SpawnType.Monster || entity.SpawnType == EntityStubXML.SpawnType.NPC)
                                    mTriggered = true;
                                break;
                            // TriggerOnObject fires for every entity whatever its spawn type.
                            case Function.TriggerOnObject:
                                mTriggered = true;
                                break;
                            default:
                                break;
                        }
                    }
                    else if (this.Type == RegionType.TransitionZone)
                    {
                        // A transition zone triggers on any overlapping entity, whatever its
                        // function.
                        mTriggered = true;
                    }

                    // See if we qualify for a On-Enter Trigger
                    if (mTriggered)
                    {
                        if (AddOverlappingEntity(entity.Handle) && mOverlappingEntities.Count == 1)
                        {
                            ExecuteOnEnterTrigger();
                        }
                        mTriggered = false;
                    }
                    
                }
                else
                {
                    // Only entities that are in the overlap list can fire on-exit, so entities
                    // that were skipped on entry never cause an exit script.
                    if (RemoveOverlappingEntity(entity.Handle))
                    {
                        // On-exit fires only once the last tracked entity has left.
                        if (mOverlappingEntities.Count == 0)
                        {
                            ExecuteOnExitTrigger();
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Adds an overlapping entity.  If the entity is not in the internal list, it will be added and
        /// TRUE will be returned.  If the enity already exists, nothing will happen and FALSE will be returned
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        private bool AddOverlappingEntity(EntityHandle handle)
        {
            if (!mOverlappingEntities.Contains(handle))
            {
                mOverlappingEntities.Add(handle);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Removes an overlapping entity.  If the entity is in the internal list, it will be removed and
        /// TRUE will be returned.  If the enity does not exist, nothing will happen and FALSE will be returned
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        private bool RemoveOverlappingEntity(EntityHandle handle)
        {
            if (mOverlappingEntities.Contains(handle))
            {
                mOverlappingEntities.Remove(handle);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Execute the 'OnExit' trigger in the region
        /// </summary>
        public void ExecuteOnExitTrigger()
        {
            // Arg1 holds the on-exit script. The flag is cleared so the next entry has to qualify
            // again.
            ManticoreEngine.GlobalScriptProcessor.LoadScript(mArg1, false, null, null);
            mTriggered = false; 
        }

        /// <summary>
        /// Executes the 'OnEnter' trigger in the region
        /// </summary>
        public void ExecuteOnEnterTrigger()
        {
            // Arg0 holds the on-enter script. The flag is cleared right after the script is
            // loaded, so it only lives for the frame of entry.
            ManticoreEngine.GlobalScriptProcessor.LoadScript(mArg0, false, null, null);
            mTriggered = false;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the zone rectangle of the region
        /// </summary>
        public Rectangle ZoneRect
        {
            get { return mZoneRect; }
        }

        /// <summary>
        /// Gets or sets the node position that represents the center of the region
        /// </summary>
        public Vector2 NodePoint
        {
            get { return mNodePoint; }
            set { mNodePoint = value; }
        }

        /// <summary>
        /// Gets or sets the type of the given region
        /// </summary>
        public RegionType Type
        {
            get { return mType; }
            set { mType = value; }
        }

        /// <summary>
        /// Gets the name of this MetadataRegion
        /// </summary>
        public string RegionName
        {
            get { return mRegionName; }
        }

        /// <summary>
        /// Gets the Function attached to this region
        /// </summary>
        public Function RegionFunction
        {
            get { return mFunction; }
        }

        /// <summary>
        /// Gets or sets whether or not this region is active
        /// </summary>
        public bool Enabled
        {
            get { return mEnabled; }
            set { mEnabled = value; }
        }

        /// <summary>
        /// An 'OnEnterTrigger' script
        /// </summary>
        public string Arg0
        {
            get { return mArg0; }
        }

        /// <summary>
        /// Gets or sets the waypoint id of this region (-1 if it is not a waypoint)
        /// </summary>
        public int WaypointId
        {
            get { return mWaypointId; }
            set { mWaypointId = value; }
        }

        /// <summary>
        /// Get the precomputed paths to neighboring waypoints if this
        /// is a waypoint. Will be empty if it is not a waypoint, or if it had
        /// no valid paths to its neighboring waypoints
        /// </summary>
        public Dictionary<int, int[]> PreComputedPathToNeighbors
        {
            get { return mPreComputedPathToNeighbors; }
            set { mPreComputedPathToNeighbors = value; }
        }

        #endregion

        #region Private Data Members
        private Rectangle mZoneRect;
        private Vector2 mNodePoint;
        private RegionType mType;
        private string mRegionName;
        private Function mFunction;

        /// <summary>
        /// Metadata regions can have an argument, which is dependent on the type
        /// </summary>
        private string mArg0;

        /// <summary>
        /// Metadata regions can have an argument, which is dependent on the type
        /// </summary>
        private string mArg1;

        /// <summary>
        /// Cache of reachable ways from this waypoint, key is the waypoint ID
        /// </summary>
        private Dictionary<int,int[]> mPreComputedPathToNeighbors;
       
        private bool mTriggered;
        private bool mEnabled;
        private int mWaypointId;

        /// <summary>
        /// Handles of entities counted as inside the region, with no duplicates; it is what decides
        /// when enter and exit fire.
        /// </summary>
        private List<EntityHandle> mOverlappingEntities;

        #endregion
    }
}
