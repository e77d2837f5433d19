/*
 * Holds one composite background layer's settings and its entity and tile stubs as plain public
 * properties, so XmlSerializer can write and read it using the element names given in the
 * attributes. XmlSerializer builds it through the parameterless constructor and then assigns only
 * the elements present, so any element missing from a file keeps the constructor's default.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Manticore.Level
{
    public class CompositeBackgroundLayerXML
    {
        private string mEditorName;                      // The editor name of the layer
        private int mSubLayerIndex;                      // optional sublayer; used to co-locate on the same scroll layer
        private CompositeBackgroundLayer.ScrollMode mScrollMode; // how the scrolling will work
        private List<EntityStubXML> mEntities;           // shared entity stubs
        private List<TileStubXML> mTiles;                // shared tile stubs
        private CompositeBackgroundLayer.LayerType mLayerType;
        private bool mParallaxHorizontal;
        private bool mParallaxVertical;

        /// <summary>
        /// Defaults describe a layer with nothing set: sub layer 0, Static scrolling and Normal
        /// type. The empty lists keep Entities and Tiles from being null when their elements are
        /// absent, and both parallax flags stay false by field default.
        /// </summary>
        public CompositeBackgroundLayerXML()
        {
            mSubLayerIndex = 0;
            mEditorName = "Unnamed Layer";
            mScrollMode = CompositeBackgroundLayer.ScrollMode.Static;
            mLayerType = CompositeBackgroundLayer.LayerType.Normal;
            mEntities = new List<EntityStubXML>();
            mTiles = new List<TileStubXML>();
        }

        [XmlElement("EditorName")]
        public string EditorName
        {
            get { return mEditorName; }
            set { mEditorName = value; }
        }

        /// <summary>
        /// Written as element SubLayer, not SubLayerIndex, so changing this attribute would stop
        /// existing files from filling the value.
        /// </summary>
        [XmlElement("SubLayer")]
        public int SubLayerIndex
        {
            get { return mSubLayerIndex; }
            set { mSubLayerIndex = value; }
        }

        [XmlElement("ScrollMode")]
        public CompositeBackgroundLayer.ScrollMode ScrollMode
        {
            get { return mScrollMode; }
            set { mScrollMode = value; }
        }

        [XmlElement("LayerType")]
        public CompositeBackgroundLayer.LayerType LayerType
        {
            get { return mLayerType; }
            set { mLayerType = value; }
        }

        [XmlElement("ParallaxHorizontal")]
        public bool ParallaxHorizontal
        {
            get { return mParallaxHorizontal; }
            set { mParallaxHorizontal = value; }
        }

        [XmlElement("ParallaxVertical")]
        public bool ParallaxVertical
        {
            get { return mParallaxVertical; }
            set { mParallaxVertical = value; }
        }

        /// <summary>
        /// Serialized as an Entities wrapper element holding one Entity element per stub; Tiles
        /// below uses the same shape.
        /// </summary>
        [XmlArray("Entities")]
        [XmlArrayItem("Entity", typeof(EntityStubXML))]
        public List<EntityStubXML> Entities
        {
            get { return mEntities; }
            set { mEntities = value; }
        }

        [XmlArray("Tiles")]
        [XmlArrayItem("Tile", typeof(TileStubXML))]
        public List<TileStubXML> Tiles
        {
            get { return mTiles; }
            set { mTiles = value; }
        }
    }
}
