/*
 * Shows a level number as one sprite per decimal digit, built from the LevelTile_set_b stub. Each
 * digit sprite plays the animation named after its digit character. InitializeLevelNumber builds
 * the digit objects and picks their offsets. Update then places each digit relative to the parent
 * control and adds it to the HUD layer every frame.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Manticore;
using Manticore.Objects;
using Manticore.Level;
using Manticore.Graphics;
using static Manticore.Graphics.DisplayList;

namespace Ramen.Objects.System.UI
{
    public class LevelLabel : UIControl
    {
        // Level Number
        int mLevelNumber;
        List<GameObject> mNumbers = new List<GameObject>();

        // digit group offsets
        bool mTwoDigits;
        Vector2 mSingleDigitOffset;
        Vector2 mSecondDigitOffset;

        private LevelLabel(string name,UIControl parent, int levelNum) : base(name, parent)
        {
            InitializeLevelNumber(levelNum, true);
        }

        /// <summary>
        /// Clears the digit list and rebuilds it, so calling this again with a new number replaces
        /// the old digits.
        /// </summary>
        public void InitializeLevelNumber(int levelNum, bool ignorePartition)
        {
            EntityStubXML stub = ManticoreEngine.ETL.Find("LevelTile_set_b").Clone();
            Initialize(stub);

            CreateSprite(stub.AnimationList);

            this.IgnorePartitionSystem = true;

            // Numbers from 10 up switch to the two-digit layout.
            if (levelNum >= 10)
                mTwoDigits = true;

            // Hard-coded offsets within the tile for the digit(s)
            if (mTwoDigits)
            {
                // The two digits sit 40 pixels apart, either side of the single-digit spot at x
                // -60. Level 12 puts "1" at parent + (-80, -60) and "2" at parent + (-40, -60);
                // level 7 puts "7" at parent + (-60, -60).
                mSingleDigitOffset = new Vector2(-80, -60);
                mSecondDigitOffset = new Vector2(-40, -60);
            }
            else
            {
                mSingleDigitOffset = new Vector2(-60, -60);
            }

            // initialize the individual digits
            mLevelNumber = levelNum;

            string levelNumber = mLevelNumber.ToString();

            this.mNumbers.Clear();

            // create the game objects and put them in a list - do it this round about way in case we have a 3 digit number
            for (int i = 0; i < levelNumber.Length; i++)
            {
                GameObject newObj = new GameObject("number");
                newObj.Initialize(stub);
                newObj.CreateSprite(stub.AnimationList);
                // The digit character itself names the animation, so the stub has to provide
                // animations called "0" through "9".
                newObj.Sprite.PlayAnimation(levelNumber[i].ToString());

                mNumbers.Add(newObj);
            }

            // never accepts focus
            mAcceptsFocus = false;
            mHasFocus = false;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Move to proper position each game cycle
            int index = 0;

            foreach (GameObject number in mNumbers)
            {
                // Only index 0 takes the first offset and every later digit takes the second, so a
                // third digit would share the second digit's position.
                if (mTwoDigits)
                {
                    if (index == 0)
                        number.Position = this.mParentControl.Position + mSingleDigitOffset;
                    else
                        number.Position = this.mParentControl.Position + this.mSecondDigitOffset;
                }
                else
                {
                    number.Position = this.mParentControl.Position + mSingleDigitOffset;
                }

                // Draw on the HUD layer
                ManticoreEngine.Renderer.DisplayList.AddObject(number, Layer.HUD);

                index++;
            }
            
        }

        public static LevelLabel Instance(string name, UIControl parent, int levelNum)
        {
            return new LevelLabel(name, parent, levelNum);
        }
    }
}
