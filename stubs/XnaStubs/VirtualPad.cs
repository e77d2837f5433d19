// STAND-IN for the Xbox 360 controller, a device this machine does not have. It attaches an SDL2
// virtual game controller inside the process, so MonoGame's own GamePad.GetState reads it and the
// game's input code runs unchanged. It calls the very SDL2 library MonoGame loads (its Sdl class
// loads "libSDL2-2.0.so.0"; the dynamic loader hands back that same loaded instance), so Attach
// must come after the Game is constructed (that runs SDL_Init). A change shows in GamePad.GetState
// after SDL's next event pump, which MonoGame runs once per tick.
using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace XnaStubs
{
    /// <summary>One virtual Xbox 360 controller; MonoGame gives it the first free PlayerIndex (One).</summary>
    public static class VirtualPad
    {
        const string SdlLibrary = "libSDL2-2.0.so.0";
        const int JoystickTypeGameController = 1;
        const uint InitGameController = 0x00002000;
        const int AxisCount = 6, ButtonCount = 15;
        const int AxisLeftX = 0, AxisLeftY = 1, AxisRightX = 2, AxisRightY = 3, AxisLeftTrigger = 4, AxisRightTrigger = 5;

        /// <summary>XNA button flag and SDL button index (SDL_GameControllerButton order), in pairs.</summary>
        static readonly (Buttons Button, int Index)[] mButtonMap =
        {
            (Buttons.A, 0), (Buttons.B, 1), (Buttons.X, 2), (Buttons.Y, 3),
            (Buttons.Back, 4), (Buttons.BigButton, 5), (Buttons.Start, 6),
            (Buttons.LeftStick, 7), (Buttons.RightStick, 8),
            (Buttons.LeftShoulder, 9), (Buttons.RightShoulder, 10),
            (Buttons.DPadUp, 11), (Buttons.DPadDown, 12), (Buttons.DPadLeft, 13), (Buttons.DPadRight, 14),
        };

        /// <summary>The opened SDL_Joystick of the virtual device; zero while detached.</summary>
        static IntPtr mJoystick;
        static int mInstanceId = -1;

        /// <summary>True between Attach and Detach, and false once the Game that started SDL is disposed.</summary>
        public static bool IsAttached
        {
            get
            {
                // Disposing a Game quits SDL, which frees the device: its instance id then names nothing.
                if (mJoystick != IntPtr.Zero && SDL_JoystickFromInstanceID(mInstanceId) != mJoystick)
                {
                    mJoystick = IntPtr.Zero;
                    mInstanceId = -1;
                }
                return mJoystick != IntPtr.Zero;
            }
        }

        /// <summary>
        /// Plugs the controller in: all buttons up, sticks centred, triggers released. GamePad.GetState
        /// reports it connected after the next tick.
        /// </summary>
        public static void Attach()
        {
            if (IsAttached)
                return;
            if ((SDL_WasInit(InitGameController) & InitGameController) == 0)
                throw new InvalidOperationException("SDL's game controller subsystem is not running: construct the Game before VirtualPad.Attach.");
            int deviceIndex = SDL_JoystickAttachVirtual(JoystickTypeGameController, AxisCount, ButtonCount, 0);
            if (deviceIndex < 0)
                throw new InvalidOperationException("SDL_JoystickAttachVirtual failed: " + Error());
            mJoystick = SDL_JoystickOpen(deviceIndex);
            if (mJoystick == IntPtr.Zero)
                throw new InvalidOperationException("SDL_JoystickOpen failed: " + Error());
            mInstanceId = SDL_JoystickInstanceID(mJoystick);
            SetLeftStick(Vector2.Zero);
            SetRightStick(Vector2.Zero);
            SetTriggers(0f, 0f);
        }

        /// <summary>
        /// Unplugs the controller: GamePad.GetState reports it disconnected after the next tick.
        /// </summary>
        public static void Detach()
        {
            if (!IsAttached)
                return;
            SDL_JoystickClose(mJoystick);
            mJoystick = IntPtr.Zero;
            for (int i = 0; i < SDL_NumJoysticks(); i++)
            {
                if (SDL_JoystickGetDeviceInstanceID(i) == mInstanceId)
                {
                    SDL_JoystickDetachVirtual(i);
                    break;
                }
            }
            mInstanceId = -1;
        }

        /// <summary>Holds the given buttons (flags may be combined) down.</summary>
        public static void Press(Buttons buttons) { SetButton(buttons, true); }

        /// <summary>Lets the given buttons (flags may be combined) up.</summary>
        public static void Release(Buttons buttons) { SetButton(buttons, false); }

        /// <summary>
        /// Sets the given buttons up or down. LeftTrigger and RightTrigger pull a trigger fully or
        /// release it; the thumbstick direction flags cannot be pressed (use SetLeftStick/SetRightStick).
        /// </summary>
        public static void SetButton(Buttons buttons, bool down)
        {
            IntPtr joystick = Joystick();
            Buttons rest = buttons;
            foreach ((Buttons button, int index) in mButtonMap)
            {
                if ((buttons & button) != 0)
                {
                    SDL_JoystickSetVirtualButton(joystick, index, (byte)(down ? 1 : 0));
                    rest &= ~button;
                }
            }
            if ((buttons & Buttons.LeftTrigger) != 0)
                SDL_JoystickSetVirtualAxis(joystick, AxisLeftTrigger, TriggerValue(down ? 1f : 0f));
            if ((buttons & Buttons.RightTrigger) != 0)
                SDL_JoystickSetVirtualAxis(joystick, AxisRightTrigger, TriggerValue(down ? 1f : 0f));
            rest &= ~(Buttons.LeftTrigger | Buttons.RightTrigger);
            if (rest != 0)
                throw new ArgumentException("VirtualPad cannot press " + rest + ".", "buttons");
        }

        /// <summary>Left stick, each axis -1..1, XNA convention (+Y is up). GetState applies its dead zone.</summary>
        public static void SetLeftStick(Vector2 value) { SetStick(AxisLeftX, AxisLeftY, value); }

        /// <summary>Right stick, each axis -1..1, XNA convention (+Y is up). GetState applies its dead zone.</summary>
        public static void SetRightStick(Vector2 value) { SetStick(AxisRightX, AxisRightY, value); }

        /// <summary>Triggers, 0 (released) .. 1 (fully pulled).</summary>
        public static void SetTriggers(float left, float right)
        {
            IntPtr joystick = Joystick();
            SDL_JoystickSetVirtualAxis(joystick, AxisLeftTrigger, TriggerValue(left));
            SDL_JoystickSetVirtualAxis(joystick, AxisRightTrigger, TriggerValue(right));
        }

        static void SetStick(int axisX, int axisY, Vector2 value)
        {
            IntPtr joystick = Joystick();
            // SDL's Y axis points down: up on the stick is negative there.
            SDL_JoystickSetVirtualAxis(joystick, axisX, (short)(MathHelper.Clamp(value.X, -1f, 1f) * short.MaxValue));
            SDL_JoystickSetVirtualAxis(joystick, axisY, (short)(-MathHelper.Clamp(value.Y, -1f, 1f) * short.MaxValue));
        }

        /// <summary>A released trigger is SDL's axis minimum, a fully pulled one its maximum.</summary>
        static short TriggerValue(float amount)
        {
            return (short)(short.MinValue + MathHelper.Clamp(amount, 0f, 1f) * ushort.MaxValue);
        }

        static IntPtr Joystick()
        {
            if (!IsAttached)
                throw new InvalidOperationException("VirtualPad is not attached.");
            return mJoystick;
        }

        static string Error() { return Marshal.PtrToStringUTF8(SDL_GetError()); }

        [DllImport(SdlLibrary, CallingConvention = CallingConvention.Cdecl)]
        static extern uint SDL_WasInit(uint flags);

        [DllImport(SdlLibrary, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr SDL_GetError();

        [DllImport(SdlLibrary, CallingConvention = CallingConvention.Cdecl)]
        static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);

        [DllImport(SdlLibrary, CallingConvention = CallingConvention.Cdecl)]
        static extern int SDL_JoystickDetachVirtual(int deviceIndex);

        [DllImport(SdlLibrary, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr SDL_JoystickOpen(int deviceIndex);

        [DllImport(SdlLibrary, CallingConvention = CallingConvention.Cdecl)]
        static extern void SDL_JoystickClose(IntPtr joystick);

        [DllImport(SdlLibrary, CallingConvention = CallingConvention.Cdecl)]
        static extern int SDL_JoystickInstanceID(IntPtr joystick);

        [DllImport(SdlLibrary, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr SDL_JoystickFromInstanceID(int instanceId);

        [DllImport(SdlLibrary, CallingConvention = CallingConvention.Cdecl)]
        static extern int SDL_NumJoysticks();

        [DllImport(SdlLibrary, CallingConvention = CallingConvention.Cdecl)]
        static extern int SDL_JoystickGetDeviceInstanceID(int deviceIndex);

        [DllImport(SdlLibrary, CallingConvention = CallingConvention.Cdecl)]
        static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);

        [DllImport(SdlLibrary, CallingConvention = CallingConvention.Cdecl)]
        static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
    }
}
