/*
 * Holds one level region's data in a form XmlSerializer can read and write, and
 * MetadataRegion.Initialize copies every value into a live region. The constructor gives defaults,
 * so a region deserialized without some elements still has a name, a type, an empty neighbor list,
 * is enabled and is not a waypoint. Enabled is written as an attribute; the other attributed
 * properties are written as named elements, and WaypointId and NeighborPaths fall back to elements
 * named after the properties.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using CoreData2D;
using System.Xml.Serialization;
using Manticore.Objects;

namespace Manticore.Level
{
    /// <summary>
    /// Data container XML object that holds info about
    /// Metadata regions in a level.
    /// </summary>
    public class MetadataRegionXML
    {
        #region Constructors
        
        /// <summary>
        /// Default Constructor
        /// </summary>
        public MetadataRegionXML()
        {
            // Environment.TickCount counts milliseconds, so regions built within the same tick
            // receive the same default name.
            mRegionName = "UnnamedRegion_" + Environment.TickCount;
            mType = MetadataRegion.RegionType.TriggerZone;
            // Capacity 4 only presizes the list; it starts empty.
            mNeighborPaths = new List<ComputedPath>(4);
            mEnabled = true;
            // -1 marks a non-waypoint; MetadataRegion.Initialize reads NeighborPaths only when
            // this is not -1.
            mWaypointId = -1;
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Shifts a metadata region off of its current position by a
        /// given x and y amount
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void OffsetRegion(int x, int y)
        {
            // Only the position moves; width and height are kept, so a rect at (10,20) offset by
            // (5,-3) ends at (15,17).
            mZoneRect.X += x;
            mZoneRect.Y += y;
        }
        #endregion

        #region Public Properties

        public int WaypointId
        {
            get { return mWaypointId; }
            set { mWaypointId = value; }
        }

        public List<ComputedPath> NeighborPaths
        {
            get { return mNeighborPaths; }
            set { mNeighborPaths = value; }
        }

        [XmlAttributeAttribute("Enabled")]
        public bool Enabled
        {
            get { return mEnabled; }
            set { mEnabled = value; }
        }

        [XmlElement("ZoneRect")]
        public Rectangle ZoneRect
        {
            get { return mZoneRect; }
            set { mZoneRect = value; }
        }

        [XmlElement("Type")]
        public MetadataRegion.RegionType Type
        {
            get { return mType; }
            set { mType = value; }
        }

        [XmlElement("Name")]
        public string Name
        {
            get { return mRegionName; }
            set { mRegionName = value; }
        }

        /// <summary>
        /// MetadataRegion runs this string as its on-enter script.
        /// </summary>
        [XmlElement("Arg0")]
        public string Arg0
        {
            get { return mArg0; }
            set { mArg0 = value; }
        }

        /// <summary>
        /// MetadataRegion runs this string as its on-exit script.
        /// </summary>
        [XmlElement("Arg1")]
        public string Arg1
        {
            get { return mArg1; }
            set { mArg1 = value; }
        }

        [XmlElement("Function")]
        public MetadataRegion.Function RegionFunction
        {
            get { return mFunction; }
            set { mFunction = value; }
        }


        #endregion

        #region Private Data Members

        private Rectangle mZoneRect;
        private MetadataRegion.RegionType mType;
        private int mWaypointId;
        private string mRegionName;
        private bool mEnabled;
        /// <summary>
        /// Never set by the constructor, so it stays Passive (0) unless the XML supplies it.
        /// </summary>
        private MetadataRegion.Function mFunction;
        private List<ComputedPath> mNeighborPaths;
        /// <summary>
        /// Both arguments stay null when absent from the XML.
        /// </summary>
        private string mArg0;
        private string mArg1;

        #endregion
    }
}
