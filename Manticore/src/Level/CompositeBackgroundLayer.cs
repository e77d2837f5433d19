/*
 * Holds the tiles of one composite background layer and keeps them placed relative to the camera.
 * CreateCBGLayerFromXML builds the tiles from a CompositeBackgroundLayerXML, registers each one
 * with the level's object manager and tags it for manual drawing on BG0. Update is then called
 * with the viewport and, depending on the scroll mode, repositions, updates and queues the tiles
 * on the renderer's display list. The global sprite-sheet path points at the Surfaces folder only
 * while the tiles are being built.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Manticore.Objects;
using System.IO;
using Manticore.Graphics;

namespace Manticore.Level
{
    public class CompositeBackgroundLayer
    {
        /// <summary>
        /// Static pins every tile to the camera. Direct leaves tiles at their own positions and
        /// culls them against the viewport. Parallax shifts tiles by a scaled camera offset.
        /// </summary>
        public enum ScrollMode
        {
            Static, 
            Direct,
            Parallax
        }

        public enum LayerType
        {
            Normal,
            Effect
        }

        #region Fields
        ScrollMode mScrollMode;
        LayerType mLayerType;

        List<Tile> mTiles;

        Vector2 mLayerOffset;
      
        bool mParallaxHorizontal;
        bool mParallaxVertical;
        /// <summary>
        /// Not read from the XML in CreateCBGLayerFromXML. It stays 0 until ParallaxScale is set,
        /// and while it is 0 every enabled parallax axis comes out as 0.
        /// </summary>
        float mParallaxMoveScale;
        #endregion

        #region Properties
        public ScrollMode ScrollingMode { get { return mScrollMode; } set { mScrollMode = value; } }
        public LayerType LayerMode { get { return mLayerType; } set { mLayerType = value; } }

        public List<Tile> Tiles { get { return mTiles; } set { mTiles = value; } }

        public Vector2 LayerOffset { get { return mLayerOffset; } set { mLayerOffset = value; } }
        public float ParallaxScale { get { return mParallaxMoveScale; } set { mParallaxMoveScale = value; } }
        public bool HorizontalParallax { get { return mParallaxHorizontal ; } set { mParallaxHorizontal = value; } }
        public bool VerticalParallax { get { return mParallaxVertical ; } set { mParallaxVertical = value; } }
        #endregion

        #region Constructors
        public CompositeBackgroundLayer()
        {

        }
        #endregion

        public void CreateCBGLayerFromXML(CompositeBackgroundLayerXML layerXML, ILevelObjectManager manager)
        {
            // Replaces any earlier tile list, so a second call drops this layer's references to
            // the first set, even though those tiles were already handed to the manager.
            mTiles = new List<Tile>();

            mScrollMode = layerXML.ScrollMode;
            mLayerType = layerXML.LayerType;
            mLayerOffset = Vector2.Zero;
            mParallaxHorizontal = layerXML.ParallaxHorizontal;
            mParallaxVertical = layerXML.ParallaxVertical;

            //NOTICE: We are setting our path to the Surfaces dir under Graphics for SS
            CoreData2D.PathSettings.GraphicsSpriteSheetsPath = "Graphics/Surfaces/";
            // Path.Combine adds no extra separator because "Content/" already ends with one, so
            // the result is "Content/Graphics/Surfaces/".
            CoreData2D.PathSettings.GraphicsSpriteSheetsPathWithContentRoot = Path.Combine("Content/", "Graphics/Surfaces/");

            Tile tempTile;
            foreach (TileStubXML stubTile in layerXML.Tiles)
            {
                // The scroll-mode flags are set before AddTile, so the manager receives tiles
                // already set up for parallax positioning or stretching. Direct tiles get neither
                // flag.
                tempTile = stubTile.ConvertToTile();

                //Locked behaviors
                if (mScrollMode == ScrollMode.Parallax)
                {
                    tempTile.EnableParallaxPositioning = true;

                   
                }
                else if (mScrollMode == ScrollMode.Static)
                {
                    tempTile.Stretch = true;
                
                }
                
                manager.AddTile(tempTile);
                mTiles.Add(tempTile);

                //Allow us to call draw manually
                tempTile.NoGOMUpdate = true;
                // Both values are set after AddTile, so they are not yet in place at the moment
                // the manager registers the tile.
                tempTile.RenderLayer = DisplayList.Layer.BG0;
            }

            //NOTICE: As soon as the Tiles have been added; we reset the path to the root of the Graphics dir
            CoreData2D.PathSettings.GraphicsSpriteSheetsPath = "Graphics/";
            CoreData2D.PathSettings.GraphicsSpriteSheetsPathWithContentRoot = Path.Combine("Content/", "Graphics/");
        }

        public void Update(GameTime gameTime, Rectangle viewport)
        {
            //Direct tracks the camera, Parallax on the other hand is offset

            Vector2 cameraPosition = ManticoreEngine.Camera.LocationF;
           
            //STATIC
            if (mScrollMode == ScrollMode.Static)
            {
                for (int i = 0; i < mTiles.Count; i++)
                {
                    // Every tile is moved to the camera location on each call, so static tiles
                    // stay fixed on screen. No culling is done in this mode.
                    mTiles[i].Position = cameraPosition;
                    mTiles[i].Update(gameTime);
                    ManticoreEngine.Renderer.DisplayList.AddObject(mTiles[i], mTiles[i].RenderLayer);
                }
            }
           
            //DIRECT
            else if (mScrollMode == ScrollMode.Direct)
            {
                for (int i = 0; i < mTiles.Count; i++)
                {
                    // Culling compares the tile's partition bounding box with the viewport passed
                    // in. Tiles outside it are neither updated nor queued on this call.
                    if (mTiles[i].BoundingBoxForParition.Intersects(viewport))
                    {
                        mTiles[i].Update(gameTime);
                        
                        ManticoreEngine.Renderer.DisplayList.AddObject(mTiles[i], mTiles[i].RenderLayer);
                    }
                }
            }
           
            //PARALLAX
            else if (mScrollMode == ScrollMode.Parallax)
            {
                // The offset is rebuilt from the camera on every call, and an axis without
                // parallax keeps the full camera coordinate. Example: camera (1000, 400), scale
                // 0.5, horizontal only gives an offset of (500, 400).
                Vector2 moveAmount = cameraPosition;

                if (mParallaxHorizontal)
                {
                    moveAmount.X = moveAmount.X * mParallaxMoveScale;
                }

                if (mParallaxVertical)
                {
                    moveAmount.Y = moveAmount.Y * mParallaxMoveScale;
                }

                // Overwrites anything OffsetLayer accumulated, so in Parallax mode a manual offset
                // lasts only until the next Update.
                mLayerOffset = moveAmount;

                for (int i = 0; i < mTiles.Count; i++)
                {
                    mTiles[i].ParallaxOffset = mLayerOffset;
                    mTiles[i].Update(gameTime);
                    ManticoreEngine.Renderer.DisplayList.AddObject(mTiles[i], mTiles[i].RenderLayer);
                }

            }
        }

        /// <summary>
        /// Adds to the current offset rather than replacing it. Update uses mLayerOffset only in
        /// Parallax mode, and recomputes it there first.
        /// </summary>
        public void OffsetLayer(float x, float y)
        {
            mLayerOffset.X += x;
            mLayerOffset.Y += y;
        }
    }
}
