using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Manticore.Objects;
using Manticore.Physics;
using Manticore.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;

namespace Manticore.Level
{
    #region Structs
    /// <summary>
    /// This pairs a neighbor node id with the node ids leading to it.
    /// </summary>
    public struct ComputedPath
    {
        public int NeighborId;
        public int[] Path;
    }
    #endregion

    #region Interfaces

    /// <summary>
    /// A LevelObjectManager is a management class for all object in the game. Levels use it to
    /// add, update, and organize their data. We can change out the implementation of this interface
    /// to create editor mode or get a For Game manager, which might change how objects are added
    /// from entity stubs.
    /// </summary>
    public interface ILevelObjectManager
    {
        /// <summary>
        /// Reset all objects to initial state.
        /// </summary>
        void Reset();

        /// <summary>
        /// Return the list of players
        /// </summary>
        List<BaseEntity> Players { get; }

        /// <summary>
        /// Turn an entity stub into a true object.
        /// </summary>
        BaseEntity AddEntity(EntityStubXML entityStub);

        /// <summary>
        /// Add a collidable tile.
        /// </summary>
        void AddTile(Tile tile);

        /// <summary>
        /// Add a surface for pathing.
        /// </summary>
        void AddSurface(Surface surface);

        /// <summary>
        /// Add a metadata collection region
        /// </summary>
        void AddMetadata(MetadataRegion region);

        /// <summary>
        /// Modifies the background A set of sprite based animations (multilevel scrolling) that span an entire screen.
        /// </summary>
        void SetBackground(CompositeBackground cbg);

        /// <summary>
        /// This is called before metadata regions are added, with the level size in pixels or tiles
        /// as the caller defines, and DoneLoadingMetadata is called after the last one.
        /// </summary>
        void StartingMetadataLoad(int levelWidth, int levelHeight);
        void DoneLoadingMetadata();
    }
    #endregion
}
