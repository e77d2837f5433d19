/*
 * Drives the one shared game through its title menus to check its cinematics: the prologue before
 * World1's first level, the epilogue after the sixth level is won, a cinematic started by a script
 * command, and the credits. Each test starts again from the title through OpenWorld1 or the
 * fixture's Choose, so it does not depend on where an earlier test left the game. OpenWorld1 edits
 * the primary session's save on the game's thread before the world is opened. WatchScenes polls
 * the cinematic's private sequencer frame by frame to record the order of its scenes. Tests that
 * turn the trial off turn it back on in a finally block, because the Guide flag outlives each
 * test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Manticore;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Ramen.Modes;
using Ramen.Objects;
using Ramen.Objects.System.Cinematic;
using Ramen.Objects.System.UI;
using Xunit;

namespace Ramen.Tests
{
    /// <summary>
    /// The prologue and epilogue played by CinematicMode, PlayCinematic from a script, and the credits.
    /// </summary>
    [Collection("Game")]
    public class CinematicTests
    {
        private readonly GameFixture mGame;

        public CinematicTests(GameFixture game)
        {
            mGame = game;
        }

        /// <summary>
        /// Reads the game's live save data, so it must run on the game's thread inside Do or Get;
        /// First throws if the save has no World1 entry.
        /// </summary>
        private WorldStatus World1Status()
        {
            return GameSession.Instance().GetPrimarySession().PlayerSaveData.WorldProgressInfo.First(w => w.WorldName == "World1");
        }

        /// <summary>From "Press Start": Play, World1, then the level screen, with the save changed first.</summary>
        private void OpenWorld1(Action<WorldStatus> changeSave)
        {
            mGame.ToTitle();
            mGame.Press(Buttons.Start);
            mGame.Do(() =>
            {
                // The change is made on the game's thread and then written to disk, so the world
                // opened next sees the edited flags.
                changeSave(World1Status());
                GameSession.Instance().GetPrimarySession().SaveToDisk();
            });
            mGame.OpenWorld(0);
        }

        /// <summary>Runs the game until the cinematic is over, noting each scene it plays.</summary>
        private List<string> WatchScenes()
        {
            List<string> scenes = new List<string>();
            Assert.True(mGame.WaitFor(() =>
            {
                // WatchScenes runs this once a frame through WaitFor. When the current mode is not
                // a CinematicMode, it ends the wait only if a scene was already seen, so a wait
                // that begins before the cinematic starts keeps polling instead of returning an
                // empty list.
                CinematicMode mode = Globals.GameModeMgr.CurrentMode as CinematicMode;
                if (mode == null)
                    return scenes.Count > 0;
                Scene scene = GameFixture.Field<Scene>(GameFixture.Field<Sequencer>(mode, "mSequencer"), "mCurrentScene");
                // A scene is added only when its type name differs from the last one recorded, so
                // a scene lasting many frames is listed once; two identical scenes in a row would
                // merge into one entry.
                if (scene != null && (scenes.Count == 0 || scenes.Last() != scene.GetType().Name))
                    scenes.Add(scene.GetType().Name);
                return false;
            }, 4000));
            return scenes;
        }

        [Fact]
        public void Prologue_PlaysSceneAfterScene_ThenStartsLevelOne_AndIsNotShownTheNextTime()
        {
            // With DoNotShowIntro cleared, A on the first level is expected to play the prologue
            // before the level.
            OpenWorld1(world => world.DoNotShowIntro = false);
            mGame.Tap(Buttons.A);
            Assert.Equal(new[] { "Prologue_0", "Prologue_1", "Prologue_2_1", "Prologue_2_2" }, WatchScenes());
            // The helicopter is heard once as the scene fades in, not started again every frame.
            Assert.Equal(1, mGame.Get(() => GameFixture.Field<Dictionary<string, int>>(ManticoreEngine.Sound, "mSoundInstanceCount")["Cine_HeliShort"]));
            Assert.True(mGame.WaitFor(() => GameFixture.InLevel("Level 1"), 600));
            // Playing the prologue sets the flag in the save, which the second visit below relies
            // on.
            Assert.True(mGame.Get(() => World1Status().DoNotShowIntro));

            OpenWorld1(world => { });
            mGame.Tap(Buttons.A);
            Assert.True(mGame.WaitFor(() => Globals.GameModeMgr.CurrentMode is InGameMode, 300));
            // Reversing the mode history and stopping at the latest TitleScreenMode leaves only
            // the modes entered since this title visit; none of them may be CinematicMode.
            Assert.DoesNotContain("CinematicMode", mGame.ModeHistory.Reverse().TakeWhile(m => m != "TitleScreenMode"));
        }

        [Fact]
        public void Epilogue_AfterTheLastLevelIsWonAndNextChosen_PlaysAndHandsOnToTheCredits()
        {
            try
            {
                // The sixth level is reached only with the trial off; the finally block turns it
                // back on.
                mGame.Do(() => Guide.IsTrialMode = false);
                // Index 5 is the sixth level. It is unlocked, and the intro is skipped so A goes
                // straight to the level.
                OpenWorld1(world => { world.DoNotShowIntro = true; world.LevelStatuses[5].LevelLocked = false; });
                for (int i = 0; i < 5; i++)
                    mGame.Tap(Buttons.DPadRight);
                mGame.Tap(Buttons.A);
                Assert.True(mGame.WaitFor(() => GameFixture.InLevel("Level 6"), 600));

                // The level's ramen is in the player's score when the exit runs TryExitLevel.
                mGame.Do(() =>
                {
                    GameSession.Instance().GetPrimarySession().Player.PlayerScore.NoodlesCollected = Globals.CurrentLevelPar.NoodlesCollected;
                    // Runs the level's exit script directly instead of walking the player to the
                    // exit.
                    ManticoreEngine.GlobalScriptProcessor.LoadScript("TryExitLevel", false, null, null);
                });
                Assert.True(mGame.WaitFor(() => Globals.HUDManager.Mode == HUDManager.HUDMode.LevelWonMenu, 300));
                // Lets the won menu settle before A picks the next level, which leads into the
                // epilogue.
                mGame.Frames(35);
                mGame.Tap(Buttons.A);
                Assert.Equal(new[] { "Epilogue_0_1", "Epilogue_0_2", "Epilogue_0_3", "Epilogue_0_4" }, WatchScenes());
                Assert.True(mGame.WaitFor(() => Globals.GameModeMgr.CurrentMode is CreditsMode, 300));

                // The credits that follow the epilogue end on the title too.
                mGame.Frames(60);
                // B leaves the credits; the wait below expects the title screen.
                mGame.Tap(Buttons.B);
                Assert.True(mGame.WaitFor(() => Globals.GameModeMgr.CurrentMode is TitleScreenMode, 300));
            }
            finally
            {
                mGame.Do(() => Guide.IsTrialMode = true);
            }
        }

        [Fact]
        public void PlayCinematic_FromAScript_PlaysIt_ThenGoesOnToTheLevelItNames()
        {
            OpenWorld1(world => world.DoNotShowIntro = true);
            mGame.Tap(Buttons.A);
            Assert.True(mGame.WaitFor(() => GameFixture.InLevel("Level 1"), 600));

            // The script names the cinematic and the level file to load after it; the test expects
            // that file to be Level 2.
            mGame.Do(() => ManticoreEngine.GlobalScriptProcessor.LoadScript("PlayCinematic \"Epilogue\", \"main02.xml\"", false, null, null));
            // Only the first scene is checked here: the epilogue's opening scene.
            Assert.Equal("Epilogue_0_1", WatchScenes().First());
            Assert.True(mGame.WaitFor(() => GameFixture.InLevel("Level 2"), 600));
        }

        [Fact]
        public void Credits_Scroll_AMakesCoCoRun_AndBReturnsToTheTitleMenu()
        {
            mGame.Choose("Credits");
            Assert.True(mGame.WaitFor(() => Globals.GameModeMgr.CurrentMode is CreditsMode, 600));
            mGame.Frames(60);

            CreditsMode credits = (CreditsMode)mGame.Mode;
            // The credits play the title's music once through, not on an instance the title left looping.
            Assert.False(mGame.Get(() => GameFixture.Field<List<SoundManager.ActiveGameSound>>(ManticoreEngine.Sound, "mFgSounds").Last(s => s.Name == "StartScreenMusic").Sound.IsLooped));
            float walking = mGame.Get(() => GameFixture.Field<float>(credits, "mRunRate"));
            // Holds A for 60 frames; the credits' private run rate must rise above the walking
            // rate read before.
            mGame.Run(() => XnaStubs.VirtualPad.Press(Buttons.A), 60);
            Assert.True(mGame.Get(() => GameFixture.Field<float>(credits, "mRunRate")) > walking);
            // Releases A and runs 3 frames so the pad reads the release before the B tap.
            mGame.Run(() => XnaStubs.VirtualPad.Release(Buttons.A), 3);

            mGame.Tap(Buttons.B);
            Assert.True(mGame.WaitFor(() => Globals.GameModeMgr.CurrentMode is TitleScreenMode, 600));
            // B from the credits lands on the main menu's input state, not on "Press Start".
            Assert.Equal("WaitForMenuInput", mGame.Get(() => GameFixture.Field<object>(Globals.GameModeMgr.CurrentMode, "mMode").ToString()));
        }
    }
}
