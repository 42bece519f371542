// Device stand-in: Xbox 360 pads for machines that have none. Each pad is one of SDL's virtual game
// controllers, attached inside the game's own process to the SDL library MonoGame has loaded, so that
// MonoGame's GamePad reads it like a real pad (one PlayerIndex per pad, in the order they are attached).
// The pad records the vibration the game sends it.
using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace GravityMatch.PadLauncher
{
    /// <summary>
    /// Up to four virtual pads: buttons, sticks and triggers set by hand, plugged in and out.
    /// </summary>
    public unsafe class VirtualPads
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct VirtualJoystickDesc
        {
            public ushort version, type, naxes, nbuttons, nhats, vendor_id, product_id, padding;
            public uint button_mask, axis_mask;
            public IntPtr name, userdata, update, setPlayerIndex;
            public delegate* unmanaged<IntPtr, ushort, ushort, int> rumble;
            public IntPtr rumbleTriggers, setLED, sendEffect;
        }

        private const int LeftTriggerAxis = 4, RightTriggerAxis = 5;

        private static readonly Buttons[] buttonOrder =
        {
            Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.BigButton, Buttons.Start,
            Buttons.LeftStick, Buttons.RightStick, Buttons.LeftShoulder, Buttons.RightShoulder,
            Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight
        };

        private static readonly Vector2[] rumble = new Vector2[4];

        private readonly delegate* unmanaged<VirtualJoystickDesc*, int> attachVirtualEx;
        private readonly delegate* unmanaged<int, int> detachVirtual;
        private readonly delegate* unmanaged<int, IntPtr> open;
        private readonly delegate* unmanaged<IntPtr, void> close;
        private readonly delegate* unmanaged<IntPtr, int> instanceId;
        private readonly delegate* unmanaged<int> numJoysticks;
        private readonly delegate* unmanaged<int, int> deviceInstanceId;
        private readonly delegate* unmanaged<IntPtr, int, byte, int> setButton;
        private readonly delegate* unmanaged<IntPtr, int, short, int> setAxis;
        private readonly delegate* unmanaged<void> update;

        private readonly IntPtr[] handles = new IntPtr[4];
        private readonly IntPtr name = Marshal.StringToHGlobalAnsi("Virtual Controller");

        /// <summary>
        /// Attaches the pads; call after the Game is constructed (MonoGame has started SDL then).
        /// </summary>
        public VirtualPads(int count)
        {
            IntPtr sdl = (IntPtr)typeof(Game).Assembly.GetType("Sdl").GetField("NativeLibrary").GetValue(null);
            attachVirtualEx = (delegate* unmanaged<VirtualJoystickDesc*, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickAttachVirtualEx");
            detachVirtual = (delegate* unmanaged<int, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickDetachVirtual");
            open = (delegate* unmanaged<int, IntPtr>)NativeLibrary.GetExport(sdl, "SDL_JoystickOpen");
            close = (delegate* unmanaged<IntPtr, void>)NativeLibrary.GetExport(sdl, "SDL_JoystickClose");
            instanceId = (delegate* unmanaged<IntPtr, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickInstanceID");
            numJoysticks = (delegate* unmanaged<int>)NativeLibrary.GetExport(sdl, "SDL_NumJoysticks");
            deviceInstanceId = (delegate* unmanaged<int, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickGetDeviceInstanceID");
            setButton = (delegate* unmanaged<IntPtr, int, byte, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickSetVirtualButton");
            setAxis = (delegate* unmanaged<IntPtr, int, short, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickSetVirtualAxis");
            update = (delegate* unmanaged<void>)NativeLibrary.GetExport(sdl, "SDL_JoystickUpdate");

            for (int pad = 0; pad < count; pad++)
            {
                Plug(pad);
            }
        }

        /// <summary>
        /// Plugs a pad (back) in; MonoGame gives it the lowest free PlayerIndex when it handles the event.
        /// </summary>
        public void Plug(int pad)
        {
            if (handles[pad] != IntPtr.Zero)
            {
                return;
            }
            VirtualJoystickDesc desc = new VirtualJoystickDesc();
            desc.version = 1;
            desc.type = 1; // game controller
            desc.naxes = 6;
            desc.nbuttons = (ushort)buttonOrder.Length;
            desc.name = name;
            desc.userdata = (IntPtr)pad;
            desc.rumble = &OnRumble;
            handles[pad] = open(attachVirtualEx(&desc));
            // SDL's triggers rest at the bottom of the axis range
            setAxis(handles[pad], LeftTriggerAxis, short.MinValue);
            setAxis(handles[pad], RightTriggerAxis, short.MinValue);
            update();
        }

        /// <summary>
        /// Unplugs a pad.
        /// </summary>
        public void Unplug(int pad)
        {
            if (handles[pad] == IntPtr.Zero)
            {
                return;
            }
            int id = instanceId(handles[pad]);
            for (int i = numJoysticks() - 1; i >= 0; i--)
            {
                if (deviceInstanceId(i) == id)
                {
                    detachVirtual(i);
                }
            }
            close(handles[pad]);
            handles[pad] = IntPtr.Zero;
            rumble[pad] = Vector2.Zero;
        }

        /// <summary>
        /// Holds a button down, or lets it go; LeftTrigger and RightTrigger pull the trigger fully.
        /// </summary>
        public void SetButton(int pad, Buttons button, bool down)
        {
            if (button == Buttons.LeftTrigger || button == Buttons.RightTrigger)
            {
                SetTrigger(pad, button == Buttons.LeftTrigger ? LeftTriggerAxis : RightTriggerAxis, down ? 1f : 0f);
                return;
            }
            int index = Array.IndexOf(buttonOrder, button);
            if (index < 0)
            {
                throw new ArgumentException("No such button on the pad: " + button);
            }
            setButton(handles[pad], index, (byte)(down ? 1 : 0));
            update();
        }

        /// <summary>
        /// Pulls a trigger (axis 4 left, 5 right) from 0 (let go) to 1 (fully).
        /// </summary>
        public void SetTrigger(int pad, int axis, float amount)
        {
            setAxis(handles[pad], axis, (short)(short.MinValue + amount * ushort.MaxValue));
            update();
        }

        /// <summary>
        /// Moves a stick (0 left, 1 right) to x, y from -1 to 1, up being positive as in XNA.
        /// </summary>
        public void SetStick(int pad, int stick, float x, float y)
        {
            setAxis(handles[pad], stick * 2, (short)(x * short.MaxValue));
            setAxis(handles[pad], stick * 2 + 1, (short)(-y * short.MaxValue));
            update();
        }

        /// <summary>
        /// The vibration the game last sent the pad: X the low frequency motor, Y the high one, 0 to 1.
        /// </summary>
        public Vector2 Rumble(int pad)
        {
            return rumble[pad];
        }

        [UnmanagedCallersOnly]
        private static int OnRumble(IntPtr userdata, ushort low, ushort high)
        {
            rumble[(int)userdata] = new Vector2(low / 65535f, high / 65535f);
            return 0;
        }
    }
}
