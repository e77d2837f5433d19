/*
 * A level-select screen for one world that lays out one button per level in a grid and binds each
 * to the player's saved progress. The constructor builds the name text and calls InitializeEx,
 * which reads the world's level map, rebuilds the controls and gets the UIInputHandler for this
 * window. Gamepad input is ignored for the first 500 ms of the window's life and then passed to
 * that handler; left, right and OK go to the handler before the base class, and cancel triggers
 * the back button directly. Each Update shows the focused level's name, or "Locked", centred at
 * the top of the screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Manticore.Graphics.DisplayList;
using Manticore.Level;
using Manticore.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Manticore;

namespace Ramen.Objects.System.UI
{
    public class UIWorldScreen : UIWindow
    {
        TimeSpan mStartupCoolDown = TimeSpan.FromMilliseconds(500);
        /// <summary>
        /// Grows by elapsed game time in Update and is checked against mStartupCoolDown in
        /// HandleInput.
        /// </summary>
        TimeSpan mWindowLifeTime = TimeSpan.Zero;
        /// <summary>
        /// In trial mode, worlds without "Tutorial" in their name show only levels numbered below
        /// this, so levels 1 to 4.
        /// </summary>
        const int TrialModeLevelLimit = 5;
        /// <summary>
        /// The grid origin; YStartPos also serves as the spacing of both columns and rows.
        /// </summary>
        const int XStartPos = 275;
        const int YStartPos = 150;

        
        
        private UIInputHandler mHandler;
        private List<LevelButton> mWorlds;
        private bool mBackSelected;
        private List<LevelInfo> mLevelMap;
        private WorldInfo mWorldInfo;
        private LevelBackButton mBackButton;
        private XboxButtonLegend mButtonLegend;
        private TextObject mLevelNameText;

        public UIWorldScreen(string name, Rectangle bounds, WorldInfo world)
            : base(name, bounds)
        {
            mWorlds = new List<LevelButton>();
            IgnorePartitionSystem = true;
            mBackSelected = false;
            mWorldInfo = world;
            mLevelMap = new List<LevelInfo>();

            mButtonLegend = new XboxButtonLegend(true, true);

            InitializeLevelText();
            
            InitializeEx();
        }

        private void InitializeLevelText()
        {
            mLevelNameText = new TextObject("LevelNameText", "Segoe Print 36");
            mLevelNameText.EnableBorder = true;
            mLevelNameText.TextColor = Color.White;
            mLevelNameText.BorderColor = Color.Black;
        }

        private void UpdateLevelTextPosition()
        {

            // Centres the text on x = 640, so a 200-wide name starts at 540, and fixes it 7 units
            // from the top.
            float posX = 640 - (mLevelNameText.TextSize.X/2.0f);
            float posY = 7;

            mLevelNameText.Position = new Vector2(posX, posY);
        }


        public void InitializeEx()
        {
            List<LevelInfo> levelMap = mWorldInfo.GetLevelMap();

            // The list from the world info is stored as it is, so mLevelMap refers to that same
            // list.
            mLevelMap = levelMap; // reference for this level

            CreateUIElements();
            mHandler = UIInputHandler.Instance(this);
            
        }

        public override void Initialize(Manticore.Level.EntityStubXML stub)
        {
            base.Initialize(stub);
        }

        private void CreateBackButton()
        {
            // Lets set it to the bottom left
            Rectangle position = new Rectangle(100, 50, 0, 0);
            // The back button is kept in a field and not added to Controls; PressedCancel calls it
            // directly.
            mBackButton = new LevelBackButton(ElementFactory.ButtonFactory.ButtonTypes.LevelBack.ToString(), this);
            mBackButton.Bounds = position;
        }

        private void CreateUIElements()
        {
          // Clearing first lets ForceUpdate rebuild the grid without duplicating buttons.
          Controls.Clear();

          // Create back button
          CreateBackButton();

          int column = 0;
          int columnSpacing = YStartPos;
          int rowSpacing = YStartPos;
          int buttonsPerRow = 6;
          int row = 0;

          PlayerSession session = GameSession.Instance().GetPrimarySession();

          // Save data is reloaded from disk on every build, so the buttons reflect the latest
          // stored progress.
          session.LoadFromDisk();

          // Set to the row width, six, which is the index step between a button and the one
          // directly above or below it.
          mControlSwitchRateUD = buttonsPerRow;


            // First lets find the world data in the save data
          WorldStatus worldStatus = null;
          // Takes the first saved entry whose WorldName matches this world; null means no progress
          // is stored, and the buttons keep their default stats.
          foreach (WorldStatus w in session.PlayerSaveData.WorldProgressInfo)
          {
              if (w.WorldName == this.mWorldInfo.WorldName)
              {
                  worldStatus = w;
                  break;
              }  
          }

          int levelNumber = 1;

          foreach (var item in this.mLevelMap)
          {
              
              // levelNumber starts at 1, so in trial mode the loop stops before level 5.
              if (Guide.IsTrialMode && levelNumber >= TrialModeLevelLimit && (!mWorldInfo.WorldName.Contains("Tutorial")))
              {
                  break; 
              }
            
            
              // The button name joins the level name, "Button" and the column index before the
              // column is advanced.
              LevelButton levelBtn = LevelButton.Instance( item.mLevelName + "Button" + column,this, levelNumber);

              // Example: the eighth level sits at column 1, row 1, giving (275 + 150, 150 + 150) =
              // (425, 300); levels 1 to 6 fill row 0.
              Vector2 pos = new Vector2( XStartPos + ((column*columnSpacing)), YStartPos + (row*rowSpacing));
              levelBtn.Bounds = new Rectangle((int)pos.X, (int)pos.Y, 0, 0);
              column++;

              if (column >= buttonsPerRow)
              {
                  column = 0;
                  row++;
              }

              string path = Path.Combine("Content/World/", item.mLevelFile);


              if (worldStatus != null)
              {
                  // bind them properly
                  string name = item.mLevelName;
                  string file = item.mLevelFile;
                  // We need to use the statuses in the button

                  levelBtn.LevelStats = worldStatus.LevelStatuses[levelNumber - 1].Clone();
                  // The saved status is looked up by position, at index levelNumber - 1, and
                  // cloned before the level map's path and name are written onto the clone.
                  levelBtn.LevelStats.LevelPath = file;
                  levelBtn.LevelStats.LevelName = name;
                  levelBtn.MiniStarInit();
              }
              else
              {
                  //Defaults -->
                  levelBtn.LevelStats.LevelName = item.mLevelName;
                  levelBtn.LevelStats.LevelPath = item.mLevelFile;
              }

              // Level 1 is always unlocked here; other levels keep the lock state that came from
              // save data or the button's defaults.
              if (levelNumber == 1) // Unlock a level
              {
                  // Start first level
                  levelBtn.LevelStats.LevelLocked = false;

                  // Lets try to play a cinematic
                  if (worldStatus != null && worldStatus.DoNotShowIntro == false)
                  {
                      // The intro cinematic is flagged only for level 1, and only when saved
                      // progress exists and does not turn the intro off.
                      levelBtn.TryToPlayCinematic = true;
                      levelBtn.WorldInfo = this.mWorldInfo;
                      levelBtn.WorldStatus = worldStatus;
                  }
              }
              Controls.Add(levelBtn);
              levelNumber++;
          }

          // Lets focus on the last completed level
          SetFocusForWorldScreen();
        }

        private void SetFocusForWorldScreen()
        {
            // Lets look at our last played level and 
            int lastLevelPlayed = Globals.LastLevelLoaded;
         
            // A last-loaded level of 1 looks up focus by the back button's name; otherwise the
            // button with a matching LevelNumber is focused, and if none matches, the first
            // focusable control from the default pass keeps focus.
            if (Globals.LastLevelLoaded == 1)
            {
                SetFocus(ElementFactory.ButtonFactory.ButtonTypes.LevelBack.ToString());
            }
            else
            {
                // look for the file name
                foreach (UIControl ctrl in this.Controls)
                {
                    if (ctrl is LevelButton)
                    {
                        LevelButton lvlBtn = ctrl as LevelButton;
                        if (lvlBtn.LevelNumber == lastLevelPlayed)
                        {
                            SetFocus(lvlBtn.Name);
                            break;
                        }
                    }
                }
            }
        }

        public override void  PressedLeft()
        {
 	        mHandler.PressedLeft();
            base.PressedLeft();
        }

        public override void HandleInput(GamePadState state)
        {
            // Until the window has existed longer than 500 ms, input is dropped and PreviousState
            // is left unchanged; after that the handler interprets the state, not the base
            // HandleInput.
            if (this.mWindowLifeTime > mStartupCoolDown)
            {
                // Lets send in the gamepadstate every frame and update the
                // the handler
                mHandler.HandleInput(state);
                PreviousState = state;
            }
        }

        public override void PressedRight()
        {
            mHandler.PressedRight();
            base.PressedRight();
        }

        public override void PressedOK()
        {
            mHandler.PressedOK();
            base.PressedOK();
        }

        public override void  PressedCancel()
        {
 	        // The back button's own press work runs before the base cancel handling.
 	        mBackButton.DoPressedWork();

            base.PressedCancel();
        }

        public override void Update(GameTime gameTime)
        {
            mWindowLifeTime += gameTime.ElapsedGameTime;
            mButtonLegend.Update();

            if (this.mLevelNameText != null)
            {
                // Only a focused LevelButton changes the text; any other focused control leaves
                // the last name shown.
                if (mFocusedControl.EntityType == "LevelButton")
                {
                    LevelButton levelBtn = mFocusedControl as LevelButton;
                    string levelName = levelBtn.LevelStats.LevelName;

                    if (!levelBtn.LevelStats.LevelLocked)
                    {
                        mLevelNameText.Text = levelName;
                    }
                    else
                    {
                        mLevelNameText.Text = "Locked";
                    }
                }             


                // Recomputed every frame after the text may have changed, because the centring
                // depends on TextSize.
                UpdateLevelTextPosition();

                mLevelNameText.Update(gameTime);
                ManticoreEngine.Renderer.DisplayList.AddObject(mLevelNameText, Layer.HUD);

            }


            
            // The base update runs last, after the name text has been added to the HUD layer.
            base.Update(gameTime);
        }

        public bool BackSelectionMade
        {
            get{ return mBackSelected;}
            set{ mBackSelected = value;}
        }


        public void ForceUpdate()
        {
            // Rebuilds the whole grid, which reloads save data and resets focus.
            CreateUIElements();
        }

        internal void SetBackSelected()
        {
            // Only sets the flag; BackSelectionMade can set or clear it too.
            this.mBackSelected = true;
        }
    }
}
