namespace Manticore
{
    using System.Collections.Generic;
    using Manticore.Level;
    using Microsoft.Xna.Framework;

    /// <summary>
    /// Defines information to be passed between the main and game thread.
    /// </summary>
    public class GameThreadInfo
    {
        /// <summary>
        /// The current GameTime. This can conflict if it is set before the game
        /// thread intall it has had the interval rebuilt by the proper cycle.
        /// </summary>
        public GameTime GameTime;

        /// <summary>
        /// The completion flag will be set by the thread to break sync.
        /// </summary>
        public bool ThreadFinished = false;

        /// <summary>
        /// The visible partitions are the partitions that the main thread SceneManager is
        /// tracking and requests to be sent back to the main thread.
        /// </summary>
        public List<LevelPartition> VisiblePartitions;
    }
}
