// Stand-in for XNA 4.0's Microsoft.Xna.Framework.GamerServices (Xbox Live: billing, sign-in and
// the system's on-screen keyboard), which MonoGame does not have. Nothing is bought and nobody
// signs in here: the game always runs as the trial. The keyboard reads a line from standard input.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        // Unpaid: the marketplace stand-in never sells the game.
        static bool isTrialMode = true;
        static readonly Queue<Action> pendingCallbacks = new Queue<Action>();

        public static bool IsTrialMode { get { return isTrialMode; } }

        // No system overlay is ever shown.
        public static bool IsVisible { get { return false; } }

        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
        }

        /// <summary>
        /// Asks for a line of text on standard input; an empty line or the end of input cancels,
        /// and EndShowKeyboardInput then returns null.
        /// </summary>
        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title, string description, string defaultText, AsyncCallback callback, object state)
        {
            Console.WriteLine(title + ": " + description + " [" + defaultText + "]");
            string text = Console.ReadLine();
            IAsyncResult result = new CompletedResult(state, string.IsNullOrEmpty(text) ? null : text);
            if (callback != null)
                callback(result);
            return result;
        }

        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            return (string)((CompletedResult)result).Value;
        }

        // Callbacks of the system dialogs complete on the game's thread, in the next update.
        internal static void Post(Action callback)
        {
            lock (pendingCallbacks)
                pendingCallbacks.Enqueue(callback);
        }

        internal static void RunPending()
        {
            while (true)
            {
                Action callback;
                lock (pendingCallbacks)
                {
                    if (pendingCallbacks.Count == 0)
                        return;
                    callback = pendingCallbacks.Dequeue();
                }
                callback();
            }
        }
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get { return false; } }
    }

    public class SignedInGamer
    {
        public PlayerIndex PlayerIndex { get; private set; }
        public string Gamertag { get; private set; }
        public GamerPrivileges Privileges { get { return new GamerPrivileges(); } }
    }

    public static class Gamer
    {
        // Nobody signs in here.
        public static IEnumerable<SignedInGamer> SignedInGamers { get { return new SignedInGamer[0]; } }
    }

    /// <summary>
    /// The component that runs the services each frame: here it completes the dialogs' callbacks.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }

        public override void Update(GameTime gameTime)
        {
            Guide.RunPending();
        }
    }
}
