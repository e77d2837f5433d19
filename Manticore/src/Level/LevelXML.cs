/*
 * Holds a level in a form that XmlSerializer can write and read, along with the editor-side stubs
 * for its collision surfaces. LevelXML owns lists of surface, tile, entity and metadata stubs.
 * Save first normalizes the surface and entity stubs in place and then serializes the whole
 * object, while Load builds a new LevelXML from a file. Each SurfaceStubXML keeps a box or a line,
 * its surface settings and its editor bounds, and ConvertToSurface turns it into an engine
 * Surface. The hit tests and Resize methods edit a stub, and the Resize methods keep the box
 * vertices and the stored bounds in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using Manticore.Objects;
using static Manticore.Objects.Surface;

namespace Manticore.Level
{
    /*
     * SurfaceXML is a stub for storing the screen location of the surface so it
     * can be loaded in the editor.
     * 
     * Further, it holds information that it requires to become a Surface.
     * 
     */
    public class SurfaceStubXML
    {
        /// <summary>
        /// Editor bounds of the surface. The Resize methods change these together with the box
        /// vertices, so the stored rectangle keeps matching the shape.
        /// </summary>
        private int mEditor_X, mEditor_Y,
                    mEditor_Width, mEditor_Height;

        /// <summary>
        /// A stub holds a box or a line. ConvertToSurface checks the box first, so if both are set
        /// the line is not used.
        /// </summary>
        private CoreData2D.Boxagon2DXMLWrapper mCollisionBox;
        private CoreData2D.Line mCollisionLine;

        /// <summary>
        /// ConvertToSurface copies these settings onto the Surface. Definition also decides whether
        /// Save truncates the box or clears the line's stub flag.
        /// </summary>
        private SurfaceDefinition mSurfaceDef;
        private SurfaceType mSurfaceType;
        private CollisionType mCollisionType;
        private SurfaceComposition mComposition;
        private SurfaceOptions mSurfaceOptions;

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor. A stub made this way has no box
        /// or line until its properties are filled in, and ConvertToSurface throws until then.
        /// </summary>
        public SurfaceStubXML()
        {
        }

        /// <summary>
        /// Definition becomes Box to match the given shape. Collision type, composition and options
        /// keep their default values until assigned.
        /// </summary>
        public SurfaceStubXML(CoreData2D.Boxagon2DXMLWrapper collisionBox, SurfaceType surfaceType)
            :this()
        {
            this.mCollisionBox = collisionBox;
            this.mSurfaceType = surfaceType;
            this.mSurfaceDef = SurfaceDefinition.Box;
        }

        /// <summary>
        /// This is the line counterpart of the box constructor. Definition becomes Line, so Save
        /// and ConvertToSurface treat the stub as a line.
        /// </summary>
        public SurfaceStubXML(CoreData2D.Line line, SurfaceType surfaceType)
            :this()
        {
            this.mCollisionLine = line;
            this.mSurfaceType = surfaceType;
            this.mSurfaceDef = SurfaceDefinition.Line;
        }

        // Converts this stub into a surface for the engine
        public Surface ConvertToSurface()
        {
            Surface surface;

            // The branch depends on which shape is present, not on Definition. Definition is
            // assigned afterwards from the stub, replacing any value the Surface constructor set.
            if (mCollisionBox != null)
            {
                surface = new Surface(mCollisionBox.ConvertToBoxagon());
            }
            else if (mCollisionLine != null)
            {
                surface = new Surface(mCollisionLine);
            }
            else
            {
                // Reached when neither shape is set, as with a stub built by the parameterless
                // constructor and never filled in.
                throw new CoreData2D.NPException("No available surface definition to convert!");
            }
            
            // These assignments run after construction, so the stub's settings take the place of
            // the new Surface's own values.
            surface.Definition = Definition;
            surface.TypeOfSurface = TypeOfSurface;
            surface.TypeOfCollision = TypeOfCollision;
            surface.Options = SurfaceOptions;
            surface.Composition = Composition;

            // Re-generate the vertices
            if( surface.Definition == SurfaceDefinition.Box )
                surface.Collision.BoundingBox.RegenerateVertices();


            return surface;
        }

        // Returns if the mouse click intersected with any part of this stub's surface
        public bool Editor_ClickedOnLine(int x, int y)
        {
            // A hit means the click is within 3 units of either endpoint of the line. A box stub
            // always returns false.
            return Editor_ClickedOnLineStart(x, y) || Editor_ClickedOnLineEnd(x, y);
        }

        public bool Editor_ClickedOnLineStart(int x, int y)
        {
            // Only line stubs can be hit; with no line the result is false.
            if (mCollisionLine != null)
            {
                // This is the straight-line distance from the start point to the click. Example:
                // with the start at (0,0), a click at (2,2) gives about 2.83, a hit, while (3,1)
                // gives about 3.16, a miss.
                float d = (float)Math.Sqrt(Math.Pow(mCollisionLine.StartPoint.X - x, 2) + 
                                           Math.Pow(mCollisionLine.StartPoint.Y - y, 2));

                return (d <= 3.0f);
            }

            return false;
        }

        public bool Editor_ClickedOnLineEnd(int x, int y)
        {
            if (mCollisionLine != null)
            {
                // Same 3-unit test as ClickedOnLineStart, measured against the end point.
                float d = (float)Math.Sqrt(Math.Pow(mCollisionLine.EndPoint.X - x, 2) +
                                           Math.Pow(mCollisionLine.EndPoint.Y - y, 2));

                return (d <= 3.0f);
            }

            return false;
        }

        // Resizes the board to the left
        public void ResizeLeft(int offsetX)
        {
            // Call this only on box stubs, since mCollisionBox must be set. Only a four-vertex box
            // is resized; any other count leaves the stub unchanged. Vertices 0 and 3 form the
            // left edge. Editor_X moves by offsetX and Editor_Width shrinks by the same amount, so
            // the right edge stays put. Example: X 10, width 50 and offset 5 give X 15 and width
            // 45, with the right edge still at 60.
            if (mCollisionBox.Vertices.Count == 4)
            {
                mCollisionBox.Vertices[0].X += offsetX;
                mCollisionBox.Vertices[3].X += offsetX;

                mEditor_X += offsetX;
                mEditor_Width -= offsetX;
            }
        }

        // Resizes the board to the right
        public void ResizeRight(int offsetX)
        {
            // Vertices 1 and 2 form the right edge. Editor_Width grows by offsetX while Editor_X
            // stays, so a negative offset narrows the box.
            if (mCollisionBox.Vertices.Count == 4)
            {
                mCollisionBox.Vertices[1].X += offsetX;
                mCollisionBox.Vertices[2].X += offsetX;

                mEditor_Width += offsetX;
            }
        }

        // Resizes the board to the top
        public void ResizeTop(int offsetY)
        {
            // Vertices 0 and 1 form the top edge. As in ResizeLeft, Editor_Y moves by offsetY and
            // Editor_Height shrinks by the same amount, so the bottom edge stays fixed.
            if (mCollisionBox.Vertices.Count == 4)
            {
                mCollisionBox.Vertices[0].Y += offsetY;
                mCollisionBox.Vertices[1].Y += offsetY;

                mEditor_Y += offsetY;
                mEditor_Height -= offsetY;
            }
        }

        // Resizes the board to the bottom
        public void ResizeBottom(int offsetY)
        {
            // Vertices 2 and 3 form the bottom edge; only Editor_Height changes.
            if (mCollisionBox.Vertices.Count == 4)
            {
                mCollisionBox.Vertices[2].Y += offsetY;
                mCollisionBox.Vertices[3].Y += offsetY;

                mEditor_Height += offsetY;
            }
        }

        #region Accessors

        /// <summary>
        /// The element names set by these attributes are the ones written to and read from level
        /// files, so renaming them stops existing files from loading their values.
        /// </summary>
        [XmlElement("CollisionLine")]
        public CoreData2D.Line CollisionLine
        {
            get
            {
                return mCollisionLine;
            }
            set
            {
                mCollisionLine = value;
            }
        }

        [XmlElement("SurfaceType")]
        public SurfaceType TypeOfSurface
        {
            get
            {
                return mSurfaceType;
            }

            set
            {
                mSurfaceType = value;
            }
        }

        [XmlElement("SurfaceDef")]
        public SurfaceDefinition Definition
        {
            get
            {
                return mSurfaceDef;
            }
            set
            {
                mSurfaceDef = value;
            }
        }

        [XmlElement("CollisionType")]
        public CollisionType TypeOfCollision
        {
            get
            {
                return mCollisionType;
            }
            set
            {
                mCollisionType = value;
            }
        }

        [XmlElement("Composition")]
        public SurfaceComposition Composition
        {
            get
            {
                return mComposition;
            }
            set
            {
                mComposition = value;
            }
        }

        [XmlElement("SurfaceOptions")]
        public SurfaceOptions SurfaceOptions
        {
            get
            {
                return mSurfaceOptions;
            }
            set
            {
                mSurfaceOptions = value;
            }
        }

        /// <summary>
        /// This is serialized under the element name Vertices, although the property holds the
        /// whole box wrapper.
        /// </summary>
        [XmlElement("Vertices")]
        public CoreData2D.Boxagon2DXMLWrapper CollisionBox
        {
            get
            {
                return mCollisionBox;
            }
            set
            {
                mCollisionBox = value;
            }
        }

        /// <summary>
        /// The editor bounds are saved with the level so the editor can place the surface again.
        /// ConvertToSurface does not pass them to the engine Surface.
        /// </summary>
        [XmlElement("BoundsX")]
        public int Editor_X
        {
            get
            {
                return mEditor_X;
            }
            set
            {
                mEditor_X = value;
            }
        }

        [XmlElement("BoundsY")]
        public int Editor_Y
        {
            get
            {
                return mEditor_Y;
            }
            set
            {
                mEditor_Y = value;
            }
        }

        [XmlElement("BoundsH")]
        public int Editor_Width
        {
            get
            {
                return mEditor_Width;
            }
            set
            {
                mEditor_Width = value;
            }
        }

        [XmlElement("BoundsW")]
        public int Editor_Height
        {
            get
            {
                return mEditor_Height;
            }
            set
            {
                mEditor_Height = value;
            }
        }



        #endregion
    }

    // An XML wrapper for the level
    [XmlRootAttribute("Level", IsNullable = false)]
    public class LevelXML
    {
        // Properties for the level
        private string mName;
        /// <summary>
        /// Width and Height start at 40 and 23 and are written as attributes of the root Level
        /// element.
        /// </summary>
        private int mWidth, mHeight;
        /// <summary>
        /// Starts as null and is serialized as the CBG element.
        /// </summary>
        private string mCBGName;

        // Level data containers
        private List<SurfaceStubXML> mLevelCollisionBoxes;
        /// <summary>
        /// Each list is created empty in the constructor and filled by XmlSerializer on Load. Save
        /// walks the surface and entity lists before writing.
        /// </summary>
        private List<TileStubXML> mLevelTileGraphics;
        private List<EntityStubXML> mLevelEntities;
        private List<MetadataRegionXML> mLevelMetadata;

        // Level notifications, alerts, and triggers
        private string mLoadScript;


        // Empty constructor to initialize members
        public LevelXML()
        {
            // On Load, XmlSerializer runs this constructor first, so any value missing from the
            // file keeps the default set here.
            mName = "Unnamed Level";
            mWidth = 40;
            mHeight = 23;
            mLoadScript = string.Empty;
            mCBGName = null;

            mLevelCollisionBoxes = new List<SurfaceStubXML>();
            mLevelTileGraphics = new List<TileStubXML>();
            mLevelEntities = new List<EntityStubXML>();
            mLevelMetadata = new List<MetadataRegionXML>();
        }

        // Saves the level to XML
        public void Save(string file)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(LevelXML));
                // The StreamWriter creates or overwrites the target file here, before any stub is
                // touched.
                TextWriter writer = new StreamWriter(file);

                // Clear data in unsaved objects that should be defaults

                foreach (SurfaceStubXML surface in mLevelCollisionBoxes)
                {
                    // These changes happen in place on the live stubs and remain after Save
                    // returns. Box vertices are truncated to int boundaries, and lines lose their
                    // stub flag. Definition, not which shape is set, picks the branch.
                    if (surface.Definition == SurfaceDefinition.Box)
                    {
                        surface.CollisionBox.TruncateToIntBoundaries();
                    }
                    else if (surface.Definition == SurfaceDefinition.Line)
                    {
                        surface.CollisionLine.IsStub = false;
                    }
                }

                foreach (EntityStubXML entity in mLevelEntities)
                {
                    // Entities that use default properties drop their property set, and every
                    // entity drops its animation list and DST. As a result these values are not
                    // written to the file, and the in-memory entities lose them as well.
                    if (entity.UseDefaultProperties)
                    {
                        entity.Properties = null;
                    }

                    entity.AnimationList = null;
                    entity.DST = null;
                }

                // Writes the whole LevelXML, including the lists exposed through the accessors,
                // under the names declared on them.
                serializer.Serialize(writer, this);
                writer.Close();
            }
            catch (InvalidOperationException ex)
            {
                // Only InvalidOperationException and XML errors are logged and rewrapped as
                // NPException. Other exceptions, such as I/O errors while opening the file, reach
                // the caller unchanged.
                ManticoreEngine.Logger.LogEx(ex);
                throw new CoreData2D.NPException("Level serialization failure: " + ex.Message);
            }
            catch (System.Xml.XmlException ex)
            {
                ManticoreEngine.Logger.LogEx(ex);
                throw new CoreData2D.NPException("Level save failure: " + ex.Message);
            }
        }

        // Loads a level from XML
        public static LevelXML Load(string file)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(LevelXML));
                TextReader reader = new StreamReader(file);
                System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings();
                // DTDs in the file are skipped rather than processed. With no resolver set, the
                // reader does not fetch external resources while parsing.
                settings.DtdProcessing = System.Xml.DtdProcessing.Ignore;
                settings.XmlResolver = null;
                System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(reader, settings);
                // The as cast yields null if the deserialized object is not a LevelXML, so a
                // caller can receive null without an exception.
                LevelXML level = (serializer.Deserialize(xmlReader)) as LevelXML;

                reader.Close();

                return level;
            }
            catch (FileNotFoundException ex)
            {
                // A missing file and an XmlException are logged and rethrown as NPException naming
                // the file. Any other exception passes through unchanged.
                ManticoreEngine.Logger.LogEx(ex);
                throw new CoreData2D.NPException("Level file not found: " + file);
            }
            catch (System.Xml.XmlException ex)
            {
                ManticoreEngine.Logger.LogEx(ex);
                throw new CoreData2D.NPException("Failed to load level: " + file);
            }
        }

        // Returns the information about the level
        #region Accessors

        [XmlAttributeAttribute("Name")]
        public string Name
        {
            // Name, Width and Height are attributes on the root Level element rather than child
            // elements.
            get { return mName; }
            set { mName = value; }
        }

        [XmlAttributeAttribute("Width")]
        public int Width
        {
            get { return mWidth; }
            set { mWidth = value; }
        }

        [XmlAttributeAttribute("Height")]
        public int Height
        {
            get { return mHeight; }
            set { mHeight = value; }
        }

        [XmlElement("CBG")]
        public string CBGName
        {
            get
            {
                return mCBGName;
            }
            set
            {
                mCBGName = value;
            }
        }

        [XmlElementAttribute("LoadScript")]
        public string LoadScript
        {
            get { return mLoadScript; }
            set { mLoadScript = value; }
        }

        /// <summary>
        /// The setter lets XmlSerializer or a caller replace the whole list. Save then iterates
        /// whatever list was assigned.
        /// </summary>
        [XmlArrayAttribute("CollisionBoxes"), XmlArrayItem("Boxagon", typeof(SurfaceStubXML))]
        public List<SurfaceStubXML> SurfaceData
        {
            get { return mLevelCollisionBoxes; }
            set { mLevelCollisionBoxes = value; }
        }

        [XmlArrayAttribute( "Tiles"), XmlArrayItem("TileGraphic", typeof(TileStubXML))]
        public List<TileStubXML> TileGraphics
        {
            get { return mLevelTileGraphics; }
            set { mLevelTileGraphics = value; }
        }

        [XmlArrayAttribute("Entities"), XmlArrayItem("Entity", typeof(EntityStubXML))]
        public List<EntityStubXML> Entities
        {
            get { return mLevelEntities; }
            set { mLevelEntities = value; }
        }

        [XmlArrayAttribute("Metadata"), XmlArrayItem("MD", typeof(MetadataRegionXML))]
        public List<MetadataRegionXML> Metadata
        {
            get { return mLevelMetadata; }
            set { mLevelMetadata = value; }
        }

        #endregion
    }
}
