// Stand-in for LemonUI (SHVDN3): a menu of items, moved with the keyboard.
// The game's renderer is replaced by text lines (GTA.UI.Screen.Draw).
using System.Collections.Generic;
using System.Windows.Forms;
using GTA;
using Screen = GTA.UI.Screen;

namespace LemonUI.Menus
{
    public class NativeMenu
    {
        readonly List<NativeItem> items = new List<NativeItem>();
        int selected = -1;

        public NativeMenu(string title, string subtitle)
        {
            Title = title;
            Subtitle = subtitle;
        }

        public string Title { get; set; }
        public string Subtitle { get; set; }
        public bool Visible { get; set; }

        // The menu this one was added to with AddSubMenu; Back returns to it.
        internal NativeMenu Parent { get; set; }

        public void Add(NativeItem item)
        {
            items.Add(item);
            if (selected < 0)
            {
                selected = 0;
            }
        }

        // Adds an item titled with the submenu's Subtitle that opens the submenu.
        public NativeSubmenuItem AddSubMenu(NativeMenu menu)
        {
            menu.Parent = this;
            var item = new NativeSubmenuItem(menu, this);
            Add(item);
            return item;
        }

        internal void Back()
        {
            Visible = false;
            if (Parent != null)
            {
                Parent.Visible = true;
            }
        }

        internal void HandleKeys()
        {
            NativeItem current = selected >= 0 && selected < items.Count ? items[selected] : null;

            if (Game.IsKeyPressed(Keys.Back) || Game.IsKeyPressed(Keys.Escape))
            {
                Back();
            }
            else if (items.Count == 0)
            {
                return;
            }
            else if (Game.IsKeyPressed(Keys.Up))
            {
                selected = (selected - 1 + items.Count) % items.Count;
            }
            else if (Game.IsKeyPressed(Keys.Down))
            {
                selected = (selected + 1) % items.Count;
            }
            else if (Game.IsKeyPressed(Keys.Enter))
            {
                current?.Activate();
            }
            else if (Game.IsKeyPressed(Keys.Left))
            {
                current?.GoLeft();
            }
            else if (Game.IsKeyPressed(Keys.Right))
            {
                current?.GoRight();
            }
        }

        // Title, subtitle, one line per item ("> " marks the selected one), then the selected item's description.
        internal void Draw()
        {
            Screen.Draw(Title ?? "");
            Screen.Draw(Subtitle ?? "");
            for (int i = 0; i < items.Count; i++)
            {
                string state = items[i].State;
                Screen.Draw((i == selected ? "> " : "  ") + items[i].Title + (state.Length > 0 ? " " + state : ""));
            }
            if (selected >= 0 && selected < items.Count && !string.IsNullOrEmpty(items[selected].Description))
            {
                foreach (string line in items[selected].Description.Split('\n'))
                {
                    Screen.Draw(line.Trim());
                }
            }
        }
    }
}
