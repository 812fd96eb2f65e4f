// Stand-in for LemonUI (SHVDN3): the timer bars of the HUD (bottom right in the game).
// The game's renderer is replaced by text lines: one line per bar.
using System.Collections.Generic;
using System.Drawing;
using GTA.UI;

namespace LemonUI.TimerBars
{
    public class TimerBar
    {
        public TimerBar(string title, string info)
        {
            Title = title;
            Info = info;
        }

        public string Title { get; set; }
        public string Info { get; set; }
        public Color InfoColor { get; set; } = Color.White;
        public float InfoScale { get; set; } = 0.5f;
        public GTA.UI.Font InfoFont { get; set; } = GTA.UI.Font.ChaletLondon;
    }

    public class TimerBarCollection
    {
        readonly List<TimerBar> bars = new List<TimerBar>();

        // A bar already in the collection is not added twice.
        public void Add(TimerBar bar)
        {
            if (!bars.Contains(bar))
            {
                bars.Add(bar);
            }
        }

        public void Remove(TimerBar bar) => bars.Remove(bar);

        public bool Contains(TimerBar bar) => bars.Contains(bar);

        // Draws one line per bar, in the order they were added: title and info.
        public void Process()
        {
            foreach (TimerBar bar in bars)
            {
                // Info color, scale and font are not drawn here, unlike LemonUI.
                Screen.Draw(((bar.Title ?? "") + " " + (bar.Info ?? "")).Trim());
            }
        }
    }
}
