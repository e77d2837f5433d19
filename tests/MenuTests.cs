/*
 * Checks the title screen's menus by driving the shared game with pad taps and reading the title
 * mode's private fields by reflection. Title reads a named field of the current mode on the game's
 * thread, State turns the TitleScreenState in mMode into its name, and LevelButtons collects the
 * level screen's LevelButton controls. Waits between taps follow the menus' input delays: 12
 * frames after a menu change and 35 frames once a level screen opens. Tests that change the trial
 * flag or write broken save files restore them in finally blocks, because the game and its
 * isolated storage are shared by every test in the collection.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using Manticore;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Ramen.Modes;
using Ramen.Objects;
using Ramen.Objects.System.UI;
using Xunit;

namespace Ramen.Tests
{
    /// <summary>
    /// The title's menus: worlds, levels, tutorial, options, credits, the trial and a lost pad.
    /// </summary>
    [Collection("Game")]
    public class MenuTests
    {
        private readonly GameFixture mGame;

        public MenuTests(GameFixture game)
        {
            mGame = game;
        }

        /// <summary>
        /// Throws MissingFieldException when the current mode has no such field, so it is meant for
        /// use while the title screen is the current mode.
        /// </summary>
        private T Title<T>(string field)
        {
            return mGame.Get(() => GameFixture.Field<T>(Globals.GameModeMgr.CurrentMode, field));
        }

        private string State()
        {
            return Title<TitleScreenMode.TitleScreenState>("mMode").ToString();
        }

        private LevelButton[] LevelButtons()
        {
            // Title calls Get from inside this Get. On the game's thread, a request with zero
            // frames runs at once, so the nested call does not wait on itself.
            return mGame.Get(() => Title<UIWorldScreen>("mWorldScreenElement").Controls.OfType<LevelButton>().ToArray());
        }

        [Fact]
        public void WorldList_ShowsThreeWorldsAPage_NextTurnsThePage_APicksAWorld_BGoesBack()
        {
            mGame.Choose("PlayGame");
            Assert.True(mGame.WaitFor(() => Title<UIWorldList>("mWorldListElement") != null, 300));
            UIWorldList list = Title<UIWorldList>("mWorldListElement");
            // Two pages with three world buttons shown on a page.
            Assert.Equal(2, list.NumScrollPages);
            Assert.Equal(3, mGame.Get(() => list.Controls.OfType<WorldButton>().Count()));

            // Three steps right reach the next button.
            mGame.Frames(12);
            for (int i = 0; i < 3; i++)
                mGame.Tap(Buttons.DPadRight);
            // A on the next button turns the list to its second page.
            mGame.Tap(Buttons.A);
            Assert.Equal(1, list.CurrentPage);
            // A second A picks the first world of page two. With three worlds on each page, that
            // is the fourth world, World4.
            mGame.Tap(Buttons.A);
            Assert.True(mGame.WaitFor(() => State() == "WaitForLevel", 300));
            Assert.Equal("World4", mGame.Get(() => GameSession.Instance().GetPrimarySession().SelectedWorldInfo.WorldName));

            // The level screen ignores input for its first 35 frames.
            mGame.Frames(35);
            mGame.Tap(Buttons.B);
            Assert.True(mGame.WaitFor(() => State() == "WaitForWorld", 300));
            // The world list needs its 12-frame input delay before the second B returns to the
            // main menu.
            mGame.Frames(12);
            mGame.Tap(Buttons.B);
            Assert.True(mGame.WaitFor(() => State() == "WaitForMenuInput", 300));
        }

        [Fact]
        public void LevelSelect_ReadsLocksAndStarsFromTheSave_KeepsLevelOneOpen_AndTheTrialHidesLaterLevels()
        {
            mGame.ToTitle();
            mGame.Press(Buttons.Start);
            mGame.Do(() =>
            {
                PlayerSession session = GameSession.Instance().GetPrimarySession();
                WorldStatus world = session.PlayerSaveData.WorldProgressInfo.First(w => w.WorldName == "World1");
                foreach (LevelStatus level in world.LevelStatuses)
                    level.LevelLocked = true;
                // Only index 1, the second level, is opened and given three mini stars; the first
                // level stays locked in the save.
                world.LevelStatuses[1].LevelLocked = false;
                world.LevelStatuses[1].NumMiniStars = 3;
                session.SaveToDisk();
            });
            try
            {
                mGame.OpenWorld(0);
                LevelButton[] levels = LevelButtons();
                Assert.Equal(Globals.TrialModeLevelCount, levels.Length);
                // The first level reads as unlocked although the save locks it; this is the
                // kept-open rule the test name states. The trial shows Globals.TrialModeLevelCount
                // buttons, which the expected array takes to be four.
                Assert.Equal(new[] { false, false, true, true }, levels.Select(l => l.LevelStats.LevelLocked).ToArray());
                Assert.Equal(3, levels[1].LevelStats.NumMiniStars);

                // The full game shows every level of the world's table: the level screen steps
                // back to the world list and is built anew.
                mGame.Do(() => Guide.IsTrialMode = false);
                // Turning the trial off alone sends the level screen back to the world list within
                // 120 frames; no button is pressed.
                Assert.True(mGame.WaitFor(() => State() == "WaitForWorld", 120));
                mGame.Frames(12);
                mGame.Tap(Buttons.A);
                Assert.True(mGame.WaitFor(() => Title<UIWorldScreen>("mWorldScreenElement") != null, 300));
                // The full game shows all six levels of World1.
                Assert.Equal(6, LevelButtons().Length);
            }
            finally
            {
                mGame.Do(() => Guide.IsTrialMode = true);
            }
        }

        [Fact]
        public void LevelSelect_AnUnreadableSave_ShowsTheLevelsFromAFreshOne()
        {
            mGame.ToTitle();
            mGame.Press(Buttons.Start);
            // A truncated XML document overwrites the guest save before the world is opened.
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (StreamWriter writer = new StreamWriter(store.OpenFile("Guest.sav", FileMode.Create)))
                writer.Write("<PlayerSaveData><World");
            try
            {
                mGame.OpenWorld(0);
                // The first level is unlocked, as in a fresh save.
                Assert.False(LevelButtons()[0].LevelStats.LevelLocked);
            }
            finally
            {
                // Writes the in-memory session back over the broken file, so later tests load a
                // readable save.
                mGame.Do(() => GameSession.Instance().GetPrimarySession().SaveToDisk());
            }
        }

        [Fact]
        public void LevelSelect_A_OnAnOpenLevel_StartsIt()
        {
            mGame.OpenWorld(1);
            // A on the level the screen has selected; the test expects it to be Level 1.
            mGame.Tap(Buttons.A);
            Assert.True(mGame.WaitFor(() => Globals.GameModeMgr.CurrentMode is InGameMode, 300));
            Assert.Equal("Level 1", mGame.Get(() => ManticoreEngine.GOM.CurrentLevel.Name));
        }

        [Fact]
        public void Tutorial_OpensTheTutorialWorldsLevels_AndBReturnsToTheMenu()
        {
            mGame.Choose("Tutorial");
            Assert.True(mGame.WaitFor(() => Title<UIWorldScreen>("mWorldScreenElement") != null, 300));
            Assert.Equal("Tutorial", mGame.Get(() => GameSession.Instance().GetPrimarySession().SelectedWorldInfo.WorldName));
            // The Tutorial world has two levels.
            Assert.Equal(2, LevelButtons().Length);
            mGame.Frames(35);
            mGame.Tap(Buttons.B);
            Assert.True(mGame.WaitFor(() => State() == "WaitForMenuInput", 300));
        }

        [Fact]
        public void Options_TheStickStepsAVolume_TheSoundManagerFollows_AndBSavesThem()
        {
            // The effects volume before the test, for comparison after the stick step.
            float effects = mGame.Get(() => ManticoreEngine.Sound.FgSoundVolume);
            mGame.Choose("Options");
            Assert.True(mGame.WaitFor(() => Title<UIOptionsScreen>("mOptionsScreenElement") != null, 300));
            // Two ups and a left, expected to reach the effects volume row and lower it one step.
            mGame.Tap(Buttons.DPadUp);
            mGame.Tap(Buttons.DPadUp);
            mGame.Tap(Buttons.DPadLeft);
            float lowered = mGame.Get(() => ManticoreEngine.Sound.FgSoundVolume);
            Assert.True(lowered < effects);
            // The screen draws the volume in percent beside its bar.
            mGame.Do(() =>
            {
                UIOptionsScreen options = Title<UIOptionsScreen>("mOptionsScreenElement");
                // Updated directly so the label shows the new value without waiting for a frame.
                options.Update(new GameTime());
                TextObject label = GameFixture.Field<TextObject>(options, "mFgVolumeLabel");
                Assert.Contains(label, ManticoreEngine.Renderer.DisplayList[Manticore.Graphics.DisplayList.Layer.HUD]);
                // The label is the volume times 100, rounded: for example, 0.9 is shown as "90".
                Assert.Equal(Math.Round(lowered * 100.0f).ToString(), label.Text);
            });

            mGame.Tap(Buttons.B);
            Assert.True(mGame.WaitFor(() => State() == "WaitForMenuInput", 300));
            // B saves the options; General.sav must hold the lowered value, written in its default
            // float format.
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (StreamReader reader = new StreamReader(store.OpenFile("General.sav", FileMode.Open)))
                Assert.Contains("<SoundEffectsVolume>" + lowered + "</SoundEffectsVolume>", reader.ReadToEnd());

            // The next start reads them back, as the boot does.
            mGame.Do(() => ManticoreEngine.Sound.FgSoundVolume = 1f);
            mGame.Do(() => GameSession.Instance().GeneralSaveDataHandler.LoadFromDisk());
            Assert.Equal(lowered, mGame.Get(() => ManticoreEngine.Sound.FgSoundVolume));

            // An unreadable settings file leaves the volumes as they are.
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (StreamWriter writer = new StreamWriter(store.OpenFile("General.sav", FileMode.Create)))
                writer.Write("<GeneralSaveData>");
            mGame.Do(() => GameSession.Instance().GeneralSaveDataHandler.LoadFromDisk());
            Assert.Equal(lowered, mGame.Get(() => ManticoreEngine.Sound.FgSoundVolume));
            // Saves the current settings again so General.sav is readable for later tests.
            mGame.Do(() => GameSession.Instance().GeneralSaveDataHandler.SaveToDisk());
        }

        [Fact]
        public void LostController_InAMenu_AsksForItAndWaits_AndReconnectingGoesOn()
        {
            mGame.Choose("PlayGame");
            Assert.True(mGame.WaitFor(() => State() == "WaitForWorld", 300));
            // Detaching the virtual pad is expected to drop the title to WaitForStart within 120
            // frames and remove the world list.
            mGame.Do(() => XnaStubs.VirtualPad.Detach());
            Assert.True(mGame.WaitFor(() => State() == "WaitForStart", 120));
            Assert.Equal("Please connect a controller", mGame.Get(() => Title<TextObject>("mControllerInfoDisplay").Text));
            Assert.Null(Title<UIWorldList>("mWorldListElement"));

            mGame.Do(() => XnaStubs.VirtualPad.Attach());
            Assert.True(mGame.WaitFor(() => Title<TextObject>("mControllerInfoDisplay").Text == "Press Start", 120));
            // After the pad is reconnected, Start goes back to the main menu's input state, not to
            // the world list that was open.
            mGame.Press(Buttons.Start);
            Assert.Equal("WaitForMenuInput", State());
        }
    }
}
