using System;
using System.Collections.Concurrent;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Threading;
using Manticore;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Ramen.Objects;
using XnaStubs;
using Xunit;

namespace Ramen.Tests
{
    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }

    /// <summary>
    /// The one GameMain of the test run (MonoGame allows one Game a process), booted from its start
    /// on a thread of its own with the pad stand-in plugged in. The game only moves while a test
    /// asks it to: between requests its thread waits at the start of a frame, so tests read its
    /// state safely and the engine's other tests never run beside it.
    /// </summary>
    public sealed class GameFixture
    {
        private sealed class Job
        {
            public Action Action;
            public int Frames;
            public bool Started;
            public Exception Error;
            public readonly ManualResetEventSlim Done = new ManualResetEventSlim();
        }

        private readonly BlockingCollection<Job> mJobs = new BlockingCollection<Job>();
        private Exception mCrash;
        private Job mCurrent;
        private string mLastMode;
        private readonly Thread mThread;

        public GameMain Game { get; private set; }

        /// <summary>Each game mode the game has entered since its start, in order.</summary>
        public readonly ConcurrentQueue<string> ModeHistory = new ConcurrentQueue<string>();

        public GameFixture()
        {
            // The game reads Content/ from its working directory; a first run starts with no saves.
            Environment.CurrentDirectory = AppContext.BaseDirectory;
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                foreach (string file in store.GetFileNames("*.sav"))
                    store.DeleteFile(file);
            }
            mThread = new Thread(() =>
            {
                try
                {
                    Game = new GameMain();
                    Game.Components.Add(new Driver(Game, this));
                    Game.Run();
                }
                catch (Exception e)
                {
                    mCrash = e;
                    Job job;
                    while (mJobs.TryTake(out job))
                        job.Done.Set();
                    mCurrent?.Done.Set();
                }
            });
            mThread.IsBackground = true;
            mThread.Start();
            Do(() => { });
        }

        /// <summary>Runs the action on the game's thread at the start of a frame, then lets the game run the frames.</summary>
        public void Run(Action action, int frames)
        {
            // Already on the game's thread (inside another request): run it right away.
            if (Thread.CurrentThread == mThread && frames == 0)
            {
                action?.Invoke();
                return;
            }
            Job job = new Job { Action = action, Frames = frames };
            mJobs.Add(job);
            if (!job.Done.Wait(TimeSpan.FromSeconds(120)) || mCrash != null)
                throw new Exception("The game stopped", mCrash);
            if (job.Error != null)
                throw new Exception("Failed on the game's thread", job.Error);
        }

        public void Do(Action action) { Run(action, 0); }

        public T Get<T>(Func<T> read)
        {
            T value = default(T);
            Run(() => value = read(), 0);
            return value;
        }

        public void Frames(int count) { Run(null, count); }

        /// <summary>Lets the game run frame by frame until the condition holds; false if it never does.</summary>
        public bool WaitFor(Func<bool> condition, int maxFrames = 1200)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (Get(condition))
                    return true;
                Frames(1);
            }
            return false;
        }

        /// <summary>
        /// Presses and releases a pad button. Each change is held until the pad reads it, then for
        /// two more frames, so the game's own input state sees it (SDL reads the pad once a tick).
        /// </summary>
        public void Press(Buttons button)
        {
            Do(() => VirtualPad.Press(button));
            Assert.True(WaitFor(() => GamePad.GetState(PlayerIndex.One).IsButtonDown(button), 60));
            Frames(2);
            Do(() => VirtualPad.Release(button));
            Assert.True(WaitFor(() => GamePad.GetState(PlayerIndex.One).IsButtonUp(button), 60));
            Frames(2);
        }

        public void HoldLeftStick(Vector2 direction, int frames)
        {
            Do(() => VirtualPad.SetLeftStick(direction));
            Assert.True(WaitFor(() => GamePad.GetState(PlayerIndex.One).ThumbSticks.Left != Vector2.Zero, 60));
            Frames(frames);
            Do(() => VirtualPad.SetLeftStick(Vector2.Zero));
            Assert.True(WaitFor(() => GamePad.GetState(PlayerIndex.One).ThumbSticks.Left == Vector2.Zero, 60));
            Frames(2);
        }

        /// <summary>The current game mode.</summary>
        public GameMode Mode { get { return Get(() => Globals.GameModeMgr.CurrentMode); } }

        /// <summary>
        /// Brings the game back to the title screen's "Press Start", as the game's own Back paths do,
        /// so a test does not depend on where the one game was left.
        /// </summary>
        public void ToTitle()
        {
            Assert.True(WaitFor(() => !(Globals.GameModeMgr.CurrentMode is Ramen.Modes.BootGraphicsMode)));
            Run(() => Globals.GameModeMgr.ChangeGameMode("TitleScreenMode", null), 2);
        }

        /// <summary>Presses a button, then waits out the menus' input delay (180 ms).</summary>
        public void Tap(Buttons button)
        {
            Press(button);
            Frames(12);
        }

        public T TitleField<T>(string field)
        {
            return Get(() => Field<T>(Globals.GameModeMgr.CurrentMode, field));
        }

        /// <summary>From "Press Start", moves the main menu to the item and picks it with A.</summary>
        public void Choose(string item)
        {
            ToTitle();
            Press(Buttons.Start);
            while (TitleField<object>("mSelectedMenuItem").ToString() != item)
                Tap(Buttons.DPadRight);
            // A press the menu drops (its input cooldown) is pressed again, as a player would.
            for (int i = 0; i < 3 && Get(() => Globals.GameModeMgr.CurrentMode is Ramen.Modes.TitleScreenMode
                && Field<object>(Globals.GameModeMgr.CurrentMode, "mMode").ToString() == "WaitForMenuInput"); i++)
                Tap(Buttons.A);
        }

        /// <summary>Play, then the world at that place in the list: its level screen, ready for input.</summary>
        public void OpenWorld(int index)
        {
            Choose("PlayGame");
            Assert.True(WaitFor(() => Field<object>(Globals.GameModeMgr.CurrentMode, "mWorldListElement") != null, 300));
            Frames(12);
            for (int i = 0; i < index; i++)
                Tap(Buttons.DPadRight);
            Tap(Buttons.A);
            Assert.True(WaitFor(() => Field<object>(Globals.GameModeMgr.CurrentMode, "mWorldScreenElement") != null, 300));
            // The level screen takes no input for its first half second.
            Frames(35);
        }

        /// <summary>
        /// Starts a level from the title: the save opens the world's first level and this one (and
        /// locks the rest), then Play and the world (or Tutorial), and A on the level at that place.
        /// Waits until it plays.
        /// </summary>
        public void StartLevel(string world, int index, string name)
        {
            ToTitle();
            Press(Buttons.Start);
            int worldIndex = Get(() =>
            {
                PlayerSession session = GameSession.Instance().GetPrimarySession();
                foreach (LevelStatus level in session.PlayerSaveData.WorldProgressInfo.First(w => w.WorldName == world).LevelStatuses)
                    level.LevelLocked = level.LevelNumber != 1 && level.LevelNumber != index + 1;
                session.SaveToDisk();
                return GameSession.Instance().WorldList.Worlds.FindIndex(w => w.WorldName == world);
            });
            if (worldIndex < 0)
            {
                Choose("Tutorial");
                Assert.True(WaitFor(() => Field<object>(Globals.GameModeMgr.CurrentMode, "mWorldScreenElement") != null, 300));
                Frames(35);
            }
            else
                OpenWorld(worldIndex);
            // The level screen keeps the level picked last.
            Tap(Buttons.DPadLeft);
            for (int i = 0; i < index; i++)
                Tap(Buttons.DPadRight);
            Tap(Buttons.A);
            Assert.True(WaitFor(() => InLevel(name), 600));
        }

        /// <summary>True once the level is loaded and played (a level change fades the old one out first).</summary>
        public static bool InLevel(string name)
        {
            return Globals.GameModeMgr.CurrentMode is Ramen.Modes.InGameMode && ManticoreEngine.GOM.CurrentLevel != null
                && ManticoreEngine.GOM.CurrentLevel.Name == name && Field<object>(ManticoreEngine.GOM, "mUpdateMode").ToString() == "Normal";
        }

        /// <summary>Reads a private field of one of the game's objects.</summary>
        public static T Field<T>(object owner, string name)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                    return (T)field.GetValue(owner);
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        /// <summary>
        /// Runs queued test requests at the start of each frame, and holds the game there while none
        /// is left. It also plugs the pad in once the game has started SDL.
        /// </summary>
        private sealed class Driver : GameComponent
        {
            private readonly GameFixture mFixture;

            public Driver(Game game, GameFixture fixture) : base(game) { mFixture = fixture; }

            public override void Initialize()
            {
                VirtualPad.Attach();
                base.Initialize();
            }

            public override void Update(GameTime gameTime)
            {
                string mode = Globals.GameModeMgr.CurrentMode.GetType().Name;
                if (mFixture.ModeHistory.IsEmpty || mFixture.mLastMode != mode)
                    mFixture.ModeHistory.Enqueue(mode);
                mFixture.mLastMode = mode;
                while (true)
                {
                    if (mFixture.mCurrent == null)
                        mFixture.mCurrent = mFixture.mJobs.Take();
                    Job job = mFixture.mCurrent;
                    if (!job.Started)
                    {
                        job.Started = true;
                        try { job.Action?.Invoke(); }
                        catch (Exception e) { job.Error = e; job.Frames = 0; }
                    }
                    if (job.Frames > 0)
                    {
                        job.Frames--;
                        return;
                    }
                    mFixture.mCurrent = null;
                    job.Done.Set();
                }
            }
        }
    }
}
