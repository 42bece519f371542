/*
 * Tracks the keyboard and four gamepads one frame at a time, keeping a current and a previous
 * snapshot of each so queries can tell a fresh press from a hold. Each frame must call InputBegin,
 * then run queries, then call InputEnd. InputBegin reads new current states and drives any timed
 * vibration. InputEnd copies current into previous. The isActive flag enforces this order, and the
 * edge-based queries throw outside it. Button, key and stick queries come in per-player forms
 * indexed 0 to 3, and in any-player forms that loop over all four. Vibration requests are stored
 * per player and only reach the hardware inside InputBegin.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Valvilix.SelveTro.TelriDex
{
    public class ControllerManager
    {
        public enum StickDirection
        {
            Left,
            Right,
            Up,
            Down,
        }
        /// <summary>
        /// Keyboard snapshot for the frame in progress, compared against key_previousState for
        /// press and hold detection.
        /// </summary>
        private KeyboardState key_currentState;
        private KeyboardState key_previousState;

        /// <summary>
        /// Arrays of length 4 where slot i belongs to player i; every per-player array in this
        /// class shares that indexing.
        /// </summary>
        private GamePadState[] gp_currentState;
        private GamePadState[] gp_previousState;
        /// <summary>
        /// Stored vibration strengths and remaining milliseconds per player, written by
        /// SetVibration and consumed by InputBegin.
        /// </summary>
        private float[] gp_vibrationValueHigh;
        private float[] gp_vibrationValueLow;
        private int[] gp_vibrationTimer;

        /// <summary>
        /// True only between InputBegin and InputEnd; it gates the edge queries and prevents a
        /// second InputBegin before InputEnd.
        /// </summary>
        private bool isActive;

        /// <summary>
        /// Previous is filled with the same snapshot as current, and InputBegin replaces only
        /// current. So anything already down at construction reads as held, not pressed, on the
        /// first frame. The vibration arrays start at zero, so no pad vibrates until SetVibration
        /// is called.
        /// </summary>
        public ControllerManager()
        {
            isActive = false;
            key_currentState = Keyboard.GetState();
            key_previousState = key_currentState;
            gp_currentState = new GamePadState[4];
            gp_previousState = new GamePadState[4];
            gp_currentState[0] = GamePad.GetState(PlayerIndex.One);
            gp_currentState[1] = GamePad.GetState(PlayerIndex.Two);
            gp_currentState[2] = GamePad.GetState(PlayerIndex.Three);
            gp_currentState[3] = GamePad.GetState(PlayerIndex.Four);
            gp_previousState[0] = gp_currentState[0];
            gp_previousState[1] = gp_currentState[1];
            gp_previousState[2] = gp_currentState[2];
            gp_previousState[3] = gp_currentState[3];
            gp_vibrationTimer = new int[4];
            gp_vibrationValueHigh = new float[4];
            gp_vibrationValueLow = new float[4];
        }

        public bool ButtonPressed(Buttons Button, PlayerIndex PlayerIndex)
        {
            // Casting the enum to its underlying value maps PlayerIndex.One to slot 0 and
            // PlayerIndex.Four to slot 3.
            return ButtonPressed(Button, (int)PlayerIndex);
        }

        /// <summary>
        /// A press is an edge: up in the previous snapshot and down in the current one. When
        /// InputBegin and InputEnd run every frame, a push reports true for one frame and then
        /// ButtonHeld takes over.
        /// </summary>
        public bool ButtonPressed(Buttons Button, int PlayerIndex)
        {
            if (!isActive)
            {
                throw new InvalidOperationException("UpdateBegin() has not been called.");
            }
            // Rejects indexes outside 0 to 3 before touching the four-slot arrays.
            if (PlayerIndex < 0 || PlayerIndex > 3)
            {
                throw new InvalidOperationException("Player index cannot be less than 0 or more than 4");
            }
            else if (gp_previousState[PlayerIndex].IsButtonUp(Button) && gp_currentState[PlayerIndex].IsButtonDown(Button))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True if any of the four players pressed the button this frame, stopping at the first
        /// match. Outside InputBegin/InputEnd the first per-player call throws.
        /// </summary>
        public bool ButtonPressed(Buttons button)
        {
            for (int i = 0; i < 4; i++)
            {
                if (ButtonPressed(button, i))
                {
                    return true;
                }
            }
            return false;
        }

        public bool ButtonHeld(Buttons button, PlayerIndex PlayerIndex)
        {
            return ButtonHeld(button, (int)PlayerIndex);
        }

        /// <summary>
        /// Held requires the button to be down in both snapshots. It is false on the frame of the
        /// initial press and true from the next frame for as long as the button stays down.
        /// </summary>
        public bool ButtonHeld(Buttons button, int PlayerIndex)
        {
            if (!isActive)
            {
                throw new InvalidOperationException("UpdateBegin() has not been called.");
            }
            if (PlayerIndex < 0 || PlayerIndex > 3)
            {
                throw new InvalidOperationException("Player index cannot be less than 0 or more than 4");
            }
            else if (gp_previousState[PlayerIndex].IsButtonDown(button) && gp_currentState[PlayerIndex].IsButtonDown(button))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Any-player form with the same short-circuit and exception behavior as
        /// ButtonPressed(Buttons).
        /// </summary>
        public bool ButtonHeld(Buttons button)
        {
            for (int i = 0; i < 4; i++)
            {
                if (ButtonHeld(button, i))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True if any player's left stick points in the given direction under the same tolerance
        /// rule as the per-player overload.
        /// </summary>
        public bool LeftStickDirection(StickDirection direciton, float tolerance)
        {
            for (int i = 0; i < 4; i++)
            {
                if (LeftStickDirection(i, direciton, tolerance))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads only the current snapshot, so no previous-frame comparison is involved. A
        /// direction matches when the main axis reaches the tolerance and the cross axis stays
        /// strictly inside it, which rejects diagonals. With tolerance 0.5, X 0.7 and Y 0.2 reports
        /// Right, while X 0.7 and Y 0.6 matches no direction.
        /// </summary>
        public bool LeftStickDirection(int PlayerIndex, StickDirection direction, float tolerance)
        {
            if (PlayerIndex < 0 || PlayerIndex > 3)
            {
                throw new InvalidOperationException("Player index cannot be less than 0 or more than 4");
            }
            else
            {
                switch (direction)
                {
                    case StickDirection.Right:
                        // The main axis uses >= but the cross axis uses strict < and >. With a
                        // tolerance of 0 the cross-axis test can never pass, so no direction
                        // matches.
                        if (gp_currentState[PlayerIndex].ThumbSticks.Left.X >= tolerance && gp_currentState[PlayerIndex].ThumbSticks.Left.Y < tolerance && gp_currentState[PlayerIndex].ThumbSticks.Left.Y > -tolerance)
                        {
                            return true;
                        }
                        break;
                    case StickDirection.Left:
                        if (gp_currentState[PlayerIndex].ThumbSticks.Left.X <= -tolerance && gp_currentState[PlayerIndex].ThumbSticks.Left.Y < tolerance && gp_currentState[PlayerIndex].ThumbSticks.Left.Y > -tolerance)
                        {
                            return true;
                        }
                        break;
                    case StickDirection.Up:
                        if (gp_currentState[PlayerIndex].ThumbSticks.Left.Y >= tolerance && gp_currentState[PlayerIndex].ThumbSticks.Left.X < tolerance && gp_currentState[PlayerIndex].ThumbSticks.Left.X > -tolerance)
                        {
                            return true;
                        }
                        break;
                    case StickDirection.Down:
                        if (gp_currentState[PlayerIndex].ThumbSticks.Left.Y <= -tolerance && gp_currentState[PlayerIndex].ThumbSticks.Left.X < tolerance && gp_currentState[PlayerIndex].ThumbSticks.Left.X > -tolerance)
                        {
                            return true;
                        }
                        break;
                    // Reached only for values outside the four named members, such as a cast
                    // integer.
                    default:
                        return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Right-stick counterpart of the any-player left stick check.
        /// </summary>
        public bool RightStickDirection(StickDirection direciton, float tolerance)
        {
            for (int i = 0; i < 4; i++)
            {
                if (RightStickDirection(i, direciton, tolerance))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Applies the LeftStickDirection rule to ThumbSticks.Right. With tolerance 0.3, X -0.1 and
        /// Y -0.9 reports Down because Y &lt;= -0.3 and X lies strictly between -0.3 and 0.3.
        /// </summary>
        public bool RightStickDirection(int PlayerIndex, StickDirection direction, float tolerance)
        {
            if (PlayerIndex < 0 || PlayerIndex > 3)
            {
                throw new InvalidOperationException("Player index cannot be less than 0 or more than 4");
            }
            else
            {
                switch (direction)
                {
                    case StickDirection.Right:
                        if (gp_currentState[PlayerIndex].ThumbSticks.Right.X >= tolerance && gp_currentState[PlayerIndex].ThumbSticks.Right.Y < tolerance && gp_currentState[PlayerIndex].ThumbSticks.Right.Y > -tolerance)
                        {
                            return true;
                        }
                        break;
                    case StickDirection.Left:
                        if (gp_currentState[PlayerIndex].ThumbSticks.Right.X <= -tolerance && gp_currentState[PlayerIndex].ThumbSticks.Right.Y < tolerance && gp_currentState[PlayerIndex].ThumbSticks.Right.Y > -tolerance)
                        {
                            return true;
                        }
                        break;
                    case StickDirection.Up:
                        if (gp_currentState[PlayerIndex].ThumbSticks.Right.Y >= tolerance && gp_currentState[PlayerIndex].ThumbSticks.Right.X < tolerance && gp_currentState[PlayerIndex].ThumbSticks.Right.X > -tolerance)
                        {
                            return true;
                        }
                        break;
                    case StickDirection.Down:
                        if (gp_currentState[PlayerIndex].ThumbSticks.Right.Y <= -tolerance && gp_currentState[PlayerIndex].ThumbSticks.Right.X < tolerance && gp_currentState[PlayerIndex].ThumbSticks.Right.X > -tolerance)
                        {
                            return true;
                        }
                        break;
                    default:
                        return false;
                }
            }
            return false;
        }

        public Vector2 LeftStick(PlayerIndex PlayerIndex)
        {
            return LeftStick((int)PlayerIndex);
        }

        /// <summary>
        /// Returns the raw stick vector from the current snapshot with no tolerance applied.
        /// </summary>
        public Vector2 LeftStick(int PlayerIndex)
        {
            if (PlayerIndex < 0 || PlayerIndex > 3)
            {
                throw new InvalidOperationException("Player index cannot be less than 0 or more than 4");
            }
            else
            {
                return gp_currentState[PlayerIndex].ThumbSticks.Left;
            }
        }

        public Vector2 RightStick(PlayerIndex PlayerIndex)
        {
            return RightStick((int)PlayerIndex);
        }

        public Vector2 RightStick(int PlayerIndex)
        {
            if (PlayerIndex < 0 || PlayerIndex > 3)
            {
                throw new InvalidOperationException("Player index cannot be less than 0 or more than 4");
            }
            else
            {
                return gp_currentState[PlayerIndex].ThumbSticks.Right;
            }
        }

        public float LeftTrigger(PlayerIndex PlayerIndex)
        {
            return LeftTrigger((int)PlayerIndex);
        }

        /// <summary>
        /// Returns the left trigger value from the current snapshot; triggers have no
        /// previous-frame comparison.
        /// </summary>
        public float LeftTrigger(int PlayerIndex)
        {
            if (PlayerIndex < 0 || PlayerIndex > 3)
            {
                throw new InvalidOperationException("Player index cannot be less than 0 or more than 4");
            }
            else
            {
                return gp_currentState[PlayerIndex].Triggers.Left;
            }
        }

        public float RightTrigger(PlayerIndex PlayerIndex)
        {
            return RightTrigger((int)PlayerIndex);
        }

        /// <summary>
        /// Indexes gp_currentState directly, so an index outside 0 to 3 raises the array's
        /// IndexOutOfRangeException.
        /// </summary>
        public float RightTrigger(int playerIndex)
        {
            return gp_currentState[playerIndex].Triggers.Right;
        }

        /// <summary>
        /// The enum is cast and used as the array index directly.
        /// </summary>
        public bool ControllerConnected(PlayerIndex PlayerIndex)
        {
            return gp_currentState[(int)PlayerIndex].IsConnected;
        }

        /// <summary>
        /// Reports the connection state as of the last InputBegin, or as of construction if none
        /// has run.
        /// </summary>
        public bool ControllerConnected(int PlayerIndex)
        {
            if (PlayerIndex < 0 || PlayerIndex > 3)
            {
                throw new InvalidOperationException("Player index cannot be less than 0 or more than 4");
            }
            else
            {
                return gp_currentState[PlayerIndex].IsConnected;
            }
        }

        /// <summary>
        /// Only records the request; the pad starts vibrating at the next InputBegin. Negative
        /// strengths clamp to 0, and larger values are stored unchanged. A Time of 0 or less makes
        /// the next InputBegin send zero. A new call replaces the earlier request rather than
        /// adding to it.
        /// </summary>
        public void SetVibration(int PlayerIndex, float LowFreq, float HighFreq, int Time)
        {
            if (PlayerIndex < 0 || PlayerIndex > 3)
            {
                throw new InvalidOperationException("Player index cannot be less than 0 or more than 4");
            }
            else
            {
                if(LowFreq < 0)
                {
                    LowFreq = 0;
                }
                if(HighFreq < 0)
                {
                    HighFreq = 0;
                }
                // Time is in the same millisecond unit that InputBegin subtracts each frame.
                gp_vibrationTimer[PlayerIndex] = Time;
                gp_vibrationValueHigh[PlayerIndex] = HighFreq;
                gp_vibrationValueLow[PlayerIndex] = LowFreq;
            }
        }

        /// <summary>
        /// Enum overload that clamps strengths the same way but has no range check of its own; an
        /// invalid value fails at the array access.
        /// </summary>
        public void SetVibration(PlayerIndex PlayerIndex, float LowFreq, float HighFreq, int Time)
        {
            int index = (int)PlayerIndex;
            if(LowFreq < 0)
            {
                LowFreq = 0;
            }
            if(HighFreq < 0)
            {
                HighFreq = 0;
            }
            gp_vibrationTimer[index] = Time;
            gp_vibrationValueHigh[index] = HighFreq;
            gp_vibrationValueLow[index] = LowFreq;
        }

        /// <summary>
        /// Key edge test: up last frame, down this frame. When InputBegin and InputEnd run every
        /// frame, it is true for one frame per keystroke.
        /// </summary>
        public bool KeyPressed(Keys Key)
        {
            if (!isActive)
            {
                throw new InvalidOperationException("UpdateBegin() has not been called.");
            }
            else if (key_previousState.IsKeyUp(Key) && key_currentState.IsKeyDown(Key))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Requires the key to be down in both snapshots, so it is false on the frame the key first
        /// goes down.
        /// </summary>
        public bool KeyHeld(Keys Key)
        {
            if (!isActive)
            {
                throw new InvalidOperationException("UpdateBegin() has not been called.");
            }
            else if (key_previousState.IsKeyDown(Key) && key_currentState.IsKeyDown(Key))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Milliseconds is subtracted from each active vibration timer. A second call before
        /// InputEnd throws before any vibration update happens.
        /// </summary>
        public void InputBegin(int Milliseconds)
        {
            if (!isActive)
            {
                key_currentState = Keyboard.GetState();
                gp_currentState[0] = GamePad.GetState(PlayerIndex.One);
                gp_currentState[1] = GamePad.GetState(PlayerIndex.Two);
                gp_currentState[2] = GamePad.GetState(PlayerIndex.Three);
                gp_currentState[3] = GamePad.GetState(PlayerIndex.Four);
                isActive = true;
            }
            else
            {
                throw new InvalidOperationException("UpdateBegin() has already been called.");
            }
            // While its timer is positive, each pad is resent its stored strengths, low value
            // first; after that it is sent zero. With Time 500 and 16 ms frames the timer runs
            // 500, 484, … 4, so the pad vibrates for 32 calls. The next call sees -12 and stops
            // it. The timer is not decremented once it is zero or less, so it stays there until
            // SetVibration replaces it.
            if(gp_vibrationTimer[0] > 0)
            {
                GamePad.SetVibration((PlayerIndex)0, gp_vibrationValueLow[0], gp_vibrationValueHigh[0]);
                gp_vibrationTimer[0] = gp_vibrationTimer[0] - Milliseconds;
            }
            else
            {
                // Zero is sent every frame while the timer is not positive, which also cancels any
                // vibration set on that pad by other GamePad.SetVibration calls.
                GamePad.SetVibration((PlayerIndex)0, 0, 0);
            }
            if (gp_vibrationTimer[1] > 0)
            {
                GamePad.SetVibration((PlayerIndex)1, gp_vibrationValueLow[1], gp_vibrationValueHigh[1]);
                gp_vibrationTimer[1] = gp_vibrationTimer[1] - Milliseconds;
            }
            else
            {
                GamePad.SetVibration((PlayerIndex)1, 0, 0);
            }
            if (gp_vibrationTimer[2] > 0)
            {
                GamePad.SetVibration((PlayerIndex)2, gp_vibrationValueLow[2], gp_vibrationValueHigh[2]);
                gp_vibrationTimer[2] = gp_vibrationTimer[2] - Milliseconds;
            }
            else
            {
                GamePad.SetVibration((PlayerIndex)2, 0, 0);
            }
            if (gp_vibrationTimer[3] > 0)
            {
                GamePad.SetVibration((PlayerIndex)3, gp_vibrationValueLow[3], gp_vibrationValueHigh[3]);
                gp_vibrationTimer[3] = gp_vibrationTimer[3] - Milliseconds;
            }
            else
            {
                GamePad.SetVibration((PlayerIndex)3, 0, 0);
            }
        }

        /// <summary>
        /// Must run after the frame's queries. Copying current into previous makes this frame's
        /// down state the baseline for the next frame's press and hold checks. Skipping it leaves
        /// isActive true, so the next InputBegin throws.
        /// </summary>
        public void InputEnd()
        {
            if (isActive)
            {
                key_previousState = key_currentState;
                gp_previousState[0] = gp_currentState[0];
                gp_previousState[1] = gp_currentState[1];
                gp_previousState[2] = gp_currentState[2];
                gp_previousState[3] = gp_currentState[3];
                isActive = false;
            }
            else
            {
                throw new InvalidOperationException("UpdateBegin() has not been called yet.");
            }
        }
    }
}
