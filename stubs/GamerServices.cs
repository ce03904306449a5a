// Stand-in for XNA's GamerServices (Xbox LIVE trial, marketplace and message boxes), a billing
// and sign-in service that is not rebuilt here. It always answers unpaid: the game stays in
// trial mode, the marketplace refuses, and message boxes are written to standard output.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

[assembly: InternalsVisibleTo("Meep_2.Tests")]

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon { Warning }

    public static class Guide
    {
        /// <summary>True: nothing here can buy the game. Only a test may set it.</summary>
        public static bool IsTrialMode { get; internal set; } = true;

        public static bool IsVisible { get { return false; } }

        public static void ShowMarketplace(PlayerIndex player)
        {
            throw new InvalidOperationException("The marketplace is not available to this profile.");
        }

        public static IAsyncResult BeginShowMessageBox(PlayerIndex player, string title, string text, IEnumerable<string> buttons,
            int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            Console.WriteLine(title + ": " + text);
            TaskCompletionSource<int?> box = new TaskCompletionSource<int?>(state);
            box.SetResult(focusButton);
            if (callback != null) callback(box.Task);
            return box.Task;
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return ((Task<int?>)result).Result;
        }
    }
}
