// Stand-in for ScriptHookVDotNet v3 (GTA V): the game's notification feed and screen, kept as text.
using System;
using System.Collections.Generic;

namespace GTA.UI
{
    public enum NotificationIcon { Call911, Franklin, Trevor, Michael, FranklinSocial, TrevorSocial, MichaelSocial }

    public enum Font { ChaletLondon, HouseScript, Monospace, ChaletComprimeCologne = 4, Pricedown = 7 }

    public enum Alignment { Center, Left, Right }

    public static class Notification
    {
        static readonly List<string> shown = new List<string>();

        // Every message shown since the game started, in order.
        public static IReadOnlyList<string> Shown => shown;

        public static int Show(string message, bool blinking = false)
        {
            shown.Add(message);
            Console.WriteLine("[notification] " + message);
            return shown.Count;
        }

        public static int Show(NotificationIcon icon, string sender, string subject, string message, bool fadeIn = false, bool blinking = false)
        {
            shown.Add(message);
            Console.WriteLine("[notification] " + sender + " | " + subject + " | " + message);
            return shown.Count;
        }

        internal static void Reset() => shown.Clear();
    }

    // The game's renderer is not rebuilt: what is drawn in a frame is kept as lines of text.
    public static class Screen
    {
        static List<string> drawing = new List<string>();

        // The lines drawn in the last frame.
        public static IReadOnlyList<string> Lines { get; private set; } = new List<string>();

        public static void Draw(string line) => drawing.Add(line);

        internal static void EndFrame()
        {
            Lines = drawing;
            drawing = new List<string>();
        }

        internal static void Reset()
        {
            drawing = new List<string>();
            Lines = new List<string>();
        }
    }
}
