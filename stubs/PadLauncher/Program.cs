// STAND-IN for the Xbox 360 controller, as a player uses it: starts the real game with the virtual
// pad (XnaStubs.VirtualPad) attached and fed from the keyboard each tick. The game reads only the pad.
//
//   Arrow keys        left stick
//   W A S D           D-pad up, left, down, right
//   Space or Z        A
//   X                 B
//   C                 X
//   V                 Y
//   Enter             Start
//   Backspace         Back
//   F9                unplug / plug in the pad again (the game's "controller disconnected" path)
//
// A key tapped within one tick (e.g. `xdotool key`) still counts as held for a tenth of a second, so
// the game reads it even when it runs several updates between two reads of the pad.
// Content/... is read relative to the working directory, so start it from the folder holding Content.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using XnaStubs;

namespace PadLauncher
{
    static class Program
    {
        static void Main(string[] args)
        {
            // As Ramen's Program.Main: a level file and a spawn name start DevMode from the title.
            if (args.Length == 2)
                Ramen.Globals.DevModeArgs = args;
            using (Ramen.GameMain game = new Ramen.GameMain())
            {
                game.Components.Add(new KeyboardPadFeeder(game));
                game.Run();
            }
        }
    }

    /// <summary>
    /// Attaches the virtual pad and copies the keyboard onto it every tick. The game sees each
    /// change after SDL's next event pump, i.e. one tick later.
    /// </summary>
    public class KeyboardPadFeeder : GameComponent
    {
        static readonly (Keys Key, Buttons Button)[] mKeyMap =
        {
            (Keys.Space, Buttons.A), (Keys.Z, Buttons.A), (Keys.X, Buttons.B),
            (Keys.C, Buttons.X), (Keys.V, Buttons.Y),
            (Keys.Enter, Buttons.Start), (Keys.Back, Buttons.Back),
            (Keys.W, Buttons.DPadUp), (Keys.S, Buttons.DPadDown),
            (Keys.A, Buttons.DPadLeft), (Keys.D, Buttons.DPadRight),
        };

        /// <summary>Keys that went down lately and until when they count as held, so a quick tap is not lost.</summary>
        readonly Dictionary<Keys, DateTime> mTapped = new Dictionary<Keys, DateTime>();
        KeyboardState mKeys;
        bool mLastF9;

        public KeyboardPadFeeder(Game game) : base(game) { }

        /// <summary>Plugs the pad in; the Game's constructor has already started SDL.</summary>
        public override void Initialize()
        {
            VirtualPad.Attach();
            Game.Window.KeyDown += (sender, e) => mTapped[e.Key] = DateTime.Now.AddMilliseconds(100);
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            mKeys = Keyboard.GetState();
            bool f9 = Down(Keys.F9);
            if (f9 && !mLastF9)
            {
                if (VirtualPad.IsAttached)
                    VirtualPad.Detach();
                else
                    VirtualPad.Attach();
            }
            mLastF9 = f9;
            if (VirtualPad.IsAttached)
                Feed();
        }

        bool Down(Keys key)
        {
            DateTime until;
            return mKeys.IsKeyDown(key) || (mTapped.TryGetValue(key, out until) && DateTime.Now < until);
        }

        void Feed()
        {
            Buttons down = 0;
            foreach ((Keys key, Buttons button) in mKeyMap)
            {
                if (Down(key))
                    down |= button;
            }
            foreach ((Keys key, Buttons button) in mKeyMap)
                VirtualPad.SetButton(button, (down & button) != 0);

            Vector2 stick = Vector2.Zero;
            if (Down(Keys.Left)) stick.X -= 1f;
            if (Down(Keys.Right)) stick.X += 1f;
            if (Down(Keys.Up)) stick.Y += 1f;
            if (Down(Keys.Down)) stick.Y -= 1f;
            VirtualPad.SetLeftStick(stick);
        }
    }
}
