// Starts the mod as SHVDN does (the host loop creates EPR.MainController), each test in a fresh game
// and a fresh working folder (where the mod keeps scripts\EvolvedPoliceResponseSettings.ini).
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GTA;
using GTA.UI;
using Xunit;
using Screen = GTA.UI.Screen;

namespace EPR.Tests
{
    class Host
    {
        public readonly ScriptDomain Domain = new ScriptDomain();

        // A new folder to start from; a later Host may start from the same one with Folder.
        public Host(string folder = null, Action scene = null)
        {
            Folder = folder ?? Path.Combine(Path.GetTempPath(), "epr-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            // The mod finds scripts\EvolvedPoliceResponseSettings.ini relative to the current
            // directory, which is process-wide.
            Environment.CurrentDirectory = Folder;
            // The scene is built before the mod starts, so its entities exist from the mod's first
            // tick.
            scene?.Invoke();
            Domain.Start(typeof(MainController).Assembly);
        }

        public string Folder { get; }
        public string SettingsFile => Path.Combine(Folder, "scripts\\EvolvedPoliceResponseSettings.ini");
        /// <summary>
        /// Single throws unless exactly one script was loaded.
        /// </summary>
        public MainController Controller => (MainController)Domain.Scripts.Single();

        public void Frames(int count) => Domain.RunFrames(count);

        /// <summary>
        /// This matches the raw text, colour codes included.
        /// </summary>
        public bool Shown(string text) => Notification.Shown.Any(m => m.Contains(text));

        public bool OnScreen(string text) => Screen.Lines.Any(l => l.Contains(text));

        // The game gives the stars while the cop fights the player, then the chase ends and the cop stops.
        public void Chase(Ped cop, int stars, int frames = 200)
        {
            Game.Player.WantedLevel = stars;
            cop.Task.FightAgainst(Game.Player.Character);
            Frames(frames);
            Game.Player.WantedLevel = 0;
            cop.Task.ClearAll();
        }

        // Opens the menu with F9 and goes down the named submenus with the keys.
        public void OpenMenu(params string[] submenus)
        {
            Domain.PressKey(Keys.F9);
            foreach (string submenu in submenus)
            {
                Activate(submenu + " >");
            }
        }

        // Selects the item whose line starts with the title (Up/Down) and presses the key on it.
        public void Press(string title, Keys key)
        {
            // The first two screen lines are skipped as the header. The item list ends at the
            // first line that is neither marked "> " nor indented.
            string[] items = Screen.Lines.Skip(2).TakeWhile(l => l.StartsWith("> ") || l.StartsWith("  ")).ToArray();
            // The title is matched as a prefix, so "Evasion Time" finds "Evasion Time <1/10>". The
            // first match wins.
            int target = Array.FindIndex(items, l => l.Substring(2).StartsWith(title));
            Assert.True(target >= 0, "no item " + title + " in " + string.Join(" | ", Screen.Lines));
            int selected = Array.FindIndex(items, l => l.StartsWith("> "));
            for (; selected < target; selected++)
            {
                Domain.PressKey(Keys.Down);
            }
            for (; selected > target; selected--)
            {
                Domain.PressKey(Keys.Up);
            }
            Domain.PressKey(key);
        }

        public void Activate(string title) => Press(title, Keys.Enter);

        // The line of the item, e.g. "Recognition Meter <5/10>".
        public string Item(string title) => Screen.Lines.Select(l => l.Substring(Math.Min(2, l.Length))).First(l => l.StartsWith(title));
    }
}
