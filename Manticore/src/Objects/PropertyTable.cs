/*
 * Stores named text or integer values as TableData entries in a dictionary keyed by property name.
 * The indexer is the access path: reading a missing name gives null, and writing stamps the key
 * onto the entry's Name so key and Name match. XmlSerializer sees only Table_XML. It turns the
 * dictionary into an array on write and rebuilds the dictionary from each entry's Name on read.
 * Clone and CopyFrom go through that same array and copy every entry with the TableData copy
 * constructor, so later edits to one table do not show in the other.
 */
using System;  
using System.Collections.Generic;  
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

using Manticore.Physics;

namespace Manticore.Objects
{
	/// <summary>
    /// The table contains strings that are indexed by name in a dictionary.
	/// 
	/// The AsXX methods try to convert what is in the entry to the 
	/// requested type, this is expensive for the data at run time.
	/// </summary>
	public class PropertyTable
	{
        public const String PN_Name = "Name";
        public const String PN_TypeName = "TypeName";
        public const String PN_Direction = "Direction";
        public const String PN_Rotation = "Rotation";
        public const String PN_Targetlayer = "TargetLayer";
        public const String PN_Movable = "Movable";
        public const String PN_XPos = "PositionX";
        public const string PN_YPos = "PositionY";
        public const string PN_HotspotX = "HotspotX";
        public const string PN_HotspotY = "HotspotY";
        public const string PN_CollideObjects = "CollideObjects";        
		public const string PN_CollideSurfaces = "CollideSurfaces";
		
        public const string PN_ChangeStateOnPlayerTouch = "ChangeStateOnPlayerTouch";
        public const string PN_ChangeStateOnSurfaceTouch = "ChangeStateOnSurfaceTouch";
        public const string PN_ChangeStateOnAnyTouch = "ChangeStateOnAnyTouch";

        public const string PN_MoveSpeedX = "MoveSpeedX";
        public const string PN_MoveSpeedY = "MoveSpeedY";

        public const string PN_DetectRange = "DetectRange";
        public const string PN_AttackRange = "AttackRange";

        public const string PN_Team = "Team";

        public const string PN_ItemLink = "ItemLink";

        public const string PN_AttackForce = "AttackForce";
        public const string PN_AttackRate = "AttackRate";

        public const string PN_OnActivate = "OnActivate";

		public enum PropertyName 
		{
			Name,
			TypeName,
			Direction,
			Rotation,
			HotspotX,
			HotspotY,
			TargetLayer,
			Team,
			Movable,
			CollideObjects,
			CollideSurfaces,
            ChangeStateOnPlayerTouch,
			ChangeStateOnAnyTouch,
            MoveSpeedX,
            MoveSpeedY,
			DetectRange,
			AttackRange,
			AttackForce,
			AttackRate,
			ItemLinkName,
            OnActivate
		}
		
		public enum PropertyType
		{
			Text,
			Number,
			Vector,
            Script
		}
        
		//Indexed by property name
		protected Dictionary<string, TableData> mTable;
        protected bool mEnableChangedEvent;
		
		public PropertyTable()
        {
			mTable = new Dictionary<string, TableData>();
		}
		
        /// <summary>
        /// Adds in the types of data that should be required to be in the table.
        /// </summary>
        protected void AddDefaultFields()
        {
        }
			
		/// <summary>
		/// Remove all properties in the table.
		/// </summary>
		public void Clear()
        {
			mTable.Clear();
		}

		/// <summary>
		/// Convert to a value formated like <x, y>
		/// </summary>
		public Vector2 AsVector2(string name)
        {
            // For a name not in the table the indexer returns null, so this line throws; a null
            // Content also throws at Contains.
            string contents = this[name].Content;
            // Only the first comma splits, and a trailing comma is rejected before any parsing.
            // For example, "12,7" gives commaIndex 2 and the parts "12" and "7", which become the
            // vector (12, 7) if both parse. Any failed parse falls through to Vector2.Zero, which
            // cannot be told apart from a stored 0,0.
            if (contents.Contains(",") && !contents.EndsWith(","))
            {
                int x, y;
                int commaIndex = contents.IndexOf(',');

                if (XBoxSimpleTypeHelpers.Int32.TryParse(contents.Substring(0, commaIndex), out x) &&
                    XBoxSimpleTypeHelpers.Int32.TryParse(contents.Substring(commaIndex + 1), out y))
                {
                    return new Vector2(x, y);
                }
            }
            return Vector2.Zero;
		}
		
		/// <summary>
		/// Does the table contain a property by this name?
		/// </summary>
		public bool ContainsProperty(string name)
        {
			return mTable.ContainsKey(name);
		}
		
		/// <summary>
		///	Removes a property from the table.
		/// </summary>
		public void RemoveProperty(string name)
        {
			mTable.Remove(name);
		}

        /// <summary>
        /// Array order follows the dictionary's enumeration order.
        /// </summary>
        protected TableData[] ToArray()
        {
            List<TableData> propList = new List<TableData>();
            
            foreach (string key in mTable.Keys)
            {
                propList.Add(mTable[key]);
            }

            return propList.ToArray();
        }

        /// <summary>
        /// Clears first, then keys each entry by its own Name, so a later entry with a repeated
        /// Name replaces the earlier one; a null Name makes the dictionary throw.
        /// </summary>
        protected void FromArray(TableData[] array)
        {
            Clear();
            
            foreach (TableData prop in array)
            {
                mTable[prop.Name] = prop;
            }
        }

        #region IManEditable Members

        /// <summary>
        /// Builds a plain PropertyTable holding copies of every entry; only the entries are carried
        /// over.
        /// </summary>
        public PropertyTable Clone()
        {
            PropertyTable clone = new PropertyTable();

            foreach (TableData src in this.Table_XML)
            {
                TableData newData = new TableData(src);
                clone[newData.Name] = newData;
            }

            return clone;
        }

        #endregion

        #region XML Code

        /// <summary>
        /// The property table to XML representaiton, this is for serialization to XML ONLY! Use PropertyTable[string name] to access / set!
        /// </summary>
        [XmlArray("Table")]
        [XmlArrayItem("TableData", typeof(TableData))]
        public TableData[] Table_XML
        {
            get { return this.ToArray(); }
            set { this.FromArray(value); }
        }

        [XmlIgnore]
        public TableData this[string propertyName]
        {
            get{ return mTable.ContainsKey(propertyName) ? mTable[propertyName] : null; }
            // A null value throws here at value.Name. Because the entry's Name is overwritten with
            // the key, assigning one TableData object under two keys leaves both keys sharing it,
            // with Name set to the second key.
            set{
                value.Name = propertyName;
                if (mTable.ContainsKey(propertyName) == true)
                    mTable[propertyName] = value;
                else
                    mTable.Add(propertyName, value);
            }
        }

        [XmlIgnore]
        public int Count
        {
            get { return mTable.Keys.Count; }
        }

        #endregion

        /// <summary>
        /// Merges rather than replaces: entries of p overwrite or add by name, and entries found
        /// only in this table are kept.
        /// </summary>
        public void CopyFrom(PropertyTable p)
        {
            foreach (TableData td in p.Table_XML)
            {
                this[td.Name] = new TableData(td);
            }
        }
    }
    
    /// <summary>
    /// Holds one value: Number when Type is Number, otherwise the Content text. All four fields are
    /// written as XML attributes.
    /// </summary>
    public class TableData
    {
        [XmlAttribute("Name")]
        public string Name;
        [XmlAttribute("Content")]
        public string Content;
        [XmlAttribute("Number")]
        public int Number;
        [XmlAttribute("Type")]
        public PropertyTable.PropertyType Type;

        public TableData(){}

        /// <summary>
        /// Produces only Script or Text entries; Number and Vector come from the other
        /// constructors.
        /// </summary>
        public TableData( string content, bool isScript )
        {
            this.Content = content;
            
            if( isScript )
                this.Type = PropertyTable.PropertyType.Script;
            else
                this.Type = PropertyTable.PropertyType.Text;
        }
        
        /// <summary>
        /// Content stays null here; ToString reports Number for this type instead.
        /// </summary>
        public TableData( int number )
        {
            this.Number = number;
            this.Type = PropertyTable.PropertyType.Number;
        }
        
        public TableData( int x, int y )
        {
            // Stores the pair as text with a comma and a space, so (3, -2) gives "3, -2", the form
            // GetVector splits.
            this.Content = string.Format( "{0}, {1}", x.ToString(), y.ToString() );
            this.Type = PropertyTable.PropertyType.Vector;
        }

        public TableData(TableData src)
        {
            this.Name = src.Name;
            this.Content = src.Content;
            this.Number = src.Number;
            this.Type = src.Type;
        }

        public override string ToString()
        {
            if (this.Type == PropertyTable.PropertyType.Number)
                return Number.ToString();
            else
                return this.Content;
        }

        /// <summary>
        /// Convert my data into a vector object.  Will have 0,0 set if it wasn't a vector
        /// </summary>
        public Vector2 GetVector()
        {
            // Needs Type Vector and exactly one comma. With "3, -2" the parts "3" and " -2"
            // convert to 3 and -2, since Convert.ToSingle allows surrounding whitespace and uses
            // the current culture's number format. Non-numeric parts throw a FormatException that
            // is not caught here.
            if (this.Type == PropertyTable.PropertyType.Vector)
            {
                string[] coordinates = this.Content.Split(new char[] { ',' });
                if (coordinates.Length == 2)
                {
                    float x = Convert.ToSingle(coordinates[0]);
                    float y = Convert.ToSingle(coordinates[1]);

                    return new Vector2(x, y);
                }
            }

            return Vector2.Zero;
        }
    }
}
