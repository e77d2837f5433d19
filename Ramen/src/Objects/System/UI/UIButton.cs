/*
 * Builds a focusable HUD button from an entity template and queues it for drawing on each update,
 * adding a separate highlight sprite only while it has focus. All three constructors lead into
 * InitiateButton. It loads the template, initializes both this control and the highlight from the
 * same data, and picks the highlight animation. Subclasses supply press behaviour through the two
 * virtual hooks. GoBackToLevelSelect finds the world that holds the current level and returns to
 * the title screen for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Manticore;
using Manticore.Objects;
using Manticore.Level;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Ramen.Objects.System.UI
{
    /// <summary>
    /// UIButton handles the button functionality
    /// </summary>
    /// 
    public class UIButton : UIControl
    {
        public const string ButtonPressedSound = "SelectionClicked";
        public const string SelectionChangeSound = "SelectionChange2";
        protected GameObject mSelectedHighlight;

        /// <summary>
        /// Template used when no entity set name is given.
        /// </summary>
        private const string UIElementEntityName = "UI_set_b";

        public UIButton(string name, UIControl parent)
            : base(name, parent)
        {
            InitiateButton(name, null, null);
        }

        public UIButton(string name, UIControl parent, string entitySet)
            : base(name, parent)
        {
            InitiateButton(name, entitySet, null);   
        }

        public UIButton(string name, UIControl parent, string entitySet, 
            string animShortName)
            : base(name, parent)
        {
            InitiateButton(name, entitySet, animShortName);
        }

        private void InitiateButton(string name, string entitySet, string animShortName)
        {
            string entName = UIElementEntityName;

            if (entitySet != null)
            {
                entName = entitySet;
            }

            // The found template is cloned, and that one copy initializes both the button and its
            // highlight.
            EntityStubXML xml = ManticoreEngine.ETL.Find(entName).Clone();
            Initialize(xml);
            CreateSprite(xml.AnimationList);
            ControlVisible = true;
            mAcceptsFocus = true; //Buttons can accept focus
            mHasFocus = false; //However, the button itself don't have the focus

            //Setup selected highlight obj
            mSelectedHighlight = new GameObject("SelectedHighlight");
            mSelectedHighlight.Initialize(xml);
            mSelectedHighlight.CreateSprite(xml.AnimationList);
            mSelectedHighlight.IgnorePartitionSystem = true;

            string actualName = name;
            if (animShortName != null)
            {
                actualName = animShortName;
            }
            // The highlight animation is the short name plus "Selected", or the control name plus
            // "Selected" when no short name is given. A button named "Play" uses "PlaySelected".
            mSelectedHighlight.Sprite.PlayAnimation(actualName + "Selected");
        }

        public override void Update(GameTime gameTime)
        {
            // The highlight is moved to the button's position before drawing so it follows the
            // button. The button itself is queued on the HUD layer every update, with or without
            // focus.
            mSelectedHighlight.Position = Position;

            ManticoreEngine.Renderer.DisplayList.AddObject(this, Manticore.Graphics.DisplayList.Layer.HUD);

            if (mHasFocus)
            {
                mSelectedHighlight.Update(gameTime);
                ManticoreEngine.Renderer.DisplayList.AddObject(mSelectedHighlight, Manticore.Graphics.DisplayList.Layer.HUD);
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Empty hooks for subclasses to override.
        /// </summary>
        public virtual void DoPressedWork()
        {
        }

        public virtual void DoPressedCancel()
        {
        }

        /// <summary>
        /// Regular worlds are searched first and tutorial worlds only when none match, so a level
        /// listed in both counts as regular. If neither contains the current level, WorldFound
        /// stays null and the level-select path is taken with a null world. The HUD and execution
        /// mode are reset before the game mode changes.
        /// </summary>
        public void GoBackToLevelSelect()
        {
            String worldFolder = global::System.IO.Path.Combine(GameSession.Instance().TitleContainerLocation,
                "Content/World/");
            WorldInfo WorldFound = null;
            bool isTutorialLevel = false;

            //search for world from current level file
            WorldFound = SearchForWorld(worldFolder, WorldFound, GameSession.Instance().WorldList.Worlds);
            if (WorldFound == null) //if regular world could not be found, search in tutorial
            {
                WorldFound = SearchForWorld(worldFolder, WorldFound, GameSession.Instance().TutorialWorldList.Worlds);
                if (WorldFound != null)
                {
                    isTutorialLevel = true;
                }
            }

            //toggle back to the tutorial world select
            Globals.HUDManager.SetHUDMode(HUDManager.HUDMode.InGamePlaying);
            Globals.GameModeMgr.CurrentMode.ExecMode = GameMode.ExecutionMode.Normal;

            ManticoreEngine.Renderer.SetFrameDeferral();
            if (isTutorialLevel)
            {
                Globals.GameModeMgr.ChangeGameMode("TitleScreenMode",
                    Modes.TitleScreenMode.TitleScreenState.WaitForTutorial, WorldFound);
            }
            else
            {
                Globals.GameModeMgr.ChangeGameMode("TitleScreenMode",
                    Modes.TitleScreenMode.TitleScreenState.WaitForLevel, WorldFound);

            }
        }

        /// <summary>
        /// Loads each world's level table from the world folder in list order and returns the first
        /// world whose table lists the current level file. Tables that fail to load are skipped.
        /// With no match, the incoming worldFound is returned unchanged.
        /// </summary>
        private WorldInfo SearchForWorld(String worldFolder, WorldInfo worldFound,
            List<WorldInfo> worldToSearch)
        {
            foreach (WorldInfo w in worldToSearch)
            {
                String candidate = global::System.IO.Path.Combine(worldFolder, w.WorldPath);
                LevelTableXML xml = LevelTableXML.Load(candidate);
                if (xml != null)
                {
                    if (xml.ContainsLevelByFileName(ManticoreEngine.GOM.CurrentLevel.LevelFile))
                    {
                        worldFound = w;
                        break;
                    }
                }
            }

            return worldFound;
        }
    }
}
