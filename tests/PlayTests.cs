/*
 * Plays Levels 1 and 2 of World2 end to end through the shared GameFixture. Each test starts a
 * level, drives the virtual pad with HoldLeftStick, Press, Tap or Frames, then reads game state
 * through mGame.Get. Where an outcome takes frames to appear, it polls with WaitFor. Private
 * fields such as the player's state or the current music are read by name with GameFixture.Field.
 * Positions and frame counts lean on the layout and run speed given in the class summary, so
 * moving an entity or changing the speed in the content can break these tests.
 */
using System;
using System.Linq;
using Manticore;
using Manticore.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Ramen.Modes;
using Ramen.Objects;
using Ramen.Objects.System.UI;
using Xunit;

namespace Ramen.Tests
{
    /// <summary>
    /// Playing a level of the shipped content through the pad stand-in. World2 lists Level 1 to 3
    /// (main01-03) with no prologue. Level 1 (layout A, 1280x736): SpawnA centre (96,352), Guard1
    /// patrolling x=848 between y 112 and 336, Guard2 on a ledge at (1072,171), Ramen1 (272,144),
    /// Ramen2 (720,624), Switch1 (176,560), the exit at (1152,608). The player runs about 3.25 px a frame.
    /// </summary>
    [Collection("Game")]
    public class PlayTests
    {
        /// <summary>
        /// Stick directions follow XNA's thumbstick convention, where positive Y points up, so Down
        /// is (0, -1) even though the player's Y grows as it moves down the level.
        /// </summary>
        private static readonly Vector2 Down = new Vector2(0, -1), Right = new Vector2(1, 0);
        private readonly GameFixture mGame;

        /// <summary>
        /// xUnit hands each class in the "Game" collection the same GameFixture, and the
        /// collection's tests run one at a time, so every test starts its own level instead of
        /// relying on where an earlier test left the game.
        /// </summary>
        public PlayTests(GameFixture game)
        {
            mGame = game;
        }

        private PlayerEntity Player { get { return mGame.Get(() => GameSession.Instance().GetPrimarySession().Player); } }

        private string PlayerState()
        {
            // Reads the private mCurrentState by name and returns the enum's name, so tests
            // compare against strings such as "Running" or "Stomping".
            return mGame.Get(() => GameFixture.Field<PlayerEntity.PlayerState>(GameSession.Instance().GetPrimarySession().Player, "mCurrentState").ToString());
        }

        private ActorEntity Guard(string name)
        {
            // First throws when no actor has that name, so a renamed guard in the content fails
            // the test here.
            return mGame.Get(() => ManticoreEngine.GOM.FindAllEntitiesByType<ActorEntity>().First(a => a.Name == name));
        }

        /// <summary>The safe way to the exit in layout A: down, then right past Ramen2.</summary>
        private void WalkToTheExit()
        {
            // At about 3.25 px a frame, 81 frames take the player roughly 263 px down from y 352
            // to about 615, near the exit's 608. Then 336 frames take it roughly 1092 px right
            // from x 96, past the exit at 1152.
            mGame.HoldLeftStick(Down, 81);
            mGame.HoldLeftStick(Right, 336);
        }

        [Fact]
        public void Level_LoadsWithThePlayerAtSpawnA_ItsGuardsRamenAndHud_AndTheCameraFollows()
        {
            mGame.StartLevel("World2", 0, "Level 1");
            Assert.Equal(new Vector2(96, 352), Player.Position);
            Assert.Equal(HUDManager.HUDMode.InGamePlaying, mGame.Get(() => Globals.HUDManager.Mode));
            // The names are sorted so the check does not depend on the order in which the object
            // manager returns entities.
            Assert.Equal(new[] { "Guard1", "Guard2" }, mGame.Get(() => ManticoreEngine.GOM.FindAllEntitiesByType<ActorEntity>().Select(a => a.Name).OrderBy(n => n).ToArray()));
            Assert.Equal(2, mGame.Get(() => ManticoreEngine.GOM.FindAllEntitiesByType<ItemEntity>().Count));
            Assert.NotNull(mGame.Get(() => ManticoreEngine.GOM.FindRegion("SpawnA")));

            // Level 2 is wider than the screen: the camera follows the player.
            mGame.StartLevel("World2", 1, "Level 2");
            // The camera position is taken before moving, so the later inequality shows that the
            // walk itself moved it.
            Vector2 camera = mGame.Get(() => ManticoreEngine.Camera.LocationF);
            mGame.HoldLeftStick(Down, 100);
            mGame.HoldLeftStick(Right, 150);
            Assert.NotEqual(camera, mGame.Get(() => ManticoreEngine.Camera.LocationF));
        }

        [Fact]
        public void Moving_TheStickRuns_ASneaks_XCrawls_YStomps_WallsStop_AndBUsesTheSwitch()
        {
            mGame.StartLevel("World2", 0, "Level 1");
            mGame.Do(() => XnaStubs.VirtualPad.SetLeftStick(Right));
            mGame.Frames(20);
            Assert.Equal("Running", PlayerState());
            float run = Player.Position.X;
            mGame.Do(() => XnaStubs.VirtualPad.Press(Buttons.A));
            mGame.Frames(20);
            Assert.Equal("Sneaking", PlayerState());
            float sneak = Player.Position.X;
            // The 20 sneaking frames must cover less ground than the first 20 running frames from
            // x 96. For example, if running reaches 161 (65 px), sneaking must stop short of 226.
            Assert.True(sneak - run < run - 96);
            mGame.Do(() => { XnaStubs.VirtualPad.Release(Buttons.A); XnaStubs.VirtualPad.Press(Buttons.X); });
            mGame.Frames(20);
            Assert.Equal("Crawling", PlayerState());

            // The hanging wall at x 448 stops the player.
            mGame.Do(() => XnaStubs.VirtualPad.Release(Buttons.X));
            mGame.Frames(150);
            // Centring the stick for one frame stops the player before its position is read; the
            // range allows for where it settles left of the wall.
            mGame.HoldLeftStick(Vector2.Zero, 1);
            Assert.InRange(Player.Position.X, 400, 448);
            mGame.Press(Buttons.Y);
            Assert.Equal("Stomping", PlayerState());

            // Back to the switch below the spawn, and B uses it.
            mGame.StartLevel("World2", 0, "Level 1");
            // About 58 px right and 156 px down from SpawnA brings the player beside Switch1 at
            // (176,560), within reach for B.
            mGame.HoldLeftStick(Right, 18);
            mGame.HoldLeftStick(Down, 48);
            mGame.Press(Buttons.B);
            Assert.Equal("ON", mGame.Get(() => ManticoreEngine.EntityManager["Switch1"].DSM.CurrentState));
        }

        [Fact]
        public void Guards_Patrol_HearANoiseAndInvestigate_AndSeeThePlayerInTheirCone()
        {
            mGame.StartLevel("World2", 0, "Level 1");
            Vector2 start = Guard("Guard1").Position;
            mGame.Frames(120);
            Assert.NotEqual(start, Guard("Guard1").Position);

            mGame.Do(() => ManticoreEngine.GlobalScriptProcessor.LoadScript("MakeSound 0, 600, 848, 500", false, null, null));
            Assert.True(mGame.WaitFor(() => Guard("Guard1").Script_CurrentState == ActorEntity.InvestigateSoundStateName, 120));

            // In front of Guard2 on its ledge, facing left.
            mGame.StartLevel("World2", 0, "Level 1");
            // This places the player 112 px left of Guard2 at (1072,171), on the side it faces.
            mGame.Do(() => Player.Position = new Vector2(960, 171));
            Assert.True(mGame.WaitFor(() => Guard("Guard2").Script_CurrentState == ActorEntity.AlertStateName, 120));
            // The music field is checked for null first, since reading Name on it before any music
            // is set would throw.
            Assert.True(mGame.WaitFor(() => GameFixture.Field<object>(ManticoreEngine.Sound, "mPrimaryBgMusic") != null
                && GameFixture.Field<SoundManager.ActiveGameSound>(ManticoreEngine.Sound, "mPrimaryBgMusic").Name == "AlertGameTheme2", 300));
        }

        [Fact]
        public void Caught_ByAnAlertGuard_ShowsTheLostMenu_RetryReloads_BackGoesToTheLevels()
        {
            mGame.StartLevel("World2", 0, "Level 1");
            // At 62 px from Guard2 the player is caught, which must end in the lost menu within
            // 600 frames.
            mGame.Do(() => Player.Position = new Vector2(1010, 171));
            Assert.True(mGame.WaitFor(() => Globals.HUDManager.CurrentHUD is LevelLostMenu, 600));
            Assert.Equal(GameMode.ExecutionMode.Paused_Partial, mGame.Get(() => Globals.GameModeMgr.CurrentMode.ExecMode));

            // The menu gets 35 frames before its first tap, as the lost and won menus do
            // throughout these tests.
            mGame.Frames(35);
            mGame.Tap(Buttons.A);
            Assert.True(mGame.WaitFor(() => !(Globals.HUDManager.CurrentHUD is LevelLostMenu) && GameFixture.InLevel("Level 1"), 600));
            // Retry reloads Level 1, so the player is back at SpawnA's centre.
            Assert.Equal(new Vector2(96, 352), Player.Position);

            mGame.Do(() => Player.Position = new Vector2(1010, 171));
            Assert.True(mGame.WaitFor(() => Globals.HUDManager.CurrentHUD is LevelLostMenu, 600));
            mGame.Frames(35);
            // DPadRight moves the choice off Retry to the option beside it before A picks it.
            mGame.Tap(Buttons.DPadRight);
            mGame.Tap(Buttons.A);
            Assert.True(mGame.WaitFor(() => Globals.GameModeMgr.CurrentMode is TitleScreenMode, 600));
        }

        [Fact]
        public void RamenAndWin_PickingUpRamenScores_TheExitWins_TheSaveRecordsIt_AndNextStartsLevelTwo()
        {
            mGame.StartLevel("World2", 0, "Level 1");
            mGame.HoldLeftStick(Down, 81);
            // 200 frames, about 650 px, carry the player from x 96 past Ramen2 at 720, picking it
            // up. The further 136 frames reach the exit, 336 in all, as in WalkToTheExit.
            mGame.HoldLeftStick(Right, 200);
            Assert.Equal(1, Player.PlayerScore.NoodlesCollected);
            Assert.Contains("Ramen2", Player.RamensCollected);

            mGame.HoldLeftStick(Right, 136);
            Assert.True(mGame.WaitFor(() => Globals.HUDManager.Mode == HUDManager.HUDMode.LevelWonMenu, 120));
            // Index 0 is Level 1, whose stars the win records, and index 1 is Level 2, which the
            // win must unlock.
            LevelStatus[] levels = mGame.Get(() => GameSession.Instance().GetPrimarySession().PlayerSaveData.WorldProgressInfo.First(w => w.WorldName == "World2").LevelStatuses.ToArray());
            Assert.InRange(levels[0].NumMiniStars, 1, 5);
            Assert.False(levels[1].LevelLocked);

            mGame.Frames(35);
            // A on the won menu picks Next, which must start Level 2.
            mGame.Tap(Buttons.A);
            Assert.True(mGame.WaitFor(() => GameFixture.InLevel("Level 2"), 600));
        }

        [Fact]
        public void Pause_StartOpensThePauseMenu_AndStartAgainPlaysOn()
        {
            mGame.StartLevel("World2", 0, "Level 1");
            mGame.Tap(Buttons.Start);
            Assert.Equal(HUDManager.HUDMode.InGameMenu, mGame.Get(() => Globals.HUDManager.Mode));
            Assert.Equal(GameMode.ExecutionMode.Paused_Partial, mGame.Get(() => Globals.GameModeMgr.CurrentMode.ExecMode));
            mGame.Frames(12);
            mGame.Tap(Buttons.Start);
            Assert.Equal(GameMode.ExecutionMode.Normal, mGame.Get(() => Globals.GameModeMgr.CurrentMode.ExecMode));
        }

        [Fact]
        public void SpecialMove_AGuardTriesOnThePlayer_TakesEffect()
        {
            mGame.StartLevel("World2", 0, "Level 1");
            mGame.Do(() => ManticoreEngine.GlobalScriptProcessor.LoadScript("TryToCatchPlayerSpecialMove Guard1, Player_One, Sleep", false, null, null));
            // The player keeps 150 px below the chasing guard, out of its bust radius: three
            // seconds in, Guard1's special move (Sleep) puts it to sleep.
            Assert.True(mGame.WaitFor(() =>
            {
                ActorEntity guard = ManticoreEngine.GOM.FindAllEntitiesByType<ActorEntity>().First(a => a.Name == "Guard1");
                // The predicate runs on every poll, so each poll moves the player back under the
                // guard's current position before checking the guard's state.
                GameSession.Instance().GetPrimarySession().Player.Position = guard.Position + new Vector2(0, 150);
                return guard.Script_CurrentState == ActorEntity.SleepState && !guard.CanBustPlayer;
            }, 600));
        }

        [Fact]
        public void DevMode_TheCommandLinesLevelStartsOnStart_AndAWinWithNoWorldChosenShowsTheWonMenu()
        {
            // DevMode pauses while its window is not the active one (another test's window may
            // have taken the focus).
            System.Diagnostics.Process.Start("xdotool", "search --all --pid " + Environment.ProcessId + " --name Ramen windowfocus %1").WaitForExit();
            // The focus request above must take effect within 120 frames, or the test fails here.
            Assert.True(mGame.WaitFor(() => Globals.MainGame.IsActive, 120));
            mGame.ToTitle();
            // As Program.Main with "main01.xml SpawnA", in a run where no world was chosen yet.
            mGame.Do(() =>
            {
                Globals.DevModeArgs = new[] { "main01.xml", "SpawnA" };
                // In a run where no session exists yet there is no chosen world to clear, hence
                // the null check.
                if (GameSession.Instance().GetPrimarySession() != null)
                    GameSession.Instance().GetPrimarySession().SelectedWorldInfo = null;
            });
            // The finally block clears DevModeArgs even when an assertion fails, so a later test
            // that presses Start on the title is not sent into DevMode.
            try
            {
                mGame.Press(Buttons.Start);
                Assert.IsType<DevMode>(mGame.Mode);
                // The level counts as started only once it is named Level 1 and the object
                // manager's private update mode reads Normal.
                Assert.True(mGame.WaitFor(() => ManticoreEngine.GOM.CurrentLevel != null && ManticoreEngine.GOM.CurrentLevel.Name == "Level 1"
                    && GameFixture.Field<object>(ManticoreEngine.GOM, "mUpdateMode").ToString() == "Normal", 600));

                WalkToTheExit();
                Assert.True(mGame.WaitFor(() => Globals.HUDManager.Mode == HUDManager.HUDMode.LevelWonMenu, 120));
                // The game stays in DevMode through the win, and its won menu shows although no
                // world was chosen.
                Assert.IsType<DevMode>(mGame.Mode);

                // Back (left of Next) returns to the title.
                mGame.Frames(35);
                mGame.Tap(Buttons.DPadLeft);
                mGame.Tap(Buttons.A);
                Assert.True(mGame.WaitFor(() => Globals.GameModeMgr.CurrentMode is TitleScreenMode, 600));
            }
            finally
            {
                mGame.Do(() => Globals.DevModeArgs = null);
            }
        }
    }
}
