/*
 * Holds one world's saved progress: a list of LevelStatus entries plus lock flag, star cap, name
 * and intro/outro names, saved and loaded as XML. InitializeLevelStatuses builds one entry per
 * level in map order, numbered from 1. SetLevelStatus replaces an entry only when the new result
 * has at least as many mini stars. UnlockNextLevel unlocks the entry after a named level.
 * XmlSerializer writes only public read-write properties, so mNumLevels, IntroName, OutroName and
 * TotalStarsCollected are not saved; after a load, the intro and outro names take the
 * constructor's empty strings.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace Ramen.Objects
{
    public class WorldStatus
    {
        private int mMaxWorldStars;
        public int MaxWorldStars { get { return mMaxWorldStars; } set { mMaxWorldStars = value; } }

        private bool mWorldLocked;
        public bool WorldLocked { get { return mWorldLocked; } set { mWorldLocked = value; } }

        private List<LevelStatus> mLevelStatuses;
        public List<LevelStatus> LevelStatuses { get { return mLevelStatuses; } set { mLevelStatuses = value; } }

        private int mNumLevels;

        private string mWorldName;
        public string WorldName { get { return mWorldName; } set { mWorldName = value; } }

        private bool mDoNotShowIntro;
        public bool DoNotShowIntro { get { return mDoNotShowIntro; } set { mDoNotShowIntro = value; } }

        private string mIntroName;
        public string IntroName { get { return mIntroName; } }

        private string mOutroName;
        public string OutroName { get { return mOutroName; } }

        /// <summary>
        /// Iterates mLevelStatuses, which is null until InitializeLevelStatuses or a load fills it;
        /// reading this before then throws.
        /// </summary>
        public int TotalStarsCollected
        {
            get
            {
                int tmpCollected = 0;

                foreach (LevelStatus currStatus in mLevelStatuses)
                {
                    tmpCollected += currStatus.NumMiniStars;
                }

                return tmpCollected;
            }
        }

        /// <summary>
        /// Defaults: 100 stars, 20 levels, unlocked, intro shown, world name World1. XmlSerializer
        /// also uses this constructor when loading.
        /// </summary>
        public WorldStatus()
        {
            mMaxWorldStars = 100;
            mWorldLocked = false;
            mNumLevels = 20;
            mDoNotShowIntro = false;
            mIntroName = string.Empty;
            mOutroName = string.Empty;

            mWorldName = "World1";
        }

        public void InitializeLevelStatuses(WorldInfo world)
        {
            // Replaces any existing entries, discarding their progress.
            mLevelStatuses = new List<LevelStatus>();

            mIntroName = world.IntroName;
            mOutroName = world.OutroName;

            var levelMap = world.GetLevelMap();
            int index = 0;

            foreach (LevelInfo currLevel in levelMap)
            {
                string levelPath = Path.Combine(@"Content/World/", currLevel.mLevelFile);

                LevelStatus stat = LevelStatus.Instance();
                stat.LevelName = currLevel.mLevelName;
                // Stores the bare level file name, without the Content/World/ prefix.
                stat.LevelPath = currLevel.mLevelFile;
                // Numbers are 1-based in map order: the third level in the map gets LevelNumber 3.
                stat.LevelNumber = index + 1;

                mLevelStatuses.Add(stat);
                index++;
            }
        }

        /// <summary>
        /// Leaves mIntroName, mOutroName and mDoNotShowIntro at their default values, null and
        /// false.
        /// </summary>
        private WorldStatus(int maxWorldStars, bool worldLocked, int numLevels, string worldName, List<LevelStatus> statuses)
        {
            mMaxWorldStars = maxWorldStars;
            mWorldLocked = worldLocked;
            mNumLevels = numLevels;
            mWorldName = worldName;
            mLevelStatuses = statuses;
        }

        /// <summary>
        /// Finds the first entry whose LevelName matches; unknown names are ignored. A tie replaces
        /// the entry: stored 3 stars, new 3 replaces it, new 2 does not. The replacement keeps the
        /// old LevelNumber, and newStat itself is stored, not a copy.
        /// </summary>
        public void SetLevelStatus(LevelStatus newStat)
        {
            int index = 0;
            bool found = false;

            foreach (LevelStatus stat in mLevelStatuses)
            {
                if (stat.LevelName == newStat.LevelName)
                {
                    found = true;
                    break;
                }

                index++;
            }

            // The found check runs first, so index, which equals Count when nothing matched, is
            // never used to read the list.
            if (found && mLevelStatuses[index].NumMiniStars <= newStat.NumMiniStars)
            {
                newStat.LevelNumber = mLevelStatuses[index].LevelNumber;
                mLevelStatuses[index] = newStat;
            }
        }

        /// <summary>
        /// A match sets targetIndex to the following position, and the next pass of the loop
        /// unlocks that entry. With levels A, B, C and stat B, C is unlocked; with C or an unknown
        /// name, nothing changes.
        /// </summary>
        internal void UnlockNextLevel(LevelStatus stat)
        {
            int index = 0;
            int targetIndex = -1;

            foreach (LevelStatus currStat in mLevelStatuses)
            {
                if (currStat.LevelName == stat.LevelName)
                {
                    targetIndex = index + 1;
                }

                if (targetIndex == index)
                {
                    currStat.LevelLocked = false;
                    break;
                }

                index++;
            }
        }

        /// <summary>
        /// Returns a new object on every call; nothing is shared between callers.
        /// </summary>
        public static WorldStatus Instance()
        {
            return new WorldStatus();
        }

        public static WorldStatus Instance(int maxWorldStars, bool worldLocked, int numLevels, string worldName, List<LevelStatus> statuses)
        {
            return new WorldStatus(maxWorldStars, worldLocked, numLevels, worldName, statuses);
        }

        /// <summary>
        /// Creates the file or overwrites an existing one at worldInfoPath.
        /// </summary>
        public void SerializeWorldInfo(string worldInfoPath)
        {
            XmlSerializer xmlOut = new XmlSerializer(typeof(WorldStatus));

            using (StreamWriter sw = new StreamWriter(worldInfoPath))
            {
                xmlOut.Serialize(sw, this);
            }
        }

        public static WorldStatus DeserializeWorldStatus(string worldInfoPath)
        {
            XmlSerializer xmlIn = new XmlSerializer(typeof(WorldStatus));
            // With DTDs prohibited and no resolver, a file containing a DTD throws during reading
            // and no external resources are fetched.
            XmlReaderSettings readerSettings = new XmlReaderSettings();
            readerSettings.DtdProcessing = DtdProcessing.Prohibit;
            readerSettings.XmlResolver = null;
            using (StreamReader sr = new StreamReader(worldInfoPath))
            using (XmlReader reader = XmlReader.Create(sr, readerSettings))
            {
                return (WorldStatus)xmlIn.Deserialize(reader);
            }
        }
    }
}
