// Stand-in for LemonUI (SHVDN3): the pool that runs the menus each frame.
// The game's renderer is replaced by text lines (GTA.UI.Screen.Draw).
using System.Collections.Generic;
using LemonUI.Menus;

namespace LemonUI
{
    public class ObjectPool
    {
        readonly List<NativeMenu> menus = new List<NativeMenu>();

        public void Add(NativeMenu menu)
        {
            if (!menus.Contains(menu))
            {
                menus.Add(menu);
            }
        }

        // Called once a frame: the menu visible at the start handles the keys, then every visible menu is drawn.
        public void Process()
        {
            NativeMenu active = menus.Find(m => m.Visible);
            // Only the first visible menu reads keys, unlike LemonUI.
            active?.HandleKeys();

            foreach (NativeMenu menu in menus)
            {
                if (menu.Visible)
                {
                    menu.Draw();
                }
            }
        }
    }
}
