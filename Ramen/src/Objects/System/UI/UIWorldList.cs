/*
 * Shows the world selection screen as pages of up to three world buttons, taken from either the
 * regular or the tutorial world list. Each rebuild clears every control, then adds a Back button
 * after the first page, a Next button before the last page and one button per world. It then
 * focuses the first world button. SetSelectedWorld and SetBackSelected record the outcome, which
 * callers read through SelectionMade, SelectedWorld and BackSelected. CurrentPage together with
 * ForceUpdate lets the page be changed and redrawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Manticore;
using Ramen;
using Manticore.Level;
using Ramen.Objects;
using Ramen.Objects.System.UI.ElementFactory;

namespace Ramen.Objects.System.UI
{
    public class UIWorldList : UIWindow
    {
        #region Consts & Enums
        /// <summary>
        /// Left edge of the first button on a full page; each later button steps 350 to the right,
        /// giving x positions of 300, 650 and 1000.
        /// </summary>
        private const int XStartPos = 300;
        #endregion

        #region Variables
        private UIInputHandler mHandler;
        private WorldNextButton mNextButton;
        private WorldBackButton mBackButton;
        private MenuButton mMenuButton;
        private XboxButtonLegend mButtonLegend;
        private List<WorldButton> mWorlds;

        //scrolled menus
        private int mNumScrollPages;
        /// <summary>
        /// The page count is ceil(worlds / 3) and the current page runs from 0 to one less;
        /// PrepWorldListUI sets both.
        /// </summary>
        private int mCurrentPage;

        //WorldSelectionData
        private bool mSelectionMade;
        private bool mBackSelected = false;
        private bool mUseTutWorldList;
        private WorldInfo mSelectedWorld;
        #endregion

        #region Constructor(s)
        /// <summary>
        /// The page is built immediately from the chosen world list, and Initialize builds it again
        /// starting from page 0.
        /// </summary>
        public UIWorldList(string name, Rectangle bounds, bool useTutWorldList) : base(name, bounds)
        {
            mHandler = UIInputHandler.Instance(this);
            //load the correct amount of world IDs from the global list using scroll pages and the amount of worlds per scroll page
            mWorlds = new List<WorldButton>();
            base.IgnorePartitionSystem = true;
            mSelectionMade = false;
            this.mSelectedWorld = null;
            mUseTutWorldList = useTutWorldList;
            this.mButtonLegend = new XboxButtonLegend(true, true);
            this.PrepWorldListUI();
        }
        #endregion

        #region Add Buttons
        private void CreateNextButton()
        {
            Rectangle bounds = new Rectangle(1130, 420, 0, 0);
            mNextButton = new WorldNextButton(ButtonFactory.ButtonTypes.Next.ToString(), this);
            mNextButton.Bounds = bounds;

            Controls.Add(mNextButton);
        }

        /// <summary>
        /// The menu button is kept for PressedCancel but is not added to Controls. Its null return
        /// leaves focus to the first world button.
        /// </summary>
        private UIControl CreateMenuButton()
        {
            Rectangle bounds = new Rectangle(50, 50, 0, 0);
            mMenuButton = new MenuButton(ButtonFactory.ButtonTypes.Menu.ToString(), this);
            mMenuButton.Bounds = bounds;

            return null;
        }

        private void CreateBackButton()
        {
            Rectangle bounds = new Rectangle(50, 420, 0, 0);
            mBackButton = new WorldBackButton(ButtonFactory.ButtonTypes.WorldBack.ToString(), this);
            mBackButton.Bounds = bounds;

            Controls.Add(mBackButton);
        }
        #endregion

        #region Initialize
        public override void Initialize(Manticore.Level.EntityStubXML stub)
        {
            base.Initialize(stub);
            this.PrepWorldListUI();
        }
        #endregion

        #region Prep UI
        /// <summary>
        /// Resets to page 0 and sets the page count to ceil(worlds / 3): seven worlds give 3 pages,
        /// and three worlds give 1.
        /// </summary>
        private void PrepWorldListUI()
        {
            this.mCurrentPage = 0;

            if (!this.mUseTutWorldList)
            {
                mNumScrollPages = (int)Math.Ceiling((double)(GameSession.Instance().WorldList.Worlds).Count / 3.0);
            }
            else
            {
                mNumScrollPages = (int)Math.Ceiling((double)(GameSession.Instance().TutorialWorldList.Worlds).Count / 3.0);
            }

            //add the shit to the UI
            UpdateUI();
        }

        /// <summary>
        /// Rebuilds the page from scratch, clearing every control first so buttons from the
        /// previous page never linger. World indices for a page start at CurrentPage * 3. On page 2
        /// with seven worlds, only index 6 remains, so one button appears.
        /// </summary>
        private void UpdateUI()
        {
            Controls.Clear();

            GameSession game = GameSession.Instance();

            int numWorldButtons = 0;
            int worldButtonDistance = 350;
            UIControl focusControl = null;

            //always create the menu button
            focusControl = CreateMenuButton();
            int buttonCountStart = this.mCurrentPage * 3;
            int buttonCountMax = buttonCountStart;
            int buttonCountEnd = 3;

            //if we aren't on the first world screen set the back button too
            if (this.mCurrentPage > 0)
            {
                CreateBackButton();
            }

            WorldInfo worldInfo;
            List<WorldInfo> worldsToParse = new List<WorldInfo>();
            if (this.mUseTutWorldList)
            {
                worldsToParse = game.TutorialWorldList.Worlds;
            }
            else
            {
                worldsToParse = game.WorldList.Worlds;
            }

            // Three or more worlds use the full layout of up to three buttons per page; exactly
            // two worlds and a single world each get their own horizontal placement.
            if (worldsToParse.Count > 2)
            {
                for (; buttonCountStart < buttonCountMax + buttonCountEnd && buttonCountStart < worldsToParse.Count; buttonCountStart++)
                {
                    worldInfo = worldsToParse[buttonCountStart];
                    WorldButton button = WorldButton.Instance(worldInfo.WorldName + "Button" + numWorldButtons, this, worldInfo.WorldName);

                    //figure out pos of button
                    Vector2 pos = new Vector2(UIWorldList.XStartPos + numWorldButtons * worldButtonDistance,
                        360 - (button.Sprite.CurrentAnimation.SpriteTexture.Height / 2 - 75));
                    // Y is 360 minus (half the sprite height minus 75), so a button whose sprite
                    // is 200 pixels tall sits at y 335.
                    button.Bounds = new Rectangle((int)pos.X, (int)pos.Y, 0, 0);

                    //add to UI
                    Controls.Add(button);

                    if (focusControl == null)
                    {
                        focusControl = button;
                    }

                    ++numWorldButtons;
                }
            }
            else if (worldsToParse.Count == 2)
            {
                worldButtonDistance = 350;
                int XOffset = 450;
                // Two worlds make a single page, and this loop stops after two buttons placed at x
                // 450 and 800.
                for (; buttonCountStart < buttonCountMax + buttonCountEnd - 1 && buttonCountStart < worldsToParse.Count; buttonCountStart++)
                {
                    worldInfo = worldsToParse[buttonCountStart];
                    WorldButton button = WorldButton.Instance(worldInfo.WorldName + "Button" + numWorldButtons, this, worldInfo.WorldName);

                    //figure out pos of button
                    Vector2 pos = new Vector2(XOffset + numWorldButtons * worldButtonDistance,
                        360 - (button.Sprite.CurrentAnimation.SpriteTexture.Height / 2 - 75));
                    button.Bounds = new Rectangle((int)pos.X, (int)pos.Y, 0, 0);

                    //add to UI
                    Controls.Add(button);

                    if (focusControl == null)
                    {
                        focusControl = button;
                    }

                    ++numWorldButtons;
                }
            }
            else if (worldsToParse.Count == 1)
            {
                // A single world means a single page, so the start index is 0 and the button sits
                // alone at x 630.
                worldInfo = worldsToParse[buttonCountStart];
                WorldButton button = WorldButton.Instance(worldInfo.WorldName + "Button" + numWorldButtons, this, worldInfo.WorldName);

                //figure out pos of button
                Vector2 pos = new Vector2(630,
                    360 - (button.Sprite.CurrentAnimation.SpriteTexture.Height / 2 - 75));
                button.Bounds = new Rectangle((int)pos.X, (int)pos.Y, 0, 0);

                //add to UI
                Controls.Add(button);

                if (focusControl == null)
                {
                    focusControl = button;
                }

                ++numWorldButtons;
            }
            else
            {
                // An empty list leaves the window with no controls, no Next button and no focus
                // set.
                return;
            }

            //decide if we have more menus
            if (this.mCurrentPage < mNumScrollPages - 1 && mNumScrollPages > 1)
            {
                // Next appears on every page except the last, so with 3 pages it shows on pages 0
                // and 1.
                CreateNextButton();
            }

            //set the focus to the first button created
            this.SetFocus(focusControl.Name);
        }

        /// <summary>
        /// Records the choice and points the global last-world at it, with the level reset to 1 to
        /// match GOM's one-based level numbering.
        /// </summary>
        public void SetSelectedWorld(WorldInfo world)
        {
            //set stuff
            this.mSelectedWorld = world;
            this.mSelectionMade = true;
            Globals.LastWorldLoaded = world.WorldName;
            Globals.LastLevelLoaded = 1;
        }

        public void SetBackSelected()
        {
            this.mBackSelected = true;
        }
        #endregion

        #region Input
        public override void PressedLeft()
        {
            this.mHandler.PressedLeft();
            base.PressedLeft();
        }

        /// <summary>
        /// Input is forwarded to the shared handler, and the state is then stored as PreviousState.
        /// </summary>
        public override void HandleInput(GamePadState state)
        {
            this.mHandler.HandleInput(state);
            base.PreviousState = state;
        }

        public override void PressedRight()
        {
            this.mHandler.PressedRight();
            base.PressedRight();
        }

        public override void PressedOK()
        {
            this.mHandler.PressedOK();
        }

        /// <summary>
        /// Cancel both notifies the handler and runs the menu button's action. That button exists
        /// once UpdateUI has run, which the constructor already does.
        /// </summary>
        public override void PressedCancel()
        {
            this.mHandler.PressedCancel();
            this.mMenuButton.DoPressedWork();
        }
        #endregion 

        #region Update
        public override void Update(GameTime gameTime)
        {
            this.mButtonLegend.Update();
            base.Update(gameTime);
        }
        #endregion

        public int CurrentPage { get { return mCurrentPage; } set { mCurrentPage = value; } }

        public int NumScrollPages { get { return mNumScrollPages; } }

        public bool SelectionMade { get { return mSelectionMade; } set { mSelectionMade = value; } }

        public WorldInfo SelectedWorld { get { return mSelectedWorld; } set { mSelectedWorld = value; } }

        /// <summary>
        /// Rebuilds the current page; after changing CurrentPage, this must be called for the new
        /// page to appear.
        /// </summary>
        public void ForceUpdate()
        {
            this.UpdateUI();
        }

        public bool BackSelected { get { return this.mBackSelected; } set { this.mBackSelected = value; } }
    }
}
