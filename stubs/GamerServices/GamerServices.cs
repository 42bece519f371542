// Stand-in for XNA 4.0's Microsoft.Xna.Framework.GamerServices: Xbox Live sign-in and the marketplace.
// Not the real service, only the members GravArena calls. The marketplace always answers
// "trial, not bought"; only a test's own call (internal, see InternalsVisibleTo) may say otherwise.
// Nobody is signed in until SignedInGamer.SignIn is called for a pad; the SignedIn and SignedOut
// events are raised from GamerServicesComponent.Update, on the game's own thread, as on the Xbox.
using System;
using System.Collections.Concurrent;
using System.IO;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The system guide and the marketplace state.
    /// </summary>
    public static class Guide
    {
        private static bool bought;

        /// <summary>
        /// True while the game has not been bought: always, unless a test has said otherwise.
        /// </summary>
        public static bool IsTrialMode
        {
            get { return !bought; }
        }

        /// <summary>
        /// The guide overlay is never shown by the stand-in.
        /// </summary>
        public static bool IsVisible
        {
            // Always false in this stub, unlike XNA, where it is true while the Guide overlay is
            // open.
            get { return false; }
        }

        /// <summary>
        /// For tests only: marks the game as bought (or back to trial).
        /// </summary>
        internal static void SetBought(bool value)
        {
            bought = value;
        }
    }

    /// <summary>
    /// Pumps the sign-in and sign-out requests, raising SignedInGamer's events.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }

        public override void Update(GameTime gameTime)
        {
            SignedInGamer.RaisePending();
            base.Update(gameTime);
        }
    }

    /// <summary>
    /// A gamer signed in on one pad.
    /// </summary>
    public class SignedInGamer
    {
        private static readonly ConcurrentQueue<Tuple<SignedInGamer, bool>> pending = new ConcurrentQueue<Tuple<SignedInGamer, bool>>();
        private static readonly SignedInGamer[] signedIn = new SignedInGamer[4];

        public static event EventHandler<SignedInEventArgs> SignedIn;
        public static event EventHandler<SignedOutEventArgs> SignedOut;

        private SignedInGamer(PlayerIndex playerIndex, string gamertag)
        {
            PlayerIndex = playerIndex;
            Gamertag = gamertag;
        }

        public PlayerIndex PlayerIndex { get; private set; }

        public string Gamertag { get; private set; }

        public GamerProfile GetProfile()
        {
            // Returns an empty profile without any lookup, unlike XNA, which reads the signed-in
            // gamer's profile.
            return new GamerProfile();
        }

        /// <summary>
        /// Signs a gamer in on a pad; the SignedIn event follows on the next update.
        /// </summary>
        public static void SignIn(PlayerIndex playerIndex, string gamertag)
        {
            pending.Enqueue(Tuple.Create(new SignedInGamer(playerIndex, gamertag), true));
        }

        /// <summary>
        /// Signs out the gamer on a pad; the SignedOut event follows on the next update.
        /// </summary>
        public static void SignOut(PlayerIndex playerIndex)
        {
            pending.Enqueue(Tuple.Create(new SignedInGamer(playerIndex, null), false));
        }

        internal static void RaisePending()
        {
            Tuple<SignedInGamer, bool> request;
            while (pending.TryDequeue(out request))
            {
                int i = (int)request.Item1.PlayerIndex;
                SignedInGamer previous = signedIn[i];
                if (previous != null)
                {
                    signedIn[i] = null;
                    if (SignedOut != null)
                    {
                        SignedOut(null, new SignedOutEventArgs(previous));
                    }
                }
                if (request.Item2)
                {
                    signedIn[i] = request.Item1;
                    if (SignedIn != null)
                    {
                        SignedIn(null, new SignedInEventArgs(request.Item1));
                    }
                }
            }
        }
    }

    /// <summary>
    /// A gamer's profile: only the gamer picture, a plain placeholder image.
    /// </summary>
    public class GamerProfile : IDisposable
    {
        public Stream GetGamerPicture()
        {
            return typeof(GamerProfile).Assembly.GetManifestResourceStream("gamerpicture.png");
        }

        /// <summary>
        /// The stand-in's profile holds nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class SignedInEventArgs : EventArgs
    {
        public SignedInEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }

        public SignedInGamer Gamer { get; private set; }
    }

    public class SignedOutEventArgs : EventArgs
    {
        public SignedOutEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }

        public SignedInGamer Gamer { get; private set; }
    }
}
