/*
 * Describes an item for XML serialization: a display name, a category, a description and the name
 * of a script run on use, each mapped to its own element.
 */
using System;
using System.Xml.Serialization;
using Manticore.Objects;
using Microsoft.Xna.Framework;

namespace Manticore.Level
{
    public class ItemXML
    {
        #region Enums
        /// <summary>
        /// Serialized by member name; an item whose ItemType element is absent keeps the default
        /// value 0, which is Weapon.
        /// </summary>
        public enum ItemType
        {
            Weapon,
            Backpack,
            Instant,
            Quest
        }
        #endregion Enums

        #region Private Properties
        private string mFriendlyItemName;
        private ItemType mItemType;
        private string mDescription;
        private string mUseScript;
        #endregion Private Properties

        #region Public Access
        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create instances while
        /// reading.
        /// </summary>
        public ItemXML()
        {
        }

        public ItemXML(string friendlyName)
        {
            mFriendlyItemName = friendlyName;
        }

        [XmlElementAttribute("FriendlyName")]
        public string FriendlyName
        {
            get { return mFriendlyItemName; }
            set { mFriendlyItemName = value; }
        }

        [XmlElementAttribute("ItemType")]
        public ItemType Type
        {
            get { return mItemType; }
            set { mItemType = value; }
        }

        /// <summary>
        /// Stored under the shorter element name Desc, so files must use that tag rather than
        /// Description.
        /// </summary>
        [XmlElementAttribute("Desc")]
        public string Description
        {
            get { return mDescription; }
            set { mDescription = value; }
        }

        [XmlElementAttribute("UseScript")]
        public string UseScript
        {
            get { return mUseScript; }
            set { mUseScript = value; }
        }
        #endregion Public Access
    }
}
