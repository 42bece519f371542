// Pad stand-in launcher: runs GravArena's Game1 with virtual pads (VirtualPads.cs) that are driven by
// lines read from standard input while the game runs, for machines without Xbox 360 pads:
//   dotnet run --project stubs/PadLauncher -- [pads, 1 to 4]
// Lines (pads count from 1):
//   1 press A             down for two frames, then up (any Buttons name: A, B, X, Y, Start, Back,
//                         DPadUp, DPadDown, DPadLeft, DPadRight, LeftShoulder, RightShoulder, LeftTrigger, ...)
//   1 hold RightTrigger   down until released
//   1 release RightTrigger
//   2 stick 0 1           left stick to x, y (-1 to 1, up positive); "rstick" for the right one
//   1 unplug / 1 plug     pull the pad out, put it back
//   1 signin Name         sign a gamer in on the pad (sign-in stand-in); "1 signout" signs out
// Vibration the game sends a pad is printed as "pad 1 rumble low high".
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace GravityMatch.PadLauncher
{
    /// <summary>
    /// Applies the lines read from standard input to the pads, on the game's own thread.
    /// </summary>
    public class PadConsole : GameComponent
    {
        private readonly VirtualPads pads;
        private readonly ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
        private readonly List<KeyValuePair<int, Buttons>> pressed = new List<KeyValuePair<int, Buttons>>();
        private readonly Vector2[] rumble = new Vector2[4];
        private int frame;

        public PadConsole(Game game, VirtualPads pads)
            : base(game)
        {
            this.pads = pads;
        }

        /// <summary>
        /// Queues a line to apply on the next update.
        /// </summary>
        public void Enqueue(string line)
        {
            lines.Enqueue(line);
        }

        public override void Update(GameTime gameTime)
        {
            frame++;
            // presses last two frames, so that the game sees the button go down and up
            bool released = pressed.Count > 0 && frame % 2 == 0;
            if (frame % 2 == 0)
            {
                foreach (KeyValuePair<int, Buttons> press in pressed)
                {
                    pads.SetButton(press.Key, press.Value, false);
                }
                pressed.Clear();
            }
            // one line a frame, none while a press is down or just let go: a slow frame must not merge lines
            string line;
            if (pressed.Count == 0 && !released && lines.TryDequeue(out line))
            {
                try
                {
                    Apply(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("pad stand-in: '" + line + "': " + e.Message);
                }
            }
            for (int pad = 0; pad < rumble.Length; pad++)
            {
                if (pads.Rumble(pad) != rumble[pad])
                {
                    rumble[pad] = pads.Rumble(pad);
                    Console.WriteLine("pad " + (pad + 1) + " rumble " + rumble[pad].X.ToString("0.00") + " " + rumble[pad].Y.ToString("0.00"));
                }
            }
            base.Update(gameTime);
        }

        private void Apply(string[] words)
        {
            if (words.Length < 2)
            {
                return;
            }
            int pad = int.Parse(words[0]) - 1;
            switch (words[1])
            {
                case "press":
                    pads.SetButton(pad, Enum.Parse<Buttons>(words[2]), true);
                    pressed.Add(new KeyValuePair<int, Buttons>(pad, Enum.Parse<Buttons>(words[2])));
                    break;
                case "hold":
                    pads.SetButton(pad, Enum.Parse<Buttons>(words[2]), true);
                    break;
                case "release":
                    pads.SetButton(pad, Enum.Parse<Buttons>(words[2]), false);
                    break;
                case "stick":
                case "rstick":
                    pads.SetStick(pad, words[1] == "stick" ? 0 : 1, float.Parse(words[2]), float.Parse(words[3]));
                    break;
                case "unplug":
                    pads.Unplug(pad);
                    break;
                case "plug":
                    pads.Plug(pad);
                    break;
                case "signin":
                    SignedInGamer.SignIn((PlayerIndex)pad, words[2]);
                    break;
                case "signout":
                    SignedInGamer.SignOut((PlayerIndex)pad);
                    break;
                default:
                    throw new ArgumentException("unknown command");
            }
        }
    }

    static class Program
    {
        static void Main(string[] args)
        {
            int count = args.Length > 0 ? int.Parse(args[0]) : 1;
            using (Game1 game = new Game1())
            {
                PadConsole console = new PadConsole(game, new VirtualPads(count));
                game.Components.Add(console);
                Thread reader = new Thread(() =>
                {
                    string line;
                    while ((line = Console.ReadLine()) != null)
                    {
                        console.Enqueue(line);
                    }
                });
                reader.IsBackground = true;
                reader.Start();
                game.Run();
            }
        }
    }
}
