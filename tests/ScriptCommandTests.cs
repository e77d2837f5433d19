/*
 * Checks the script commands by entering the Tutorial levels' trigger zones and watching what
 * their scripts change. StartTutorial wipes the global run space and starts a level. Enter then
 * puts the player at a zone's centre. Each test polls with WaitFor until a tut_* global, a guard's
 * task, the HUD or an entity shows the script's effect. Global returns null for a variable not yet
 * set, so a wait can test for its arrival. Two tests feed script text straight to LoadScript
 * instead of using a zone.
 */
using System.Collections.Generic;
using System.Linq;
using Manticore;
using Manticore.Objects;
using Manticore.Objects.System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Ramen.Objects;
using Ramen.Objects.System;
using Ramen.Objects.System.UI;
using Xunit;

namespace Ramen.Tests
{
    /// <summary>
    /// Each group of script commands as the shipped content runs it: the Tutorial world's levels,
    /// started from the title through the pad, carry a trigger zone a group (their Arg0 scripts
    /// run in ManticoreEngine.GlobalScriptProcessor through the dispatcher the game fills).
    /// Tutorial 1: ScriptVariables, ScriptFlow, ScriptMovement, ScriptSpawning (row y 224),
    /// ScriptSound, ScriptUI, ScriptLevel (row y 416); its load script marks the time
    /// "tutorial01" and gives Guard2 the GUARD task. Tutorial 2: ToTutorial1 (LoadLevel) and
    /// BackToTutorial1 (ChangeLevel) in its left corners. Zone scripts keep what they read in
    /// globals named tut_*.
    /// </summary>
    [Collection("Game")]
    public class ScriptCommandTests
    {
        private readonly GameFixture mGame;

        /// <summary>
        /// This receives the shared fixture of the "Game" collection, so these tests run one at a
        /// time against the same game as the play tests.
        /// </summary>
        public ScriptCommandTests(GameFixture game)
        {
            mGame = game;
        }

        private PlayerEntity Player { get { return mGame.Get(() => GameSession.Instance().GetPrimarySession().Player); } }

        /// <summary>
        /// First throws if no actor has that name.
        /// </summary>
        private ActorEntity Guard(string name)
        {
            return mGame.Get(() => ManticoreEngine.GOM.FindAllEntitiesByType<ActorEntity>().First(a => a.Name == name));
        }

        /// <summary>
        /// Returns null rather than throwing for a global not yet set, so a wait such as
        /// Global("tut_laps") != null can poll for it.
        /// </summary>
        private Variable Global(string name)
        {
            return mGame.Get(() => ManticoreEngine.GlobalRunSpace.VariableExists(name) ? ManticoreEngine.GlobalRunSpace[name] : null);
        }

        /// <summary>The Tutorial world's level at that place, started from the title with no globals left over.</summary>
        private void StartTutorial(int index, string name)
        {
            // Wiping first means a tut_* global left over from an earlier test cannot satisfy a
            // VariableExists wait before the zone's script has run.
            mGame.Do(() => ManticoreEngine.GlobalRunSpace.WipeMemory());
            mGame.StartLevel("Tutorial", index, name);
        }

        /// <summary>Places the player in the middle of the zone.</summary>
        private void Enter(string zone)
        {
            mGame.Do(() =>
            {
                // Rectangle.Center uses integer division, so a zone at (100,200) sized 65 by 33
                // puts the player at (132,216).
                Rectangle rect = ManticoreEngine.GOM.FindRegion(zone).ZoneRect;
                GameSession.Instance().GetPrimarySession().Player.Position = new Vector2(rect.Center.X, rect.Center.Y);
            });
        }

        [Fact]
        public void Variables_TheZoneReadsPlayerRamenStateAndAlert_AndKeepsThemInGlobals()
        {
            StartTutorial(0, "Tutorial 1");
            Enter("ScriptVariables");
            // The wait is on tut_check alone; the other tut_* values are read as soon as it
            // appears.
            Assert.True(mGame.WaitFor(() => ManticoreEngine.GlobalRunSpace.VariableExists("tut_check"), 120));
            Assert.Equal(Player.Name, Global("tut_player").StringValue);
            Assert.Equal(0, Global("tut_ramen").IntegerValue);
            Assert.Equal("OFF", Global("tut_switch").StringValue);
            Assert.Equal(1, Global("tut_alert").IntegerValue);
            Assert.Equal(2, Global("tut_visits").IntegerValue);
            Assert.Equal(2, Global("tut_check").IntegerValue);
            Assert.False(Guard("Guard1").IsAlert);
        }

        [Fact]
        public void Flow_TheLoadScriptGivesATask_TheZonePausesAndResumesIt_LoopsRestartsAndToggles()
        {
            StartTutorial(0, "Tutorial 1");
            // The ?. operator yields null until a task is given, so the wait keeps polling instead
            // of throwing.
            Assert.True(mGame.WaitFor(() => Guard("Guard2").GetCurrentTask?.TaskName == "GUARD", 120));
            Enter("ScriptFlow");
            Assert.True(mGame.WaitFor(() => Guard("Guard1").GetCurrentTask.Paused, 120));
            // The zone's loop has 300 frames to set tut_laps. By then Guard1's task must be
            // running again and Switch1 must read OFF.
            Assert.True(mGame.WaitFor(() => Global("tut_laps") != null, 300));
            Assert.Equal(3, Global("tut_laps").IntegerValue);
            Assert.False(Guard("Guard1").GetCurrentTask.Paused);
            Assert.Equal("OFF", mGame.Get(() => ManticoreEngine.EntityManager["Switch1"].DSM.CurrentState));
        }

        [Fact]
        public void Movement_TheZoneTurnsMovesAndMeasuresGuard2()
        {
            StartTutorial(0, "Tutorial 1");
            Vector2 start = Guard("Guard2").Position;
            Enter("ScriptMovement");
            Assert.True(mGame.WaitFor(() => ManticoreEngine.GlobalRunSpace.VariableExists("tut_closest"), 120));
            ActorEntity guard = Guard("Guard2");
            // This is exact float equality, so the script must set the rotation to exactly 45
            // degrees.
            Assert.Equal(45f, guard.RotationDegrees);
            Assert.False(guard.Movement.EnableGravity);
            Assert.Equal(Player.Name, Global("tut_closest").StringValue);
            Assert.InRange(Global("tut_distance").IntegerValue, 700, 900);
            // Guard2's start position was taken before entering the zone, so a change shows that
            // the script moved it.
            Assert.True(mGame.WaitFor(() => Guard("Guard2").Position != start, 60));
        }

        [Fact]
        public void Spawning_TheZoneSpawnsAndShootsBullets_AndStartsTwoEmitters()
        {
            StartTutorial(0, "Tutorial 1");
            // Counting emitters before entering lets the check hold whatever emitters the level
            // already runs; the zone must add at least two.
            int emitters = mGame.Get(() => GameFixture.Field<List<ParticleEmitter>>(ParticlePoolManager.Instance(), "mParticleEmitters").Count);
            Enter("ScriptSpawning");
            Assert.True(mGame.WaitFor(() => GameFixture.Field<List<ParticleEmitter>>(ParticlePoolManager.Instance(), "mParticleEmitters").Count >= emitters + 2, 60));
            string[] names = mGame.Get(() => ManticoreEngine.GOM.FindAllEntitiesByType<BaseEntity>().Select(e => e.Name).ToArray());
            // Spawned entities are told apart by name prefix: two from Spawn, and one each from
            // Shoot and ShootAt.
            Assert.Equal(2, names.Count(n => n.StartsWith("Spawn!")));
            Assert.Single(names, n => n.StartsWith("Shoot!"));
            Assert.Single(names, n => n.StartsWith("ShootAt!"));
        }

        [Fact]
        public void Sound_TheZonePlaysMusic_DeafensGuard2_AndSendsGuard1ToTheNoise()
        {
            StartTutorial(0, "Tutorial 1");
            Enter("ScriptSound");
            Assert.True(mGame.WaitFor(() => ManticoreEngine.Sound.PreviousMusicPlayed == "AlertGameTheme2", 60));
            // Guard2 is deaf just after the music starts and must hear again within 300 frames,
            // while Guard1 heads for the noise with a MOVETOPOINT task.
            Assert.False(Guard("Guard2").CanHearSound);
            Assert.True(mGame.WaitFor(() => Guard("Guard1").GetCurrentTask?.TaskName == "MOVETOPOINT", 120));
            Assert.True(mGame.WaitFor(() => Guard("Guard2").CanHearSound, 300));
        }

        [Fact]
        public void UI_TheZoneHidesFadesAndShowsTheHud_ThenADialogPagedWithA_ClosedWithB()
        {
            StartTutorial(0, "Tutorial 1");
            Enter("ScriptUI");
            // The three waits follow the zone's order: the HUD hides, a fading screen shows, then
            // the in-game HUD returns visible.
            Assert.True(mGame.WaitFor(() => !Globals.HUDManager.HUDVisible, 60));
            Assert.True(mGame.WaitFor(() => Globals.HUDManager.CurrentHUD is FadingScreen, 60));
            Assert.True(mGame.WaitFor(() => Globals.HUDManager.CurrentHUD is InGameHUD && Globals.HUDManager.HUDVisible, 300));

            // The dialog box is fetched once; the waits below then poll its properties directly.
            DialogBox dialog = mGame.Get(() => GameFixture.Field<DialogBox>(Globals.HUDManager, "mDialogBox"));
            Assert.True(mGame.WaitFor(() => dialog.IsDialogActive && dialog.IsPageFinished, 300));
            // Player input is off while the dialog is open and must be back on once B closes it.
            Assert.False(Player.EnableInput);
            mGame.Press(Buttons.A);
            // A turns the page, so the private page counter reads 1 right after the press.
            Assert.Equal(1, mGame.Get(() => GameFixture.Field<int>(dialog, "mCurrentPage")));
            Assert.True(mGame.WaitFor(() => dialog.IsPageFinished, 120));
            mGame.Press(Buttons.B);
            Assert.True(mGame.WaitFor(() => !dialog.IsDialogActive, 120));
            Assert.True(Player.EnableInput);

            // A dialog shown over one on screen fades the box out and back in with its text.
            mGame.Do(() => ManticoreEngine.GlobalScriptProcessor.LoadScript("ShowDialog Sensei, \"One.\"", false, null, null));
            Assert.True(mGame.WaitFor(() => dialog.IsDialogActive && dialog.IsPageFinished, 300));
            mGame.Do(() => ManticoreEngine.GlobalScriptProcessor.LoadScript("ShowDialog Sensei, \"Two.\"", false, null, null));
            // The wait passes only when the box carries the second dialog's text and has finished
            // showing it.
            Assert.True(mGame.WaitFor(() => GameFixture.Field<string>(dialog, "mTargetText") == "Two." && dialog.IsPageFinished, 300));
            mGame.Press(Buttons.B);
            Assert.True(mGame.WaitFor(() => !dialog.IsDialogActive, 120));
            Assert.True(Player.EnableInput);
        }

        [Fact]
        public void Level_TheZoneDisablesItself_ReadsTheTimeSinceTheLoad_AndStunsThePlayer()
        {
            StartTutorial(0, "Tutorial 1");
            // Ten frames pass after the load, so the time since the "tutorial01" mark is above
            // zero when the zone reads it.
            mGame.Frames(10);
            Enter("ScriptLevel");
            Assert.True(mGame.WaitFor(() => ManticoreEngine.GlobalRunSpace.VariableExists("tut_elapsed"), 60));
            Assert.True(Global("tut_elapsed").IntegerValue > 0);
            // After its script runs, the zone's own region must read as disabled.
            Assert.False(mGame.Get(() => ManticoreEngine.GOM.FindRegion("ScriptLevel").Enabled));
            Assert.Equal("Stunned", mGame.Get(() => GameFixture.Field<PlayerEntity.PlayerState>(GameSession.Instance().GetPrimarySession().Player, "mCurrentState").ToString()));
        }

        [Fact]
        public void GiveHP_OffsetsThePlayersHPUpToItsMax_AndTheScriptGoesOn()
        {
            StartTutorial(0, "Tutorial 1");
            mGame.Do(() =>
            {
                Stats stats = GameSession.Instance().GetPrimarySession().Player.EntityStats;
                // With a maximum of 10 and HP at 4, GiveHP 20 would give 24, so HP stops at 10.
                // The SetGlobal after it shows the script carried on past GiveHP.
                stats.SetBaseStats(new StatMod { HPMod = 10 });
                stats.HP = 4;
                ManticoreEngine.GlobalScriptProcessor.LoadScript("GiveHP 20\nSetGlobal tut_hp, 1", false, null, null);
            });
            Assert.True(mGame.WaitFor(() => ManticoreEngine.GlobalRunSpace.VariableExists("tut_hp"), 60));
            Assert.Equal(10, Player.EntityStats.HP);
        }

        [Fact]
        public void LevelChange_Tutorial2sCornersLoadAndChangeToTutorial1()
        {
            StartTutorial(1, "Tutorial 2");
            Enter("ToTutorial1");
            Assert.True(mGame.WaitFor(() => GameFixture.InLevel("Tutorial 1"), 600));

            // Each corner is tried from a fresh start of Tutorial 2, so the second check does not
            // begin in Tutorial 1 already.
            StartTutorial(1, "Tutorial 2");
            Enter("BackToTutorial1");
            Assert.True(mGame.WaitFor(() => GameFixture.InLevel("Tutorial 1"), 600));
        }
    }
}
