/*
 * Carries one tile's grid position, spritesheet name, animation name and render layer as XML
 * attributes, and turns them into a live Tile through ConvertToTile.
 */
using System.Xml.Serialization;
using Manticore.Objects;
using Microsoft.Xna.Framework;

namespace Manticore.Level
{
    public class TileStubXML
    {
        #region Private Properties

        private int mRow;
        private int mColumn;
        //PROP: Spritesheet
        private string mSpritesheetName;
        //Prop: AnimationToPlay
        private string mAnimationToPlay;
        private Graphics.DisplayList.Layer mLayer;
        #endregion

        #region Public Access

        public TileStubXML()
        {
        }

        /// <summary>
        /// Each call builds a new Tile from the spritesheet and animation names, copies row, column
        /// and layer onto it, and calls UpdatePartitionBoundingBox last, after the position and
        /// layer are set.
        /// </summary>
        public Tile ConvertToTile()
        {
            Tile convertTile = new Tile(SpritesheetName, AnimationToPlay);
            convertTile.Row = Row;
            convertTile.Column = Column;
            convertTile.RenderLayer = Layer;
            convertTile.UpdatePartitionBoundingBox();
            return convertTile;
        }

        /// <summary>
        /// All five values are XML attributes rather than child elements, so one tag carries Row,
        /// Column, Layer, Spritesheet and AnimationToPlay together.
        /// </summary>
        [XmlAttributeAttribute("Layer")]
        public Graphics.DisplayList.Layer Layer
        {
            get { return mLayer; }
            set { mLayer = value; }
        }

        [XmlAttributeAttribute("Row")]
        public int Row
        {
            get { return mRow; }
            set { mRow = value; }
        }

        [XmlAttributeAttribute("Column")]
        public int Column
        {
            get { return mColumn; }
            set { mColumn = value; }
        }

        [XmlAttributeAttribute("Spritesheet")]
        public string SpritesheetName
        {
            get { return mSpritesheetName; }
            set { mSpritesheetName = value; }
        }

        [XmlAttributeAttribute("AnimationToPlay")]
        public string AnimationToPlay
        {
            get { return mAnimationToPlay; }
            set { mAnimationToPlay = value; }
        }
        #endregion

    }
}
