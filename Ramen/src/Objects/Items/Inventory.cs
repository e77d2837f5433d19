/*
 * Keeps weapons and backpack items as two separate stores keyed by friendly name. Each store is
 * paired with a list of names in the order they were first added. Public calls route on ItemType
 * to private helpers that update the dictionary and the list together, so the two stay in step.
 * Items of any other type are neither stored nor found.
 */
using System;
using System.Collections.Generic;
using Manticore;
using static Manticore.Level.ItemXML;
//XML
using System.Xml.Serialization;

namespace Ramen.Objects.Items
{
    public class Inventory
    {
        public const string CandyItemName = "Candy";

        //Use of dictionaries for inventory ought to be way faster!
        private Dictionary<string, InventoryItem> mWeapons = null;

        //List of all the weapons we 'own' for easy enumeration
        private List<string> mWeapon_LinearList = null;

        //Use of dictionaries for inventory ought to be way faster!
        private Dictionary<string, InventoryItem> mItems = null;

        //List of all the items we 'own' for easy enumeration
        private List<string> mItems_LinearList = null;

        public Inventory()
        {
            mWeapons = new Dictionary<string, InventoryItem>();
            mWeapon_LinearList = new List<string>();

            mItems = new Dictionary<string, InventoryItem>();
            mItems_LinearList = new List<string>();
        }

        /// <summary>
        /// Every call reports the acquisition to the primary session's mission, even when the type
        /// is neither Backpack nor Weapon and nothing is stored.
        /// </summary>
        public void AddItem(InventoryItem item)
        {
            switch (item.Type)
            {
                case ItemType.Backpack:
                    AddItem(item, mItems, mItems_LinearList);
                    break;
                case ItemType.Weapon:
                    AddItem(item, mWeapons, mWeapon_LinearList);
                    break;
            }
            
            GameSession.Instance().GetPrimarySession().Mission.RegisterItemAcquisitionEvent(item.FriendlyName, item.Quantity);
        }

        public void AddItem(string friendlyName)
        {
            AddItem(new InventoryItem(friendlyName, 1));
        }

        public void AddItem(string friendlyName, int quantity)
        {
            AddItem(new InventoryItem(friendlyName, quantity));
        }

        public void RemoveItem(string friendlyName, ItemType type)
        {
            switch (type)
            {           
                case ItemType.Backpack:
                    RemoveItem(friendlyName, mItems, mItems_LinearList);
                    break;
                case ItemType.Weapon:
                    RemoveItem(friendlyName, mWeapons, mWeapon_LinearList);
                    break;
            }
        }

        /// <summary>
        /// A repeated name adds to the stored item's quantity, so picking up 3 and then 2 Candy
        /// leaves one entry of 5. The first object passed in is the one kept; later ones only add
        /// their quantity to it.
        /// </summary>
        private void AddItem(InventoryItem item, Dictionary<string, InventoryItem> itemCollection, List<string> linearList)
        {
            if (itemCollection.ContainsKey(item.FriendlyName))
            {
                itemCollection[item.FriendlyName].Quantity += item.Quantity;
            }
            else
            {
                itemCollection.Add(item.FriendlyName, item);
                linearList.Add(item.FriendlyName);
            }
        }

        /// <summary>
        /// Removes the whole stack whatever its quantity; an unknown name does nothing.
        /// </summary>
        private void RemoveItem(string friendlyName, Dictionary<string, InventoryItem> itemCollection, List<string> linearList)
        {
            if (itemCollection.ContainsKey(friendlyName))
            {
                itemCollection.Remove(friendlyName);
                linearList.Remove(friendlyName);
            }
        }

        /// <summary>
        /// Returns the stored object itself, so changing its Quantity changes the inventory. Other
        /// item types give null.
        /// </summary>
        public InventoryItem GetItem(string friendlyName, ItemType type)
        {
            switch (type)
            {
                case ItemType.Backpack:
                    return GetItem(friendlyName, mItems);
                case ItemType.Weapon:
                    return GetItem(friendlyName, mWeapons);
                default:
                    return null;
            }
        }

        private InventoryItem GetItem(string friendlyName, Dictionary<string, InventoryItem> itemCollection)
        {
            if (itemCollection.ContainsKey(friendlyName))
            {
                return itemCollection[friendlyName];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// A missing item counts as 0, so callers need no null check.
        /// </summary>
        public int GetItemCount(string friendlyName, ItemType type)
        {
            InventoryItem item = GetItem(friendlyName, type);

            if (item != null)
            {
                return item.Quantity;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Clears only weapons; backpack items remain.
        /// </summary>
        public void ClearInventory()
        {
            ClearInventory(ItemType.Weapon);
        }

        public void ClearInventory(ItemType type)
        {
            switch (type)
            {
                case ItemType.Backpack:
                    mItems.Clear();
                    mItems_LinearList.Clear();
                    break;
                case ItemType.Weapon:
                    mWeapons.Clear();
                    mWeapon_LinearList.Clear();
                    break;
            }
        }

        /// <summary>
        /// Returns the live list in first-acquisition order. Changing it directly bypasses the
        /// dictionary and puts the two out of step.
        /// </summary>
        public List<string> WeaponList
        {
            get { return mWeapon_LinearList; }
        }

        public List<string> BackpackList
        {
            get { return mItems_LinearList; }
        }
    }
}
