// Stand-in for ScriptHookVDotNet v3 (GTA V): the Script base class that SHVDN loads from the scripts folder.
using System;
using System.Windows.Forms;

namespace GTA
{
    public abstract class Script
    {
        public event EventHandler Tick;
        public event KeyEventHandler KeyDown;

        internal void RaiseTick() => Tick?.Invoke(this, EventArgs.Empty);

        internal void RaiseKeyDown(KeyEventArgs e) => KeyDown?.Invoke(this, e);
    }
}
