using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using GravityMatch.PadLauncher;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

// one game window at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GravityMatch.Tests
{
    /// <summary>
    /// Runs test bodies on one long-lived thread: MonoGame binds its GL context, and its UI-thread checks, to the
    /// first thread that uses it, while xunit moves from thread to thread between test classes.
    /// </summary>
    internal static class GraphicsThread
    {
        /// <summary>
        /// The thread started below is the only consumer, so bodies run one after another on that
        /// same thread.
        /// </summary>
        static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();

        static GraphicsThread()
        {
            // A background thread, so the test host can exit while it waits for work.
            new Thread(() =>
            {
                foreach (Action action in work.GetConsumingEnumerable())
                {
                    action();
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>Runs the body on the graphics thread, waits for it and rethrows its failure.</summary>
        public static void Run(Action body)
        {
            // The failure is captured on the graphics thread and rethrown on the caller's thread
            // with its original stack trace.
            ExceptionDispatchInfo failure = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try
                    {
                        body();
                    }
                    catch (Exception e)
                    {
                        failure = ExceptionDispatchInfo.Capture(e);
                    }
                    // a disposed Game closes OpenAL but leaves MonoGame's sound marked as started: let the next one start it,
                    // once its sound effects are finalized (later, they would delete the next device's buffers of their numbers).
                    // Its cues' instances go too: MonoGame counts them against its 256 sources until their AudioEngine updates
                    // again, which a disposed game's never does (then no cue would get a wave); finalized later, they would
                    // stop the next device's sources of their numbers
                    Game1.sound = null;
                    ((IList)typeof(SoundEffect).Assembly.GetType("Microsoft.Xna.Framework.Audio.SoundEffectInstancePool")
                        .GetField("_playingInstances", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
                    // Collecting queues the old game's finalizers, and waiting runs them. Both
                    // must finish before the sound state is reset below.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    typeof(SoundEffect).GetField("_systemState", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
                    done.Set();
                });
                // The caller waits for the clean-up too, not only for the body.
                done.Wait();
            }
            // This is null when the body finished without throwing.
            failure?.Throw();
        }
    }

    /// <summary>
    /// One Game1, as Program starts it, with virtual pads, stepped frame by frame with chosen times.
    /// </summary>
    public class GameDriver : Game1
    {
        private TimeSpan total;

        /// <summary>
        /// Game1's constructor runs before this body, so MonoGame has started SDL by the time the
        /// pads attach.
        /// </summary>
        public GameDriver(int pads)
        {
            Pads = new VirtualPads(pads);
            RunOneFrame();
        }

        public VirtualPads Pads { get; private set; }

        /// <summary>
        /// The game's state and its world.
        /// </summary>
        public GameState State
        {
            // Fields are looked up by name, so renaming them in Game1 turns these getters into a
            // MissingFieldException at run time.
            get { return Field<GameState>(this, "state"); }
        }

        internal GameWorld World
        {
            get { return Field<GameWorld>(this, "gameWorld"); }
        }

        /// <summary>
        /// Runs a test body with a new game and its pads, on the graphics thread.
        /// </summary>
        public static void Run(int pads, Action<GameDriver> body)
        {
            GraphicsThread.Run(() =>
            {
                using (GameDriver game = new GameDriver(pads))
                {
                    body(game);
                }
            });
        }

        /// <summary>
        /// Runs frames of the given length: SDL's events (pads plugged, keys), Update, and Draw when asked.
        /// </summary>
        public void Step(int milliseconds, int frames = 1, bool draw = false)
        {
            for (int i = 0; i < frames; i++)
            {
                // SdlRunLoop pumps SDL's events (pads, keys). Update and Draw are then called
                // directly, so GameTime comes from here and not from a clock.
                object platform = typeof(Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this);
                platform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(platform, null);
                // Times add up across calls. For example, Step(16, 3) gives totals of 16, 32 and
                // 48 ms, each with 16 elapsed.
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
            // The button is down for one Update and up for the next, so Press takes two 16 ms
            // frames.
            Pads.SetButton(pad, button, false);
            Step(16);
        }

        /// <summary>
        /// Runs a body with the marketplace stand-in set to bought, and back to the trial after it.
        /// </summary>
        public static void Bought(Action body)
        {
            Guide.SetBought(true);
            try
            {
                body();
            }
            finally
            {
                // The reset sits in finally, so a failing body doesn't leave later tests with
                // bought set.
                Guide.SetBought(false);
            }
        }

        /// <summary>
        /// Reads a private field of the game or of one of its parts.
        /// </summary>
        public static T Field<T>(object owner, string name)
        {
            // GetField doesn't return private fields declared on a base type, so the search walks
            // up the chain, for example from GameDriver to Game1.
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
                if (field != null)
                {
                    return (T)field.GetValue(owner);
                }
            }
            // Thrown when no type in the chain declares the name.
            throw new MissingFieldException(owner.GetType().Name, name);
        }
    }
}
