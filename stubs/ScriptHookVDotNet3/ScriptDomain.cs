// Stand-in for ScriptHookVDotNet v3 (GTA V): the host's loop, the part SHVDN plays in the game.
// It creates every Script of an assembly, raises Tick once a frame and KeyDown for a key press.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GTA.UI;
using Screen = GTA.UI.Screen;

namespace GTA
{
    public class ScriptDomain
    {
        readonly List<Script> scripts = new List<Script>();

        // A new domain starts a fresh game: an empty world, the player on foot, no notifications.
        public ScriptDomain()
        {
            World.Reset();
            Game.Reset();
            Notification.Reset();
            Screen.Reset();
        }

        public IReadOnlyList<Script> Scripts => scripts;

        // Creates every Script subclass of the assembly, as SHVDN does when it loads the scripts folder.
        public void Start(Assembly assembly)
        {
            foreach (Type type in assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(Script)) && !t.IsAbstract))
            {
                scripts.Add((Script)Activator.CreateInstance(type));
            }
        }

        public void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                foreach (Script script in scripts)
                {
                    script.RaiseTick();
                }
                Screen.EndFrame();
                Game.PressedKey = Keys.None;
            }
        }

        // Raises KeyDown on every script and holds the key as pressed for the next frame, which it runs.
        public void PressKey(Keys key)
        {
            foreach (Script script in scripts)
            {
                script.RaiseKeyDown(new KeyEventArgs(key));
            }
            Game.PressedKey = key;
            RunFrames(1);
        }
    }
}
