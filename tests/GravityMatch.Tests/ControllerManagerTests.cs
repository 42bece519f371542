/*
 * Exercises a ControllerManager built fresh in each test against a GameDriver's virtual pads and
 * keyboard events pushed straight into SDL. Every read happens inside Frame, which brackets it
 * with InputBegin and InputEnd because the manager throws outside that bracket. game.Step is
 * called only where SDL's event queue must be pumped, after a key event or an unplugged pad, so
 * MonoGame's state catches up before the next frame reads it.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Valvilix.SelveTro.TelriDex;
using Xunit;
using Direction = Valvilix.SelveTro.TelriDex.ControllerManager.StickDirection;

namespace GravityMatch.Tests
{
    /// <summary>
    /// J18 with a manager of its own over virtual pads and SDL key events; the game is stepped only to pump SDL's events.
    /// </summary>
    public class ControllerManagerTests
    {
        /// <summary>
        /// Matches SDL_PushEvent's C signature: the byte array is marshalled as a pointer to the
        /// event buffer, and the int is SDL's result, which PushKey expects to be 1 when the event
        /// was queued.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int PushEvent(byte[] sdlEvent);

        /// <summary>Pushes an SDL_KEYDOWN or SDL_KEYUP event for a letter into SDL's queue.</summary>
        private static void PushKey(char letter, bool down)
        {
            // Takes the handle of the SDL library MonoGame itself loaded, from a static field of
            // its internal Sdl class, so the event lands in the same queue MonoGame's run loop
            // reads.
            IntPtr sdl = (IntPtr)typeof(Game).Assembly.GetType("Sdl").GetField("NativeLibrary").GetValue(null);
            PushEvent push = Marshal.GetDelegateForFunctionPointer<PushEvent>(NativeLibrary.GetExport(sdl, "SDL_PushEvent"));
            // The buffer starts zeroed, so every field not written below stays 0; the event type
            // goes in the first four bytes and the pressed state in the byte at offset 12.
            byte[] sdlEvent = new byte[56];
            BitConverter.GetBytes(down ? 0x300 : 0x301).CopyTo(sdlEvent, 0);
            sdlEvent[12] = (byte)(down ? 1 : 0);
            // Letters map onto consecutive scancodes counting from 4, so 'a' gives 4 and 'c' gives
            // 6; an uppercase letter would give a negative number here.
            BitConverter.GetBytes(letter - 'a' + 4).CopyTo(sdlEvent, 16); // scancode
            BitConverter.GetBytes((int)letter).CopyTo(sdlEvent, 20); // key code
            Assert.Equal(1, push(sdlEvent));
        }

        /// <summary>One frame of the manager: reads the input, runs the checks, ends.</summary>
        private static void Frame(ControllerManager input, Action checks)
        {
            // The vibration test counts its durations in these 16 ms frames.
            input.InputBegin(16);
            checks();
            input.InputEnd();
        }

        [Fact]
        public void ButtonsArePressedThenHeldPerPadAndOnAnyPadWhileThePadIsConnected()
        {
            GameDriver.Run(2, game =>
            {
                ControllerManager input = new ControllerManager();
                // Only pad 1, which is PlayerIndex.Two, holds A, so the per-pad reads can tell
                // pads apart while the overloads without a player look at any pad.
                game.Pads.SetButton(1, Buttons.A, true);
                Frame(input, () =>
                {
                    Assert.True(input.ButtonPressed(Buttons.A, PlayerIndex.Two));
                    Assert.False(input.ButtonPressed(Buttons.A, 0));
                    Assert.True(input.ButtonPressed(Buttons.A));
                    // A button reads as pressed on the first frame it is down and as held from the
                    // second frame on.
                    Assert.False(input.ButtonHeld(Buttons.A));
                });
                Frame(input, () =>
                {
                    Assert.False(input.ButtonPressed(Buttons.A));
                    Assert.True(input.ButtonHeld(Buttons.A, PlayerIndex.Two));
                    Assert.False(input.ButtonHeld(Buttons.A, 0));
                    Assert.True(input.ButtonHeld(Buttons.A));
                });
                game.Pads.SetButton(1, Buttons.A, false);
                Frame(input, () => Assert.False(input.ButtonHeld(Buttons.A) || input.ButtonPressed(Buttons.A)));

                // Stepping pumps SDL's events so the unplugged pad is seen as gone before the next
                // frame reads it.
                game.Pads.Unplug(1);
                game.Step(16);
                Frame(input, () => Assert.True(input.ControllerConnected(PlayerIndex.One) && !input.ControllerConnected(1)));
            });
        }

        [Fact]
        public void SticksPointOnlyWhereOneAxisPassesTheToleranceAndTheOtherStaysWithinIt()
        {
            GameDriver.Run(2, game =>
            {
                ControllerManager input = new ControllerManager();
                // MonoGame's dead zones (0.24 left, 0.265 right) scale 0.8 to 0.74 (0.73) and 0.5 to 0.34 (0.32)
                game.Pads.SetStick(1, 0, 0.8f, 0.5f);
                game.Pads.SetStick(0, 1, -0.5f, -0.8f);
                game.Pads.SetTrigger(1, 5, 0.5f);
                Frame(input, () =>
                {
                    // Pad 1's left stick reads about (0.74, 0.34). With a tolerance of 0.3, Y
                    // passes it too, so no direction holds; at 0.4, X passes while Y stays within,
                    // so the stick points Right.
                    Assert.False(input.LeftStickDirection(Direction.Right, 0.3f));
                    Assert.True(input.LeftStickDirection(1, Direction.Right, 0.4f));
                    // Pad 0's left stick was never moved, so it points nowhere.
                    Assert.False(input.LeftStickDirection(0, Direction.Right, 0.4f));
                    // Up fails too, since 0.34 does not pass 0.4.
                    Assert.False(input.LeftStickDirection(Direction.Up, 0.4f));
                    // Pad 0's right stick reads about (-0.32, -0.73): Y passes 0.4 and X stays
                    // within it, so Down holds for the read over any pad.
                    Assert.True(input.RightStickDirection(Direction.Down, 0.4f));
                    // At 0.3 the X of -0.32 passes as well, so neither axis stays within the
                    // tolerance and Left does not hold.
                    Assert.False(input.RightStickDirection(0, Direction.Left, 0.3f));

                    Assert.Equal(0.74f, input.LeftStick(PlayerIndex.Two).X, 2);
                    Assert.Equal(0.34f, input.LeftStick(1).Y, 2);
                    Assert.Equal(-0.73f, input.RightStick(PlayerIndex.One).Y, 2);
                    // Only the trigger set on pad 1 reads 0.5; its other trigger stays at 0.
                    Assert.Equal(0.5f, input.RightTrigger(PlayerIndex.Two), 2);
                    Assert.Equal(0f, input.LeftTrigger(PlayerIndex.Two));
                });
            });
        }

        [Fact]
        public void VibrationReachesThePadForItsTimeThenStops()
        {
            GameDriver.Run(2, game =>
            {
                ControllerManager input = new ControllerManager();
                input.SetVibration(PlayerIndex.Two, 0.25f, 1f, 100);
                // Seven 16 ms frames span 112 ms, more than the 100 asked for, yet the pad still
                // rumbles on the seventh; it is off only after the eighth.
                for (int frame = 0; frame < 7; frame++)
                {
                    Frame(input, () => { });
                    Assert.Equal(0.25f, game.Pads.Rumble(1).X, 3);
                    Assert.Equal(1f, game.Pads.Rumble(1).Y, 3);
                    Assert.Equal(Vector2.Zero, game.Pads.Rumble(0));
                }
                Frame(input, () => { });
                Assert.Equal(Vector2.Zero, game.Pads.Rumble(1));

                // A negative strength comes out on the pad as 0, while the other motor gets its
                // 0.5.
                input.SetVibration(0, -1f, 0.5f, 16);
                Frame(input, () => { });
                Assert.Equal(0.5f, game.Pads.Rumble(0).Y, 3);
                Assert.Equal(0f, game.Pads.Rumble(0).X);
            });
        }

        [Fact]
        public void KeysArePressedThenHeldThroughSdlKeyEvents()
        {
            GameDriver.Run(1, game =>
            {
                ControllerManager input = new ControllerManager();
                PushKey('a', true);
                // The step pumps SDL's queue into MonoGame's keyboard state before the frame reads
                // it.
                game.Step(16);
                Frame(input, () => Assert.True(input.KeyPressed(Keys.A) && !input.KeyHeld(Keys.A) && !input.KeyPressed(Keys.B)));
                Frame(input, () => Assert.True(input.KeyHeld(Keys.A) && !input.KeyPressed(Keys.A)));
                PushKey('a', false);
                game.Step(16);
                Frame(input, () => Assert.False(input.KeyHeld(Keys.A) || input.KeyPressed(Keys.A)));
            });
        }

        [Fact]
        public void CallsOutOfOrderOrForAPlayerPastFourThrow()
        {
            GameDriver.Run(1, game =>
            {
                ControllerManager input = new ControllerManager();
                // Before InputBegin, queries and InputEnd itself throw InvalidOperationException.
                Assert.Throws<InvalidOperationException>(() => input.ButtonPressed(Buttons.A));
                Assert.Throws<InvalidOperationException>(() => input.ButtonHeld(Buttons.A, 0));
                Assert.Throws<InvalidOperationException>(() => input.KeyPressed(Keys.A));
                Assert.Throws<InvalidOperationException>(() => input.InputEnd());

                input.InputBegin(16);
                Assert.Throws<InvalidOperationException>(() => input.InputBegin(16));
                // Player indexes run from 0 to 3. Both 4 and -1 throw InvalidOperationException,
                // not an argument exception, for buttons, sticks, triggers, connection checks and
                // vibration alike.
                Assert.Throws<InvalidOperationException>(() => input.ButtonPressed(Buttons.A, 4));
                Assert.Throws<InvalidOperationException>(() => input.ButtonHeld(Buttons.A, -1));
                Assert.Throws<InvalidOperationException>(() => input.LeftStickDirection(4, Direction.Up, 0.3f));
                Assert.Throws<InvalidOperationException>(() => input.LeftStick(4));
                Assert.Throws<InvalidOperationException>(() => input.LeftTrigger(4));
                Assert.Throws<InvalidOperationException>(() => input.ControllerConnected(4));
                Assert.Throws<InvalidOperationException>(() => input.SetVibration(4, 1f, 1f, 100));
                input.InputEnd();
            });
        }
    }
}
