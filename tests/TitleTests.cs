/*
 * Drives the running game through GameFixture: it waits for modes, presses pad buttons, steps
 * frames and reads game state through Get. It checks boot, the title screen's start flow,
 * main-menu movement and the controller's action mapping. The Start test also writes and edits the
 * save files in isolated storage. Exit is tested in a separate launcher process, because it ends
 * the program.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using Manticore;
using Microsoft.Xna.Framework.Input;
using Ramen.Modes;
using Ramen.Objects;
using Xunit;

namespace Ramen.Tests
{
    /// <summary>
    /// Boot, the title screen and its main menu, driven through the pad stand-in.
    /// </summary>
    [Collection("Game")]
    public class TitleTests
    {
        private readonly GameFixture mGame;

        public TitleTests(GameFixture game)
        {
            mGame = game;
        }

        private string TitleState()
        {
            // Reads the current mode's private field mMode. This only works while the current mode
            // is TitleScreenMode.
            return mGame.Get(() => GameFixture.Field<TitleScreenMode.TitleScreenState>(Globals.GameModeMgr.CurrentMode, "mMode").ToString());
        }

        private string SelectedMenuItem()
        {
            return mGame.Get(() => GameFixture.Field<object>(Globals.GameModeMgr.CurrentMode, "mSelectedMenuItem").ToString());
        }

        [Fact]
        public void Boot_PassesTheSplashByItselfToTheTitle_WithItsMusic()
        {
            Assert.True(mGame.WaitFor(() => Globals.GameModeMgr.CurrentMode is TitleScreenMode));
            // The first two recorded modes show the splash moved on to the title without any
            // input.
            Assert.Equal(new[] { "BootGraphicsMode", "TitleScreenMode" }, mGame.ModeHistory.Take(2).ToArray());
            Assert.Equal("StartScreenMusic", mGame.Get(() => ManticoreEngine.Sound.PreviousMusicPlayed));
        }

        [Fact]
        public void Start_MakesThePlayerSession_WritesThenReadsTheSaves_AndShowsTheMenu()
        {
            mGame.ToTitle();
            Assert.Equal("WaitForStart", TitleState());
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // Removing the guest save makes Start create a new one, which is what the tutorial
                // default depends on.
                if (store.FileExists("Guest.sav"))
                    store.DeleteFile("Guest.sav");
                Assert.True(store.FileExists("General.sav"));

                mGame.Press(Buttons.Start);

                Assert.Equal("WaitForMenuInput", TitleState());
                Assert.True(store.FileExists("Guest.sav"));
                PlayerEntity player = mGame.Get(() => GameSession.Instance().GetPrimarySession().Player);
                Assert.Equal("PLAYER_Hero1", player.EntityType);
                // A new save keeps the tutorial chosen.
                Assert.Equal("Tutorial", SelectedMenuItem());

                // The next Start reads the save back.
                string save;
                using (StreamReader reader = new StreamReader(store.OpenFile("Guest.sav", FileMode.Open)))
                    save = reader.ReadToEnd();
                Assert.Contains("<ForceTutorialSelected>true</ForceTutorialSelected>", save);
                // Turning the flag off in the save shows the next Start reads it back: the menu
                // then opens on PlayGame.
                using (StreamWriter writer = new StreamWriter(store.OpenFile("Guest.sav", FileMode.Create)))
                    writer.Write(save.Replace("<ForceTutorialSelected>true", "<ForceTutorialSelected>false"));
            }
            mGame.ToTitle();
            mGame.Press(Buttons.Start);
            Assert.Equal("PlayGame", SelectedMenuItem());
        }

        [Fact]
        public void MainMenu_StickAndDPadMoveTheSelection_AndItWraps()
        {
            mGame.ToTitle();
            mGame.Press(Buttons.Start);
            string first = SelectedMenuItem();
            // A D-pad press moves one step. The 12 frames let the move settle before the stick
            // input is read.
            mGame.Press(Buttons.DPadRight);
            mGame.Frames(12);
            mGame.HoldLeftStick(new Microsoft.Xna.Framework.Vector2(1, 0), 4);
            mGame.Frames(12);
            string[] items = { "PlayGame", "Tutorial", "Options", "Credits", "Exit" };
            // Two steps right, wrapping past the end: for example, Tutorial (1) becomes Credits
            // (3), and Exit (4) becomes Tutorial (1).
            Assert.Equal(items[(Array.IndexOf(items, first) + 2) % items.Length], SelectedMenuItem());
            mGame.Press(Buttons.DPadLeft);
            mGame.Frames(12);
            Assert.Equal(items[(Array.IndexOf(items, first) + 1) % items.Length], SelectedMenuItem());
        }

        [Fact]
        public void PadButton_IsReadByTheGamesVirtualControllerAsItsMappedAction()
        {
            mGame.ToTitle();
            mGame.Press(Buttons.Start);
            Assert.Contains(Microsoft.Xna.Framework.PlayerIndex.One, mGame.Get(() => Globals.CtrlMonitor.ConnectedControllers));
            VirtualController controller = mGame.Get(() => GameSession.Instance().GetPrimarySession().Controller);

            mGame.Do(() => XnaStubs.VirtualPad.Press(Buttons.Y));
            // Y is mapped to Stomp, and Sneak must stay unpressed. The wait allows for the press
            // to reach the controller over later frames.
            Assert.True(mGame.WaitFor(() => controller.IsActionPressed(PlayerEntity.Action_Stomp), 60));
            Assert.False(mGame.Get(() => controller.IsActionPressed(PlayerEntity.Action_Sneak)));
            mGame.Do(() => XnaStubs.VirtualPad.Release(Buttons.Y));
            Assert.True(mGame.WaitFor(() => !controller.IsActionPressed(PlayerEntity.Action_Stomp), 60));
        }

        /// <summary>
        /// Exit ends the program, so it runs in a game of its own: the launcher a player uses,
        /// driven with keys sent to its window.
        /// </summary>
        [Fact]
        public void Exit_FromTheMainMenu_EndsTheProgram()
        {
            // The launcher's build output is found relative to the test assembly's folder.
            string launcher = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/PadLauncher/bin/Debug/net10.0"));
            ProcessStartInfo start = new ProcessStartInfo("dotnet", "PadLauncher.dll")
            {
                WorkingDirectory = launcher,
                RedirectStandardOutput = true,
            };
            using (Process game = Process.Start(start))
            {
                try
                {
                    string line;
                    // Reads the launcher's log until the title mode is reached. If output ends
                    // first, line is null and the assert fails.
                    while ((line = game.StandardOutput.ReadLine()) != null && !line.Contains("Changing game mode to TitleScreenMode")) { }
                    Assert.NotNull(line);
                    // Keeps draining output in the background so the launcher cannot stall on a
                    // full output pipe.
                    game.StandardOutput.ReadToEndAsync();
                    // Start, then Exit: from the tutorial (a new save's choice) three steps right.
                    foreach (string key in new[] { "Return", "Right", "Right", "Right", "space" })
                    {
                        // Gives the game time to act on each key before the next is sent to its
                        // window.
                        System.Threading.Thread.Sleep(1500);
                        Process.Start("xdotool", "search --all --pid " + game.Id + " --name Ramen key --window %1 " + key).WaitForExit();
                    }
                    Assert.True(game.WaitForExit(20000));
                }
                finally
                {
                    // The launcher is killed if it is still running, for example when it did not
                    // exit within 20 seconds.
                    if (!game.HasExited)
                        game.Kill();
                }
            }
        }
    }
}
