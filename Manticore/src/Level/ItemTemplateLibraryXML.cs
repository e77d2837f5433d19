/*
 * Keeps an in-memory list of item templates that are looked up by FriendlyName, and writes the
 * whole list to an XML file or reads it back with XmlSerializer. Add, Remove, Find, Update and
 * Contains edit or query the list. Save writes the file, and the static Load builds a new library
 * from one. Lookups ignore case, but Add never checks for an existing name, so duplicates can be
 * stored, and lookups then act on the first match in list order. Save and Load catch every
 * exception and return false or null instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Xml.Serialization;
using System.IO;

namespace Manticore.Level
{
    public class ItemTemplateLibraryXML
    {
        private List<ItemXML> mItems;

        [XmlArray("Items"), XmlArrayItem("Item", typeof(ItemXML))]
        public List<ItemXML> Items
        {
            get { return mItems; }
            set { mItems = value; }
        }

        public ItemTemplateLibraryXML()
        {
            mItems = new List<ItemXML>();
        }

        public void Add(string friendlyName)
        {
            mItems.Add(new ItemXML(friendlyName));
        }

        public void Add(ItemXML item)
        {
            mItems.Add(item);
        }

        /// <summary>
        /// Only the first item whose name matches, ignoring case under the current culture, is
        /// removed; a name that is not found leaves the list unchanged. Returning right after
        /// RemoveAt means the shifted indices are never read.
        /// </summary>
        public void Remove(string friendlyName)
        {
            for (int i = 0; i < mItems.Count; ++i)
            {
                if (mItems[i].FriendlyName.Equals(friendlyName, StringComparison.CurrentCultureIgnoreCase))
                {
                    mItems.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Names are compared in lower case, so a search for "sword" finds an item named "Sword".
        /// Returns the first match in list order, or null when nothing matches.
        /// </summary>
        public ItemXML Find(string friendlyName)
        {
            var result = from n in mItems where n.FriendlyName.ToLower().Equals(friendlyName.ToLower()) select n;
            if (result.Count() > 0)
            {
                return result.First();
            }

            return null;
        }

        /// <summary>
        /// newItem takes item's position in the list, so list order is kept. When item is null or
        /// is not in the list, newItem is appended instead, which lets Update double as an add.
        /// </summary>
        public void Update(ItemXML item, ItemXML newItem)
        {
            if (item != null)
            {
                int index = mItems.IndexOf(item);
                if (index >= 0)
                {
                    mItems.RemoveAt(index);
                    mItems.Insert(index, newItem);
                    return;
                }
            }

            Add(newItem);
        }

        public bool Contains(string friendlyName)
        {
            var result = from n in mItems where n.FriendlyName.ToLower().Equals(friendlyName.ToLower()) select n;
            if (result.Count() > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Overwrites any existing file. An exception from building the serializer, opening the
        /// file or serializing gives false, and the finally block closes the writer on both paths.
        /// </summary>
        public bool Save(string file)
        {
            TextWriter tw = null;
            try
            {
                XmlSerializer xml = new XmlSerializer(typeof(ItemTemplateLibraryXML));
                tw = new StreamWriter(file);
                xml.Serialize(tw, this);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (tw != null)
                {
                    tw.Close();
                }
            }
        }

        /// <summary>
        /// Returns null both when the file is missing and when reading or deserializing fails, so a
        /// caller cannot tell these cases apart.
        /// </summary>
        public static ItemTemplateLibraryXML Load(string file)
        {
            TextReader tr = null;
            try
            {
                if (!File.Exists(file))
                    return null;

                XmlSerializer xml = new XmlSerializer(typeof(ItemTemplateLibraryXML));
                tr = new StreamReader(file);
                return xml.Deserialize(tr) as ItemTemplateLibraryXML;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                if (tr != null)
                {
                    tr.Close();
                }
            }
        }
    }
}
