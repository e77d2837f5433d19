/*
 * Records one level's progress (star count, locked and beaten flags, number, name and path) as a
 * plain mutable object. The public constructor and the parameterless Instance give a locked,
 * unbeaten level 1 with no stars. Instance(numStars, levelLocked) derives the beaten flag from the
 * star count. Clone copies every field into a separate object.
 */
namespace Ramen.Objects
{
    public class LevelStatus
    {
        public LevelStatus()
        {
            mNumMiniStars = 0;
            mLevelLocked = true;
            mLevelBeat = false;

            mLevelNumber = 1;
        }

        /// <summary>
        /// The level counts as beaten only at exactly 5 stars; 4 or 6 leave LevelBeat false.
        /// LevelNumber is not set here and stays 0, and the name and path stay null.
        /// </summary>
        private LevelStatus(int numStars, bool levelLocked)
        {
            mNumMiniStars = numStars;

            if (numStars == 5)
                mLevelBeat = true;
            else
                mLevelBeat = false;

            mLevelLocked = levelLocked;
        }

        /// <summary>
        /// Starts from the default constructor and then overwrites all six fields, so later changes
        /// to the copy leave this object untouched. The name and path strings are shared
        /// references.
        /// </summary>
        public LevelStatus Clone()
        {
            LevelStatus stats = new LevelStatus();
            stats.LevelBeat = this.LevelBeat;
            stats.LevelLocked = this.LevelLocked;
            stats.LevelName = this.LevelName;
            stats.LevelNumber = this.LevelNumber;
            stats.LevelPath = this.LevelPath;
            stats.NumMiniStars = this.NumMiniStars;

            return stats;
        }

        public static LevelStatus Instance(int numStars, bool levelLocked)
        {
            return new LevelStatus(numStars, levelLocked);
        }

        public static LevelStatus Instance()
        {
            return new LevelStatus();
        }

        private int mNumMiniStars;
        private bool mLevelLocked;
        private bool mLevelBeat;
        private int mLevelNumber;
        private string mLevelName;
        private string mLevelPath;

        #region Properties

        public bool LevelBeat
        {
            get { return mLevelBeat; }
            set { mLevelBeat = value; }
        }

        public bool LevelLocked
        {
            get { return mLevelLocked; }
            set { mLevelLocked = value; }
        }

        public int LevelNumber
        {
            get { return mLevelNumber; }
            set { mLevelNumber = value; }
        }

        public int NumMiniStars
        {
            get { return mNumMiniStars; }
            set { mNumMiniStars = value; }
        }

        public string LevelName
        {
            get { return mLevelName; }
            set { mLevelName = value; }
        }

        public string LevelPath
        {
            get { return mLevelPath; }
            set { mLevelPath = value; }
        }

        #endregion

    } // End of Class
} // End of Namespace
