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
    /// XmlSerializer needs the public parameterless constructor and the public Worlds property to
    /// round-trip this list.
    /// </summary>
    public class WorldList
    {
        /// <summary>
        /// Default ctor.
        /// </summary>
        public WorldList()
        {
        }

        /// <summary>
        /// This method is used to initialize the info.
        /// </summary>
        public void InitializeWorldList()
        {
            // Any existing list is replaced by a single default world, which itself loads its
            // level table from content.
            mWorlds = new List<WorldInfo>();
            mWorlds.Add(WorldInfo.Instance());
        }

        /// <summary>
        /// Returns a default initialized instance.
        /// </summary>
        public static WorldList Instance()
        {
            WorldList info = new WorldList();
            info.InitializeWorldList();
            return info;
        }

        /// <summary>
        /// Peforms the serialization of the world list.
        /// </summary>
        public void SerializeWorldList(string worldListPath)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(WorldList));
            // TitleContainer streams are read-only, so the list is written as a plain file.
            using (StreamWriter writer = new StreamWriter(worldListPath))
            {
                serializer.Serialize(writer, this);
            }
        }

        /// <summary>
        /// This method is used to read an existing world list from disk.
        /// </summary>
        public static WorldList DeserializeWorldList(string worldListPath)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(WorldList));
            using (StreamReader reader = new StreamReader(Microsoft.Xna.Framework.TitleContainer.OpenStream(worldListPath)))
            {
                WorldList data = (WorldList)serializer.Deserialize(reader);
                // The serializer does not fill in the level maps, so each world reloads its table
                // after it is read.
                foreach (WorldInfo info in data.mWorlds)
                {
                    info.LoadLevelMap();
                }
                return data;
            }
        }

        #region Property Accessors

        public List<WorldInfo> Worlds
        {
            get { return mWorlds; }
            set { mWorlds = value; }
        }

        #endregion

        private List<WorldInfo> mWorlds = null;
    }
}
