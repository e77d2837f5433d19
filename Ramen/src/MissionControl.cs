/*
 * Tracks a mission as a list of objectives and fans game events out to them. Kill and item events
 * go to every objective, and each objective decides from its own Kind and required name whether
 * the event counts. Custom events go only to objectives whose name matches, ignoring case, and
 * still count only for Custom objectives. An objective is met once its acquired quantity reaches
 * the required quantity, and the mission is complete when every objective is met. Objective
 * carries XML serialization attributes so objectives, including their progress, can be read and
 * written as XML.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Ramen
{
    /// <summary>
    /// A mission is defined by one or more objectives to succeed in the game.
    /// </summary>
    public class MissionControl
    {
        /// <summary>
        /// Holds the live objectives in the order they were added; duplicates and entries with the
        /// same name are allowed.
        /// </summary>
        private List<Objective> mCurrentObjectives;

        public MissionControl()
        {
            mCurrentObjectives = new List<Objective>();
        }

        #region Mutators & Accessors

        public void ClearAllMissions()
        {
            mCurrentObjectives.Clear();
        }

        public void AddObjective(Objective o)
        {
            mCurrentObjectives.Add(o);
        }

        /// <summary>
        /// Removes only the first objective whose name matches, ignoring case; later ones with the
        /// same name stay, and an unknown name changes nothing.
        /// </summary>
        public void RemoveObjective(string name)
        {
            for (int i = 0; i < mCurrentObjectives.Count; i++)
            {
                if (mCurrentObjectives[i].Name.Equals(name, StringComparison.CurrentCultureIgnoreCase) == true)
                {
                    mCurrentObjectives.RemoveAt(i);
                    break;
                }
            }
        }

        #endregion

        /// <summary>
        /// Passes all three identifiers to every objective; a single kill can advance several
        /// objectives if their kinds and names match.
        /// </summary>
        public void RegisterKillEvent(string entityName, string entityType, string entitySubType)
        {
            for (int i = 0; i < mCurrentObjectives.Count; i++)
            {
                mCurrentObjectives[i].RegisterKill(entityName, entityType, entitySubType);
            }
        }

        public void RegisterItemAcquisitionEvent(string itemFriendlyName, int quantity)
        {
            for (int i = 0; i < mCurrentObjectives.Count; i++)
            {
                mCurrentObjectives[i].RegisterItemAcquisition(itemFriendlyName, quantity);
            }
        }

        /// <summary>
        /// Does not stop at the first match, so every objective with this name is offered the
        /// quantity, but RegisterCustom adds it only when the objective's Kind is Custom.
        /// </summary>
        public void RegisterCustomEvent(string objectiveName, int quantity)
        {
            for (int i = 0; i < mCurrentObjectives.Count; i++)
            {
                if (mCurrentObjectives[i].Name.Equals(objectiveName, StringComparison.CurrentCultureIgnoreCase) == true)
                {
                    mCurrentObjectives[i].RegisterCustom(quantity);
                }
            }
        }

        #region Accessors

        /// <summary>
        /// Returns the internal list itself, so callers that add or remove through it change this
        /// mission directly.
        /// </summary>
        public List<Objective> Objectives
        {
            get { return mCurrentObjectives; }
        }
        
        public int ObjectiveCount
        {
            get { return mCurrentObjectives.Count; }
        }

        /// <summary>
        /// Returns true for an empty objective list, since the loop finds nothing unmet.
        /// </summary>
        public bool IsMissionComplete
        {
            get
            {
                for (int i = 0; i < mCurrentObjectives.Count; i++)
                {
                    if (mCurrentObjectives[i].ObjectiveMet == false) { return false; }
                }
                
                return true;
            }
        }

        #endregion
    }

    /// <summary>
    /// Holds one goal: a kind, a name to match against events, and required and acquired counts
    /// that the Register methods advance.
    /// </summary>
    public class Objective
    {
        #region Constants and Enums

        public enum Kind
        {
            KillByEType,
            KillBySubEType,
            KillByName,
            GetItems,
            Custom
        }

        #endregion

        #region Members

        private string  mObjectiveName;
        private string  mObjectiveDescription;

        private Kind    mKind;
        private string  mRequiredName;          // I.e., item, sub-etype or actor name
        private int     mRequiredQuantity;
        private int     mAcquiredQuantity;

        #endregion

        /// <summary>
        /// Empty Constructor Required for XmlSerialize
        /// </summary>
        public Objective() { }
        /// <summary>
        /// Starts progress at zero; the parameterless constructor exists for XML deserialization,
        /// which then fills the fields through the properties.
        /// </summary>
        public Objective(string name, string description, Kind kindOfObjective, string nameParam, int quantityParam)
        {
            mObjectiveName          = name;
            mObjectiveDescription   = description;
            mKind                   = kindOfObjective;
            mRequiredQuantity       = quantityParam;
            mRequiredName           = nameParam;
            mAcquiredQuantity       = 0;
        }

        /// <summary>
        /// Deep copy of this object for local creation of new missions.
        /// </summary>
        public Objective Clone()
        {
            // Copies the definition only; because the constructor resets the acquired count, the
            // clone starts with no progress.
            return new Objective(mObjectiveName, mObjectiveDescription, mKind, mRequiredName, mRequiredQuantity);
        }

        #region Events

        /// <summary>
        /// Adds exactly one per matching kill; which of the three identifiers is compared depends
        /// on Kind, and the comparison ignores case.
        /// </summary>
        public void RegisterKill(string entityName, string entityType, string entitySubType)
        {
           // Comparing by Actor Name
            if ((mKind == Kind.KillByName) &&
                (mRequiredName.Equals(entityName, StringComparison.CurrentCultureIgnoreCase) == true))
            {
                mAcquiredQuantity++;
            }

            // Comparing by Actor Base Type
            else if ((mKind == Kind.KillByEType) &&
                (mRequiredName.Equals(entityType, StringComparison.CurrentCultureIgnoreCase) == true))
            {
                mAcquiredQuantity++;
            }

            // Comparing by Actor Sub Type
            else if ((mKind == Kind.KillBySubEType) &&
                (mRequiredName.Equals(entitySubType, StringComparison.CurrentCultureIgnoreCase) == true))
            {
                mAcquiredQuantity++;
            }
        }

        /// <summary>
        /// Adds the reported quantity as given, so one event of 3 items moves a GetItems objective
        /// from 2/5 to 5/5.
        /// </summary>
        public void RegisterItemAcquisition(string itemName, int quantity)
        {
            if ((mKind == Kind.GetItems) &&
                (mRequiredName.Equals(itemName, StringComparison.CurrentCultureIgnoreCase) == true))
            {
                mAcquiredQuantity += quantity;
            }
        }

        /// <summary>
        /// Name matching is done by the caller; here only the Custom kind is checked.
        /// </summary>
        public void RegisterCustom(int quantity)
        {
            if (mKind == Kind.Custom)
            {
                mAcquiredQuantity += quantity;
            }
        }

        #endregion

        #region Accessors

        [XmlAttributeAttribute("Name")]
        public string Name
        {
            set { mObjectiveName = value; }
            get { return mObjectiveName; }
        }

        [XmlElementAttribute("Kind")]
        public Kind KindOfObjective
        {
            set { mKind = value; }
            get { return mKind; }
        }

        [XmlElementAttribute("Description")]
        public string Description
        {
            set { mObjectiveDescription = value; }
            get { return mObjectiveDescription; }
        }


        [XmlElementAttribute("NameParam")]
        public string NameParam
        {
            set { mRequiredName = value; }
            get { return mRequiredName; }
        }

        /// <summary>
        /// Serialized under the element name NeededQuantity while the property is RequiredQuantity;
        /// the XML names and property names differ throughout.
        /// </summary>
        [XmlElementAttribute("NeededQuantity")]
        public int RequiredQuantity
        {
            set { mRequiredQuantity = value; }
            get { return mRequiredQuantity; }
        }

        /// <summary>
        /// Progress is serialized too, so a saved objective restores its current count.
        /// </summary>
        [XmlElementAttribute("CurrentQuantity")]
        public int AcquiredQuantity
        {
            set { mAcquiredQuantity = value; }
            get { return mAcquiredQuantity; }
        }

        [XmlIgnore]
        public int ProgressLeft
        {
            // Goes negative when more than required was acquired: required 5 and acquired 7 gives
            // -2.
            get { return mRequiredQuantity - mAcquiredQuantity; }
        }

        [XmlIgnore]
        public bool ObjectiveMet
        {
            // An objective with a required quantity of zero or less counts as met from the start.
            get { return (mAcquiredQuantity >= mRequiredQuantity);  }
        }

        #endregion

        /// <summary>
        /// Not serialized; it is rebuilt from Description and the counts, for example "[   ] text -
        /// (2/5)" before completion and "[X] text - Complete" after.
        /// </summary>
        [XmlIgnore]
        public string DisplayText
        {
            get
            {
                if (ObjectiveMet == true)
                {
                    return string.Format("[X] {0} - Complete", Description);  
                }
                else
                {
                    return string.Format("[   ] {0} - ({1}/{2})", Description, AcquiredQuantity, RequiredQuantity);
                }
            }
        }
    }
}
