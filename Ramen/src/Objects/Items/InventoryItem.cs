/*
 * Inventory entry holding an item's name, quantity and type, with the type and description taken
 * from the item template looked up by name. The parameterless constructor and the public get/set
 * properties let XmlSerializer rebuild it. mDescription has no public property, so it is not part
 * of the XML.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Manticore;
using Manticore.Objects;
using Manticore.Level;

namespace Ramen.Objects.Items
{
    /// <summary>
    /// Defines an item instance in the player's inventory
    /// </summary>
    public class InventoryItem
    {
        public InventoryItem()
        {
            // Empty constructor so the XML serializer can use it
        }

        /// <summary>
        /// friendlyName is used as the key into the item template library, so it must match a
        /// template name there.
        /// </summary>
        public InventoryItem(string friendlyName, int quantity)
        {
            this.mFriendlyName = friendlyName;
            ItemXML template = ManticoreEngine.ITL.Find(friendlyName);
            this.mType = template.Type;
            this.mQuantity = quantity;
            mDescription = template.Description;
        }

        public string FriendlyName
        {
            get { return mFriendlyName; }
            set { mFriendlyName = value; }
        }

        public int Quantity
        {
            get { return mQuantity; }
            set { mQuantity = value; }
        }

        public ItemXML.ItemType Type
        {
            get { return mType; }
            set { mType = value; }
        }

        private string mFriendlyName;
        private int mQuantity;
        private string mDescription;
        private ItemXML.ItemType mType;
    }
}
