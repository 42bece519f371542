using System;
using System.Reflection;
using GravityMatch.PadLauncher;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

// one game window at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GravityMatch.Tests
{
    /// <summary>
    /// One Game1, as Program starts it, with virtual pads, stepped frame by frame with chosen times.
    /// </summary>
    public class GameDriver : Game1
    {
        private TimeSpan total;

        public GameDriver(int pads)
        {
            Pads = new VirtualPads(pads);
            RunOneFrame();
        }

        public VirtualPads Pads { get; private set; }

        /// <summary>
        /// Runs frames of the given length: SDL's events (pads plugged, keys), Update, and Draw when asked.
        /// </summary>
        public void Step(int milliseconds, int frames = 1, bool draw = false)
        {
            for (int i = 0; i < frames; i++)
            {
                object platform = typeof(Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this);
                platform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(platform, null);
                total += TimeSpan.FromMilliseconds(milliseconds);
                GameTime time = new GameTime(total, TimeSpan.FromMilliseconds(milliseconds));
                Update(time);
                if (draw)
                {
                    Draw(time);
                }
            }
        }

        /// <summary>
        /// Presses a button for one frame and lets it go.
        /// </summary>
        public void Press(int pad, Buttons button)
        {
            Pads.SetButton(pad, button, true);
            Step(16);
            Pads.SetButton(pad, button, false);
            Step(16);
        }

        /// <summary>
        /// Reads a private field of the game or of one of its parts.
        /// </summary>
        public static T Field<T>(object owner, string name)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
                if (field != null)
                {
                    return (T)field.GetValue(owner);
                }
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }
    }
}
