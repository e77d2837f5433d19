/*
 * Keeps weapon templates in two forms. One is a list that XmlSerializer fills and writes through
 * Editor_Weapons. The other is a name-keyed dictionary built from that list for runtime lookup.
 * Add, Update, Remove and Find work on the list; GetWeapon reads only the dictionary. Initialize,
 * or Load with useTable, moves the list into the dictionary. Add throws on duplicate names:
 * Initialize lets that exception escape, while Load turns it into a null result.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Manticore;

namespace Ramen.Objects.Items
{
    [XmlRoot("WeaponTemplateLibrary", IsNullable=false)]
    public class WeaponTemplateLibraryXML
    {
        /// <summary>
        /// Set by the constructor. On deserialization the Version attribute then overwrites it with
        /// the file's value.
        /// </summary>
        public const int WeaponTemplateVersion = 2;

        private int mTemplateVersion;
        private Dictionary<string, WeaponXML> mWeaponDict;
        private List<WeaponXML> mSerializedWeapons;
        
        public WeaponTemplateLibraryXML()
        {
            mWeaponDict = new Dictionary<string,WeaponXML>();
            mSerializedWeapons = new List<WeaponXML>();
            mTemplateVersion = WeaponTemplateVersion;
        }

        /// <summary>
        /// After this the list is null, so the list-based methods must not be called on this
        /// instance.
        /// </summary>
        public void Initialize()
        {
            foreach (WeaponXML w in mSerializedWeapons)
            {
                mWeaponDict.Add(w.Name, w);
            }
            mSerializedWeapons.Clear();
            mSerializedWeapons = null;
        }

        /// <summary>
        /// Keeps the replaced entry at the same position. If weapon is null or not in the list,
        /// newWeapon is appended instead.
        /// </summary>
        public void Update(WeaponXML weapon, WeaponXML newWeapon)
        {
            if (weapon != null)
            {
                int index = mSerializedWeapons.IndexOf(weapon);
                if (index >= 0)
                {
                    mSerializedWeapons.RemoveAt(index);
                    mSerializedWeapons.Insert(index, newWeapon);
                    return;
                }
            }

            // if the weapon could not be found, or there was no weapon, then add the new weapon.
            this.Add(newWeapon);
        }

        public void Add(WeaponXML weapon)
        {
            mSerializedWeapons.Add(weapon);
        }

        /// <summary>
        /// Removes only the first name match, ignoring case under the current culture. An unknown
        /// name leaves the list unchanged.
        /// </summary>
        public void Remove(string weaponName)
        {
            for (int i = 0; i < mSerializedWeapons.Count; i++)
            {
                if (mSerializedWeapons[i].Name.Equals(weaponName,
                    StringComparison.CurrentCultureIgnoreCase))
                {
                    mSerializedWeapons.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Matches names the same way Remove does and returns the first match, or null.
        /// </summary>
        public WeaponXML Find(string weaponName)
        {
            var found = from n in mSerializedWeapons
                        where n.Name.Equals(weaponName,
                            StringComparison.CurrentCultureIgnoreCase)
                        select n;
            if (found.Count() > 0)
            {
                return found.First();
            }
            return null;
        }

        /// <summary>
        /// The dictionary uses exact, case-sensitive keys, unlike Find. It returns null until
        /// Initialize or Load with useTable has filled the dictionary.
        /// </summary>
        public WeaponXML GetWeapon(string weaponName)
        {
            if (mWeaponDict.ContainsKey(weaponName))
            {
                return mWeaponDict[weaponName];
            }
            return null;
        }

        /// <summary>
        /// Loads an entity library from an XML file
        /// </summary>
        public static WeaponTemplateLibraryXML Load(string file, bool useTable)
        {
            // Returns null when the file is missing or when reading, deserializing or building the
            // table throws. The reader is closed in every case.
            TextReader textReader = null;
            try
            {
                if (!File.Exists(file)) return null;
                XmlSerializer deserializer = new XmlSerializer(typeof(WeaponTemplateLibraryXML));
                textReader = new StreamReader(file);

                Object obj = deserializer.Deserialize(textReader);
                WeaponTemplateLibraryXML xmlData = obj as WeaponTemplateLibraryXML;

                if (useTable)
                {
                    foreach (WeaponXML w in xmlData.mSerializedWeapons)
                    {
                        xmlData.mWeaponDict.Add(w.Name, w);
                    }
                    // The list is emptied here but kept, unlike Initialize, which sets it to null.
                    xmlData.mSerializedWeapons.Clear();
                }

                return xmlData;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                if (textReader != null)
                {
                    textReader.Close();
                }
            }
        }

        /// <summary>
        /// Serializes the library to an XML file
        /// </summary>
        public bool Save(string file)
        {
            // Returns false on any exception. The StreamWriter creates the file or overwrites an
            // existing one.
            TextWriter textWriter = null;
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(WeaponTemplateLibraryXML));
                textWriter = new StreamWriter(file);
                serializer.Serialize(textWriter, this);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (textWriter != null)
                {
                    textWriter.Close();
                }
            }
        }

        [XmlAttribute("Version")]
        public int Version
        {
            get { return mTemplateVersion; }
            set { mTemplateVersion = value; }
        }

        /// <summary>
        /// Exposes the list itself. After a useTable load it is empty; after Initialize it is null.
        /// </summary>
        [XmlArray("Weapons"), XmlArrayItem("Weapon", typeof(WeaponXML))]
        public List<WeaponXML> Editor_Weapons
        {
            get { return mSerializedWeapons; }
            set { mSerializedWeapons = value; }
        }
    }

}
