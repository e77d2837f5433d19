using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Manticore;
using Manticore.Objects;
using Manticore.Level;
using Ramen.Objects.System.UI;

namespace Ramen.Objects.System.UI.ElementFactory
{
    /*
     * This is the row of score stars that the user sees.
     */
    public class ScoreStars : UIControl
    {
        /// <summary>
        /// Row of five stars for a score, filled for earned stars and empty for the rest, drawn on
        /// the HUD layer and following the camera.
        /// </summary>
        private const string UIElementEntityName = "UI_set_b";

        private List<GameObject> mStars;
        private int mStarCount;
        private List <Vector2> mStarsStartPos;

        private ScoreStars(int numberOfStars, string name, UIControl parent)
            :
            base(name, parent)
        {
            mStarsStartPos = new List <Vector2>();
            mStarCount = numberOfStars;
            GenerateStars(numberOfStars);
        }

        /*
         * This function generates the stars based on the user score.
         */
        public static ScoreStars Instance(int score, UIControl parent)
        {
            // calculate the number of stars depending on the score
            int numberOfstars = CalculateNumberOfStars(score);

            return new ScoreStars(numberOfstars, "stars", parent);
        }


        /// <summary>
        /// Always builds exactly five stars. numberOfStars only decides how many from the left get
        /// the full animation, so 0 gives five empty stars.
        /// </summary>
        public void GenerateStars(int numberOfStars)
        {
            EntityStubXML stub = ManticoreEngine.ETL.Find(UIElementEntityName).Clone();
            mStars = new List<GameObject>();

            for (int i = 0; i < 5; i++)
            {
                GameObject star = new GameObject("Star" + i.ToString());
                star.Initialize(stub);
                star.CreateSprite(stub.AnimationList);

                if (i < numberOfStars)
                {
                    star.Sprite.PlayAnimation("FullStar");
                }
                else
                {
                    star.Sprite.PlayAnimation("EmptyStar");
                }

                // Stars are 64 pixels apart and centred on the parent's width, at a third of its
                // height plus 90. Example: a 1280x720 parent puts star 0 at (512, 330) and star 4
                // at (768, 330).
                star.Position = new Vector2((mParentControl.Bounds.Width / 2) - ((2 - i) * 64), (mParentControl.Bounds.Height / 3 ) + 90);
                mStarsStartPos.Add(star.Position);
                mStars.Add(star);
            }
            // Bounds run from the first star to the last. The height is 0 because all stars share
            // one Y value.
            Bounds = new Rectangle((int)mStars[0].Position.X, (int)mStars[0].Position.Y, (int)(mStars[4].Position.X - mStars[0].Position.X), (int)(mStars[4].Position.Y - mStars[0].Position.Y));
        }

        private static int CalculateNumberOfStars(int score)
        {
            int scoreNumber = score;
            float pctPar;

            // determine the ratio of percentage
            pctPar = (float)scoreNumber / (float)Globals.CurrentLevelPar.MaxScore * 100.0f;

            // Each band includes its lower edge: 20, 37, 60, 80 and 90 mark steps up. A score above
            // MaxScore (noodles have no cap) gets all five stars.
            if (pctPar >= 20 && pctPar < 37)
            {
                return 1;
            }
            else if (pctPar >= 37 && pctPar < 60)
            {
                return 2;
            }
            else if (pctPar >= 60 && pctPar < 80)
            {
                return 3;
            }
            else if (pctPar >= 80 && pctPar < 90)
            {
                return 4;
            }
            else if (pctPar >= 90)
            {
                return 5;
            }
            else if (pctPar >= 0 && pctPar < 20)
            {
                return 0;
            }
            else 
            {
                // A negative score throws. So does a NaN result, which comes from 0/0 when both the
                // score and MaxScore are zero.
                throw new Exception("The score value is out of the expected range.");
            }
        }

        public override void Update(GameTime gameTime)
        {
            // do stuff relative to camera
            for (int i = 0; i < 5; i++) 
            {
                mStars[i].Update(gameTime);

                // adjust by camera location
                mStars[i].Position = mStarsStartPos[i] + new Vector2(ManticoreEngine.Camera.Location.X, ManticoreEngine.Camera.Location.Y);
         		
                // render to display management list
                ManticoreEngine.Renderer.DisplayList.AddObject(mStars[i], Manticore.Graphics.DisplayList.Layer.HUD);
            }
        }

        public int StarCount
        {
            get
            {
                return mStarCount;
            }

            set
            {
                mStarCount = value;
            }
        }
    }
}
