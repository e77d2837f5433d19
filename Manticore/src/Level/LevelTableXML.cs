/*
 * Maps level names to level file names and holds a second string table of markers; both tables are
 * saved to and loaded from XML. XmlSerializer cannot write a Dictionary, so the two dictionaries
 * are marked XmlIgnore and serialized through the KVP and MarkerKVP lists instead. Save copies
 * each dictionary into its list before writing. Load reads the lists back and rebuilds the
 * dictionaries from them. The query methods read only the dictionaries, so a table filled through
 * Table can be used without a save and load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Manticore.Level
{
    /// <summary>
    /// Defines the order of levels and their file names
    /// </summary>
    public class LevelTableXML
    {
        #region Constants
        public const string IntroCinematicNameKey = "Intro";
        public const string OutroCinematricNameKey = "Outro";
        #endregion

        #region Members
        /// <summary>
        /// Level name to level file name; the lookups below search its keys or its values.
        /// </summary>
        System.Collections.Generic.Dictionary<string, string> mTable;
        System.Collections.Generic.Dictionary<string, string> mMarkerTable;
        /// <summary>
        /// Serialization mirrors of the two dictionaries, refilled by Save and read by Load to
        /// rebuild them.
        /// </summary>
        System.Collections.Generic.List<Pair> mKVPData;
        System.Collections.Generic.List<Pair> mMarkerKVPData;
        #endregion

        #region Constructors
        public LevelTableXML()
        {
            mTable = new System.Collections.Generic.Dictionary<string, string>();
            mMarkerTable = new System.Collections.Generic.Dictionary<string, string>();
            mKVPData = new System.Collections.Generic.List<Pair>();
            mMarkerKVPData = new System.Collections.Generic.List<Pair>();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns an empty string, not null, for an unknown level name, unlike GetMarkerValue.
        /// </summary>
        public string GetLevelFileName(string levelName)
        {
            if (mTable.ContainsKey(levelName))
                return mTable[levelName];
            
            return string.Empty;
        }

        /// <summary>
        /// Given the valueName, returns the next level name
        /// </summary>
        public string GetNextLevelInfo(string valueName)
        {
            // Walks the file names in the dictionary's enumeration order. A match sets
            // valueToCheck to the following position, and the next pass returns that value. With
            // values a, b, c and valueName a, index 0 matches and sets 1, so index 1 returns b.
            // For c, or for a name that is not present, the loop ends and null is returned.
            int index = 0;
            int valueToCheck = -1; //-1 is invalid
            foreach (string v in mTable.Values)
            {
                if (v == valueName)
                    valueToCheck = index+1;

                // This test runs after the match test, but index+1 never equals index within one
                // pass, so the matched value itself is never returned.
                if (index == valueToCheck)
                {
                    return v;
                }

                ++index;
            }

            return null;
        }

        /// <summary>
        /// Zero-based position of a file name in the same enumeration order GetNextLevelInfo uses,
        /// or -1 when the name is absent.
        /// </summary>
        public int GetLevelIndex(string levelFile)
        {
            int index = 0;
            foreach (string v in mTable.Values)
            {
                if (v == levelFile)
                    return index;

                ++index;
            }

            return -1;
        }

        /// <summary>
        /// Searches the file names (the values), not the level names, with a linear scan.
        /// </summary>
        public bool ContainsLevelByFileName(string valueName)
        {
            if (mTable.ContainsValue(valueName))
                return true;

            return false;
        }

        public bool Save(string file)
        {
            TextWriter writer = null;

            try
            {
                XmlSerializer serializeLevel = new XmlSerializer(typeof(LevelTableXML));
                writer = new StreamWriter(file);

                //Copy our data into our K/V Pairs
                mKVPData.Clear();
                // The lists are cleared first, so entries removed from a dictionary since the last
                // save are not written again.
                foreach (KeyValuePair<string, string> kvp in mTable)
                {
                    Pair p;
                    p.Key = kvp.Key;
                    p.Value = kvp.Value;

                    mKVPData.Add(p);
                }

                mMarkerKVPData.Clear();
                foreach (KeyValuePair<string, string> markerkvp in mMarkerTable)
                {
                    Pair p;
                    p.Key = markerkvp.Key;
                    p.Value = markerkvp.Value;

                    mMarkerKVPData.Add(p);
                }

                // Only the list properties carry the table data into the XML, so both copies above
                // must be made before this call.
                serializeLevel.Serialize(writer, this);

                return true;
            }
            catch (Exception)
            {
                // Any failure, such as a missing folder or an I/O error, yields false; the finally
                // block still closes the writer.
                return false;
            }
            finally
            {
                if (writer != null)
                    writer.Close();
            }
        }

        /// <summary>
        /// Returns null for an unknown key.
        /// </summary>
        public string GetMarkerValue(string key)
        {
            if (mMarkerTable.ContainsKey(key))
            {
                return mMarkerTable[key];
            }

            return null; 
        }

        public static LevelTableXML Load(string file)
        {
            TextReader reader = null;

            try
            {
                // A missing file returns null before any reader is opened. This is the same result
                // as a parse failure, so callers cannot tell the two apart.
                if (!File.Exists(file)) 
                    return null;

                XmlSerializer deserializeLevel = new XmlSerializer(typeof(LevelTableXML));
                reader = new StreamReader(file);

                //Takes the deserialized XML data and puts into our K/V Pair List now
                LevelTableXML ret = deserializeLevel.Deserialize(reader) as LevelTableXML;
                // Dictionary.Add throws on a key repeated in the XML, and the catch turns that
                // into a null result. A deserialized object that is not a LevelTableXML leaves ret
                // null and also ends in the catch.
                foreach (Pair p in ret.KVP)
                {
                    ret.Table.Add(p.Key, p.Value);
                }

                foreach (Pair mp in ret.MarkerKVP)
                {
                    ret.MarkerTable.Add(mp.Key, mp.Value);
                }

                return ret;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
        }
        #endregion

        #region Properties
        [XmlIgnore]
        public System.Collections.Generic.Dictionary<string, string> Table
        {
            get { return mTable; }
            set { mTable = value; }
        }

        /// <summary>
        /// Written as a Table element of Entry items, each with Key and Value children taken from
        /// the Pair fields.
        /// </summary>
        [XmlArray("Table")]
        [XmlArrayItem("Entry", typeof(Pair))]
        public System.Collections.Generic.List<Pair> KVP
        {
            get { return mKVPData; }
            set { mKVPData = value; }
        }

        [XmlIgnore]
        public System.Collections.Generic.Dictionary<string, string> MarkerTable
        {
            get { return mMarkerTable; }
            set { mMarkerTable = value; }
        }

        [XmlArray("MarkerTable")]
        [XmlArrayItem("Entry", typeof(Pair))]
        public System.Collections.Generic.List<Pair> MarkerKVP
        {
            get { return mMarkerKVPData; }
            set { mMarkerKVPData = value; }
        }

        public struct Pair
        {
            public string Key;
            public string Value;
        }
        #endregion
    }
}
