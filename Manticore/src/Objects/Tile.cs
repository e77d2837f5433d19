/*
 * Defines a tile, a BaseEntity that draws one named animation from one sprite sheet and is placed
 * on a grid through Row and Column. The two-argument constructor strips the sheet name's
 * extension, builds a one-animation list through CreateTileSprite and starts that animation.
 * Update replaces the base version entirely, so tiles skip partition upkeep, rotation, property
 * write-back and disposal checks. They only advance the animation and, with parallax on,
 * reposition from the stored origin plus offset.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Manticore.Level;
using Manticore;
using CoreData2D;

namespace Manticore.Objects
{
    /// <summary>
    /// References an
    /// animation on a particular spritesheet.
    /// </summary>
    public class Tile : BaseEntity
    {
        /// <summary>
        /// Shared counter that is appended to "_tile" and incremented for every tile built, so
        /// names run _tile0, _tile1 and so on.
        /// </summary>
        public static int TileAsEntitySuffix = 0;
        private int mRow;
        private int mColumn;
        private string mSpritesheetName;
        private string mAnimationToPlay;
        private bool mStretch;
        private bool mEnableParallaxPositioning;

        private Vector2 mOriginalPosition;
        private Vector2 mParallaxOffset;

        /// <summary>
        /// Leaves the sheet and animation unset, so CreateTileSprite must be called after they are
        /// assigned.
        /// </summary>
        public Tile() : base("_tile"+TileAsEntitySuffix++)
        {
            mSpawnType = EntityStubXML.SpawnType.INTERNAL;
            mStretch = false;
        }

        public Tile(string spriteSheetName, string animationToPlay) : base("_tile" + TileAsEntitySuffix++)
        {
            // Needs a dot in the name, because LastIndexOf gives -1 without one and Substring then
            // throws; "tiles.xnb" becomes "tiles".
            mSpritesheetName = spriteSheetName.Substring(0, spriteSheetName.LastIndexOf("."));
            mAnimationToPlay = animationToPlay;
            CreateTileSprite();
            mSprite.AnimationControl.PlayAnimation(mSprite[animationToPlay]);
        }

        /// <summary>
        /// The reference names the same cache key, so CreateSprite finds the sheet already present
        /// and loads nothing more. Because mOriginalPosition is reset to zero, Row and Column must
        /// be set after this call for parallax to keep them.
        /// </summary>
        public void CreateTileSprite()
        {
            SpriteSheet sheet;
            if (ManticoreEngine.SpriteSheetCache.ContainsKey(mSpritesheetName))
            {
                sheet = ManticoreEngine.SpriteSheetCache[mSpritesheetName];
            }
            else
            {
                sheet = new SpriteSheet(mSpritesheetName, ManticoreEngine.ContentManager);
                ManticoreEngine.SpriteSheetCache.Add(mSpritesheetName, sheet);
            }
            CoreData2D.NPAnimationListXML animList = new CoreData2D.NPAnimationListXML();
            List<CoreData2D.SpriteAnimReferenceXML> list = new List<CoreData2D.SpriteAnimReferenceXML>(1);
            var tileRefAnim = new CoreData2D.SpriteAnimReferenceXML();
            tileRefAnim.AnimationName = sheet[mAnimationToPlay].AnimationInfo.Name;
            tileRefAnim.ReferenceName = tileRefAnim.AnimationName;
            tileRefAnim.SpriteSheetName = mSpritesheetName;
            list.Add(tileRefAnim);
            animList.Animations = list;
            CreateSprite(animList);
            mOriginalPosition = Vector2.Zero;
        }

        public override void Update(GameTime gameTime)
        {
            if(mEnableParallaxPositioning)
            {
                // With origin (64, 32) and offset (-10, 0), the tile sits at (54, 32) every frame.
                mPosition = mOriginalPosition + mParallaxOffset;
            }
            mSprite.AnimationControl.Update(gameTime);
        }

        public override void Draw(Vector2 position)
        {
            if (mSprite.AnimationControl.HasAnAnimation)
            {
                Rectangle rect = new Rectangle();
                rect.X = (int)position.X;
                rect.Y = (int)position.Y;

                // Stretch fills a rectangle the size of the whole screen, starting at the given
                // corner.
                if (!mStretch)
                {
                    rect.Width = mSprite.AnimationControl.CurrentCell.Width;
                    rect.Height = mSprite.AnimationControl.CurrentCell.Height;
                }
                else
                {
                    rect.Width = ManticoreEngine.Renderer.ScreenSize.X;
                    rect.Height = ManticoreEngine.Renderer.ScreenSize.Y;
                }

                // Unlike BaseEntity.Draw, this always uses a white tint and no flip, and ignores
                // facing and custom sprite size.
                ManticoreEngine.Renderer.Sprite.Draw(mSprite.AnimationControl.CurrentAnimation.SpriteTexture,
                                              rect,
                                              mSprite.AnimationControl.CurrentCell,
                                              Color.White, mRotation,
                                              mSprite.AnimationControl.CurrentCenter,
                                              SpriteEffects.None, 1.0f);
            }

        }

        /// <summary>
        /// Setting it moves the tile to Row times Globals.CellSize and records that as the parallax
        /// origin; with a cell size of 32, row 3 gives y = 96.
        /// </summary>
        public int Row
        {
            set
            {
                mRow = value;
                mPosition.Y = mRow * Globals.CellSize;
                mOriginalPosition.Y = mPosition.Y;
            }
            get
            {
                return mRow;
            }
        }

        /// <summary>
        /// Setting it sets x and the parallax origin the same way Row does for y.
        /// </summary>
        public int Column
        {
            get
            {
                return mColumn;

            }
            set
            {
                mColumn = value;
                mPosition.X = mColumn * Globals.CellSize;
                mOriginalPosition.X = mPosition.X;
            }
        }

        public string SpritesheetName
        {
            get { return mSpritesheetName; }
            set { mSpritesheetName = value; }
        }

        public string AnimationToPlay
        {
            get { return mAnimationToPlay; }
            set { mAnimationToPlay = value; }
        }

        public bool Stretch
        {
            get { return mStretch; }
            set { mStretch = value; }
        }

        public bool EnableParallaxPositioning
        {
            get
            {
                return mEnableParallaxPositioning;
            }
            set
            {
                mEnableParallaxPositioning = value;
            }
        }

        public Vector2 ParallaxOffset
        {
            get
            {
                return mParallaxOffset;
            }
            set
            {
                mParallaxOffset = value;
            }
        }
    }
}
