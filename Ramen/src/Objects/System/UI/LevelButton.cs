/*
 * A level-select tile button that owns a lock image, a level number label, a big star and a list
 * of mini stars, all kept out of the partition system and drawn by hand. Each Update first copies
 * the tile's position to the child controls. It then draws either the lock alone or, for an
 * unlocked level, the mini stars or the big star plus the number, based on LevelStats. Pressing an
 * unlocked tile switches game mode, either to a cinematic that carries the level to load or
 * straight to InGameMode.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Manticore;
using Manticore.Objects;
using Manticore.Level;
using Manticore.Graphics;
using static Manticore.Graphics.DisplayList;

using Ramen.Modes;

namespace Ramen.Objects.System.UI
{
    public class LevelButton : UIButton
    {
        #region Private Variables
        HugeStar mBigStar;
        List<MiniStar> mStars;
        LevelLabel mLevelNumberLbl;
        int mLevelNumber;
        LockImage mLockImage;
        Vector2 miniStarGroupOffset;

        // stats
        LevelStatus mLevelStats;

        /// <summary>
        /// When this is true and the world has an intro name, a press plays the intro cinematic
        /// instead of loading the level directly.
        /// </summary>
        bool mTryToPlayCinematic = false;

        WorldInfo mWorldInfo = null;
        WorldStatus mWorldStatus;
        #endregion

        #region Properties
        public int LevelNumber { get { return mLevelNumber; } }
        #endregion

        #region Constructor
        private LevelButton(string name, UIControl parent, int levelNumber)
            : base(name, parent, "LevelTile_set_a", "LevelTile")
        {
            // Added to each mini star's own slot offset, which moves the whole group 104 pixels
            // left and 100 pixels up from the parent position.
            miniStarGroupOffset.X = -104f;
            miniStarGroupOffset.Y = -100f;

            mStars = new List<MiniStar>();

            this.EntityType = "LevelButton";

            mLevelNumberLbl = LevelLabel.Instance("levelNumber", this, levelNumber);
            mLockImage = LockImage.Instance("levelLocked", this);
            mBigStar = HugeStar.Instance("hugeStar", this);

            this.Sprite.PlayAnimation("LevelTile");

            // Starts unlocked with zero stars, so the constructor's MiniStarInit call creates no
            // stars. Stars appear only after LevelStats is replaced and MiniStarInit runs again.
            mLevelStats = LevelStatus.Instance(0, false);

            // ignore partitioning because we will manually add this to the display list
            this.IgnorePartitionSystem = true;
            mBigStar.IgnorePartitionSystem = true;
            mLevelNumberLbl.IgnorePartitionSystem = true;
            mLockImage.IgnorePartitionSystem = true;

            mLevelNumber = levelNumber;

            MiniStarInit();
        }

        /// <summary>
        /// Creates star objects from the current LevelStats.NumMiniStars and takes them out of
        /// partitioning. It appends to mStars without clearing the list first.
        /// </summary>
        public void MiniStarInit()
        {
            // Create mini stars
            PrepMiniStars();

            foreach (MiniStar star in mStars)
            {
                star.IgnorePartitionSystem = true;
            }
        }

        private void PrepMiniStars()
        {
           // puts the required number of stars in mStars
            for (int i = 0; i < mLevelStats.NumMiniStars; i++)
            {
                // Each star's index becomes its slot. With 5 stars the fifth gets slot 4, which
                // MiniStar skips when drawing.
                MiniStar star = MiniStar.Instance("miniStar" + i, this);
                star.PositionOffset = i;
                mStars.Add(star);
            }
        }

        #endregion

        #region Public Methods
        public static LevelButton Instance(string name, UIControl parent, int levelNumber)
        {
            return new LevelButton(name, parent, levelNumber);
        }

        /// <summary>
        /// The children are moved to this tile's position before anything is updated or drawn this
        /// frame.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // keep the controls together
            PropagatePosition();

            base.Update(gameTime);

            // A locked tile shows only the lock and returns early, so neither the stars nor the
            // level number are drawn.
            if (mLevelStats.LevelLocked)
            {
                DrawLock(gameTime);
                return;
            }
             
            // Check star status so we know what to draw...
            // Did we beat the level?
            //  No)  draw the number of stars they have earned
            //  Yes) draw a big star...
            // The number of the level is always drawn

            if (mLevelStats.NumMiniStars > 0 && !mLevelStats.LevelBeat)
                DrawMiniStars(gameTime);

            // Mini stars and the big star never show together: a beaten level shows only the big
            // star, whatever its star count.
            if (mLevelStats.LevelBeat)
                DrawBigStar(gameTime);

                DrawLevelNumber(gameTime);
        }
        #endregion


        #region Private Methods
        /// <summary>
        /// Also moves the base class's mSelectedHighlight. The lock, label and big star then
        /// overwrite these positions in their own Update, using fixed offsets from this tile.
        /// </summary>
        private void PropagatePosition()
        {
            mLockImage.Position = this.Position;
            mLevelNumberLbl.Position = this.Position;
            mBigStar.Position = this.Position;
            mSelectedHighlight.Position = this.Position;
        }

        private void DrawLevelNumber(GameTime gameTime)
        {
            mLevelNumberLbl.Update(gameTime);

            ManticoreEngine.Renderer.DisplayList.AddObject(mLevelNumberLbl, Layer.HUD);
        }

        private void DrawBigStar(GameTime gameTime)
        {
            mBigStar.Update(gameTime);

            ManticoreEngine.Renderer.DisplayList.AddObject(mBigStar, Layer.HUD);
        }

        /// <summary>
        /// Unlike the other Draw methods, this adds nothing to the display list itself; each
        /// MiniStar.Update adds its own star. The Position set here is replaced in that Update,
        /// which works from the parent's position.
        /// </summary>
        private void DrawMiniStars(GameTime gameTime)
        {
            foreach (MiniStar star in mStars)
            {
                star.Position = this.Position;
                star.ExternalOffset = miniStarGroupOffset;
                star.Update(gameTime);

            }

        }

        private void DrawLock(GameTime gameTime)
        {
            mLockImage.Update(gameTime);

            ManticoreEngine.Renderer.DisplayList.AddObject(mLockImage, Layer.HUD);
        }
        #endregion private methods

        #region Control Overrides

        /// <summary>
        /// Does nothing for a locked level, not even the base press work.
        /// </summary>
        public override void DoPressedWork()
        {
            if (!mLevelStats.LevelLocked)
            {
                // cinematics
                if (mTryToPlayCinematic && !String.IsNullOrEmpty(mWorldInfo.IntroName))
                {
                    // mark it as shown in world status and save the session
                    mWorldStatus.DoNotShowIntro = true;
                    GameSession.Instance().GetPrimarySession().SaveToDisk();

                    // cinematic will handle starting our level
                    CinematicMode.Cinematic toPlay = (CinematicMode.Cinematic)Enum.Parse(typeof(CinematicMode.Cinematic), mWorldInfo.IntroName, true);

                    // The arguments are the cinematic parsed from IntroName, then the mode, the
                    // level path and the spawn point to use once the cinematic ends. The parse
                    // ignores case, and Enum.Parse throws if the name matches no member.
                    Globals.GameModeMgr.ChangeGameMode("CinematicMode", new Object[] { 
                                                                               toPlay, 
                                                                              "InGameMode", // GM to switch to
                                                                              LevelStats.LevelPath, // Level to load
                                                                              "SpawnA" } ); // spawn location

                    // deliberately called after the game mode switch
                    base.DoPressedWork();

                    // don't do the rest of this
                    return;
                }


                // Without a cinematic, the level path and spawn point "SpawnA" go straight to
                // InGameMode, and base.DoPressedWork runs after the mode change.
                Globals.GameModeMgr.ChangeGameMode("InGameMode",
                    new string[] { LevelStats.LevelPath, 
                                    "SpawnA" } );


                // play any on-press functionality defined for this button
                base.DoPressedWork();
                
            }
        }
        #endregion


        public LevelStatus LevelStats
        {
            get { return mLevelStats; }
            set { mLevelStats = value; }
        }

        public bool TryToPlayCinematic
        {
            get { return mTryToPlayCinematic; }
            set { mTryToPlayCinematic = value; }
        }

        public WorldInfo WorldInfo
        {
            get { return mWorldInfo; }
            set { mWorldInfo = value; }
        }

        public WorldStatus WorldStatus
        {
            get { return mWorldStatus; }
            set { mWorldStatus = value; }
        }


    } // End of Class
} // End of Namespace
