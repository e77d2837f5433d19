/*
 * Describes one world: its name, its sort order, the level-table file it uses, and the level list,
 * intro and outro read from that table. Every construction loads the default Main.ltbl table, and
 * deserialization then reloads from the path read from XML, so LoadLevelMap runs twice for each
 * loaded world. XmlSerializer writes only WorldName, WorldOrder and WorldPath. The level map and
 * selected level are reached through methods, and IntroName and OutroName have no setters. As a
 * result, intro and outro names come only from table markers.
 */
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;

using System.Xml.Serialization;
using System.IO;
using CoreData2D;
using Manticore.Level;


namespace Ramen.Objects
{
    /// <summary>
    /// This class is used to describe a world and its level map.
    /// </summary>
    public class WorldInfo
    {
        
        #region Construction and Initialization

        /// <summary>
        /// Default ctor.
        /// </summary>
        public WorldInfo()
        {
            mWorldName = "World1";
            mWorldOrder = 1;
            mWorldPath = "Main.ltbl";
            // Every construction, including the one the serializer makes, reads the Main.ltbl
            // table from content, so the file must exist.
            LoadLevelMap();
        }

        public List<LevelInfo> GetLevelMap()
        {
            return mLevelMap;
        }

        public void LoadLevelMap()
        {
            // A fresh list on each call, so reloading replaces the entries instead of adding
            // duplicates.
            mLevelMap = new List<LevelInfo>();
            LevelTableXML levelMap = null;
            string rootWorldDir = Path.Combine(GameSession.Instance().TitleContainerLocation, @"Content/World/");
            // For example, WorldPath "Main.ltbl" resolves to Content/World/Main.ltbl under the
            // title container location.
            string fullWorldpath = Path.Combine(rootWorldDir, mWorldPath);
            levelMap = LevelTableXML.Load(fullWorldpath);
            foreach (LevelTableXML.Pair pair in levelMap.KVP)
            {
                // Each pair's Key becomes the level name and its Value the level file.
                mLevelMap.Add(new LevelInfo(pair.Key, pair.Value));
            }

            mIntroName = levelMap.GetMarkerValue("Intro");
            mOutroName = levelMap.GetMarkerValue("Outro");
        }

        public Level GetSelectedLevel()
        {
            return mSelectedLevel;
        }

        public void SetSelectedLevel(Level level)
        {
            mSelectedLevel = level;
        }

        /// <summary>
        /// Returns a default initialized instance.
        /// </summary>
        public static WorldInfo Instance()
        {
            // This keeps the constructor defaults: World1, order 1 and Main.ltbl, with that table
            // already loaded.
            return new WorldInfo();
        }
        #endregion
        #region Serialization Pipeline

        /// <summary>
        /// Peforms the serialization of the world info.
        /// </summary>
        public void SerializeWorldList(string worldListPath)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(WorldInfo));
            using (StreamWriter writer = new StreamWriter(worldListPath))
            {
                serializer.Serialize(writer, this);
            }
        }

        /// <summary>
        /// This method is used to read an existing world info from disk.
        /// </summary>
        public static WorldInfo DeserializeWorldInfo(string worldListPath)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(WorldInfo));
            using (StreamReader reader = new StreamReader(worldListPath))
            {
                WorldInfo data = (WorldInfo)serializer.Deserialize(reader);
                // The serializer's construction already loaded Main.ltbl; this reloads the map
                // using the WorldPath read from the file.
                data.LoadLevelMap();
                return data;
            }
        }

        #endregion

        #region Property Accessors

        public string WorldName
        {
            get { return mWorldName; }
            set { mWorldName = value; }
        }

        public int WorldOrder
        {
            get { return mWorldOrder; }
            set { mWorldOrder = value; }
        }

        public string WorldPath
        {
            get { return mWorldPath; }
            set { mWorldPath = value; }
        }

        public string IntroName
        {
            get { return mIntroName; }
        }

        public string OutroName
        {
            get { return mOutroName; }
        }

        #endregion

        private string mWorldName;
        private int mWorldOrder;
        private string mWorldPath;

        private Level mSelectedLevel = null;
        private List<LevelInfo> mLevelMap = null;

        private string mIntroName;
        private string mOutroName;
    }

    /// <summary>
    /// A plain name and file pair; the empty constructor and public fields let XmlSerializer build
    /// and fill it.
    /// </summary>
    public class LevelInfo
    {

        public string mLevelName;
        public string mLevelFile;

        public LevelInfo()
        {

        }

        public LevelInfo(string levelName, string levelFileName)
        {
            this.mLevelName = levelName;
            this.mLevelFile = levelFileName;
        }
    }
}
