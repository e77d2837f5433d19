namespace Manticore
{
    using System;

    /// <summary>
    /// Globals contain some of the reused variables through the game
    /// </summary>
    public static class Globals
    {
        #region Public Globals

        /// <summary>
        /// This does not directly set the limit of entities in the game.
        /// This is the size of each of the binary fields generated to 
        /// describe the entities linked and unlinked to a preset.
        /// Each preset is allocated two of these fields, logged as an 
        /// INTEGER array (4 byte.)
        /// 
        /// This must be a multiple of 128, and should be 
        /// at the lowest 3x the expected max entity size. 
        /// Leaving room for movement between partitions
        /// and some volatility in the future.
        /// 
        /// For example, if the maximum amount of entities is estimated
        /// to be 342 entities, a better setting would be 1024 making room
        /// for entities to move beyond the 342 expected size in the worst
        /// case scenario of all all additions and non/deletions.
        /// </summary>
        internal const int MaxEntityDictionarySize = 4092;

        /// <summary>
        /// The size of the display list in the scene manager.
        /// 
        /// The display list will iterate from 0 to this number each cycle
        /// to determine what entities to display in the paint cycle.
        /// 
        /// This size is the limit of the number of objects that can exist
        /// in the scene at the same time.
        /// </summary>
        internal const int DisplayListSize = 1024;

        /// <summary>
        /// The amount in the X and Y axis that the boxagon will be
        /// increased by when moved by a character.
        /// </summary>
        public const int BoxagonInflation = 1 * 64;

        /// <summary>
        /// The maximum size of an entity box when added to a box partition.
        /// This is the initial creation only, this can and will grow if the 
        /// collection is exceeded.
        /// </summary>
        internal static int EntityPartitionCapacity = 4;

        /// <summary>
        /// The maximum amount of entities that can exist in a single partition.
        /// 
        /// This should be as close to the highest expected no-destruction
        /// of the game contents to reduce assignments when new map pieces
        /// are loaded.
        /// 
        /// Streaming will fill in all game pieces to this limit from the
        /// adaption of the streaming algorithm.
        /// </summary>
        internal static int LevelPartitionEntityLimit = 128;

        /// <summary>
        /// The maximum amount of surfaces that can exist in a single partition.
        /// 
        /// This should be as close to the highest expected no-destruction
        /// of the game contents to reduce assignments when new map pieces
        /// are loaded.
        /// 
        /// Streaming will fill in all game pieces to this limit from the
        /// adaption of the streaming algorithm.
        /// </summary>
        internal static int LevelPartitionSurfaceLimit = 64;

        /// <summary>
        /// The master cell size measured in X and Y axis pixels.
        /// 
        /// All devices registered on the partition matrix should be of a 
        /// greater or equal size.
        /// </summary>
        public static int CellSize = 32;

        /// <summary>
        /// The global randome object
        /// </summary>
        internal static Random Rand = new Random(Environment.TickCount);

        #endregion
    }
}
