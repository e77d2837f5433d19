/*
 * A small star icon on a level tile. Each instance takes one of four fixed slots, picked through
 * PositionOffset, while ExternalOffset shifts the whole group. When updated, a star positions
 * itself from its parent and adds itself to the HUD layer of the display list.
 */
using Microsoft.Xna.Framework;
using Manticore;
using Manticore.Objects;
using Manticore.Level;
using Manticore.Graphics;
using static Manticore.Graphics.DisplayList;

namespace Ramen.Objects.System.UI
{
    public class MiniStar : UIControl
    {
        #region Constructor
        

        private MiniStar(string name, UIControl parent) : base(name, parent)
        {
            // There are four slots in two columns (x 2 and 85) and two rows (y 2 and 90). Index 0
            // is top-left, 1 bottom-left, 2 top-right and 3 bottom-right.
            mPreMadeOffsets = new Vector2[4];

            mPreMadeOffsets[0].X = 2;
            mPreMadeOffsets[0].Y = 2;

            mPreMadeOffsets[1].X = 2;
            mPreMadeOffsets[1].Y = 90;


            mPreMadeOffsets[2].X = 85;
            mPreMadeOffsets[2].Y = 2;


            mPreMadeOffsets[3].X = 85;
            mPreMadeOffsets[3].Y = 90;


            EntityStubXML stub = ManticoreEngine.ETL.Find("LevelTile_set_b").Clone();
            Initialize(stub);

            CreateSprite(stub.AnimationList);

            this.ControlVisible = true;

            // never accepts focus
            mAcceptsFocus = false;
            mHasFocus = false;

            this.Sprite.PlayAnimation("SmallStar");
        }
        #endregion

        #region Public Methods

        Vector2[] mPreMadeOffsets;
        Vector2 mExternalOffset;
        int mPositionOffset;

        public Vector2 ExternalOffset
        {
            get { return mExternalOffset; }
            set { mExternalOffset = value; }
        }

        public int PositionOffset
        {
            get { return mPositionOffset; }
            set { mPositionOffset = value; }
        }

        public static MiniStar Instance(string name, UIControl parent)
        {
            return new MiniStar(name, parent);
        }

        /// <summary>
        /// A slot of 4 or more returns before base.Update, so that star is neither updated nor
        /// drawn. Example: slot 1 with ExternalOffset (-104, -100) and a parent at (300, 200) lands
        /// at (198, 190).
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // only draw stars that have a pre-made offset
            if (PositionOffset >= mPreMadeOffsets.Length)
                return;

            base.Update(gameTime);

            this.Position = mParentControl.Position + mPreMadeOffsets[PositionOffset] + mExternalOffset;

            // Draw on the HUD layer
            ManticoreEngine.Renderer.DisplayList.AddObject(this, Layer.HUD);
        }

        #endregion
    } // End of Class
} // End of Namespace
