// Stand-in for LemonUI (SHVDN3): text and rectangles placed on a 1280x720 screen.
// The game's renderer is replaced by text lines: text draws its lines, a rectangle (a background box) draws none.
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using GTA.UI;

namespace LemonUI.Elements
{
    public class ScaledText
    {
        // Rough size of the game's text at scale 1.0, in 1280x720 units.
        const float CharWidthAtScale1 = 25f;
        const float LineHeightAtScale1 = 50f;

        public ScaledText(PointF position, string text, float scale)
        {
            Position = position;
            Text = text;
            Scale = scale;
        }

        public PointF Position { get; set; }
        public string Text { get; set; }
        public float Scale { get; set; }
        public Color Color { get; set; } = Color.White;
        public GTA.UI.Font Font { get; set; } = GTA.UI.Font.ChaletLondon;
        public GTA.UI.Alignment Alignment { get; set; } = GTA.UI.Alignment.Left;
        public bool Outline { get; set; }
        public bool Shadow { get; set; }
        // The width at which the text wraps; 0 means no wrapping.
        public float WordWrap { get; set; }

        public float LineHeight => LineHeightAtScale1 * Scale;

        // An estimate from the length of each line (colour codes like ~r~ left out), the scale and WordWrap.
        public int LineCount
        {
            get
            {
                string plain = Regex.Replace(Text ?? "", "~[^~]*~", "");
                float charWidth = CharWidthAtScale1 * Scale;
                int count = 0;
                foreach (string line in plain.Split('\n'))
                {
                    if (WordWrap > 0 && charWidth > 0)
                    {
                        count += Math.Max(1, (int)Math.Ceiling(line.Length * charWidth / WordWrap));
                    }
                    else
                    {
                        count += 1;
                    }
                }
                return Math.Max(1, count);
            }
        }

        public void Draw()
        {
            if (string.IsNullOrEmpty(Text))
            {
                return;
            }
            foreach (string line in Text.Split('\n'))
            {
                Screen.Draw(line);
            }
        }
    }

    public class ScaledRectangle
    {
        public ScaledRectangle(PointF position, SizeF size)
        {
            Position = position;
            Size = size;
        }

        public PointF Position { get; set; }
        public SizeF Size { get; set; }
        public Color Color { get; set; } = Color.Black;

        // A background box: nothing textual to draw.
        public void Draw() { }
    }
}
