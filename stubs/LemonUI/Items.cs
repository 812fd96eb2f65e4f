// Stand-in for LemonUI (SHVDN3): the items of a menu (plain, checkbox, slider, list, submenu).
// The game's renderer is replaced by text lines: each item gives its state as text.
using System;
using System.Collections.Generic;

namespace LemonUI.Menus
{
    public class NativeItem
    {
        public NativeItem(string title, string description = "")
        {
            Title = title;
            Description = description;
        }

        public string Title { get; set; }
        public string Description { get; set; }

        // Raised when the item is activated (Enter while selected).
        public event EventHandler Activated;

        /// <summary>
        /// LemonUI draws checkboxes, arrows and slider bars as graphics; here that state is this
        /// text, which NativeMenu.Draw puts after the title, and an empty string adds nothing.
        /// </summary>
        internal virtual string State => "";

        internal virtual void Activate() => Activated?.Invoke(this, EventArgs.Empty);

        internal virtual void GoLeft() { }

        internal virtual void GoRight() { }
    }

    public class NativeCheckboxItem : NativeItem
    {
        bool isChecked;

        public NativeCheckboxItem(string title, string description = "") : base(title, description) { }

        // Raised only when the value changes.
        public event EventHandler CheckboxChanged;

        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value)
                {
                    return;
                }
                isChecked = value;
                CheckboxChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        internal override string State => isChecked ? "[x]" : "[ ]";

        internal override void Activate()
        {
            base.Activate();
            Checked = !Checked;
        }
    }

    public class NativeSliderItem : NativeItem
    {
        readonly int maximum;
        int value;

        public NativeSliderItem(string title, string description, int maximum, int value) : base(title, description)
        {
            if (maximum < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(maximum), "The maximum can't be negative.");
            }
            if (value < 0 || value > maximum)
            {
                throw new ArgumentOutOfRangeException(nameof(value), "The value must be between 0 and the maximum.");
            }
            this.maximum = maximum;
            this.value = value;
        }

        // Raised every time Value is set.
        public event EventHandler ValueChanged;

        public int Value
        {
            get => value;
            set
            {
                if (value < 0 || value > maximum)
                {
                    throw new ArgumentOutOfRangeException(nameof(value), "The value must be between 0 and the maximum (" + maximum + ").");
                }
                this.value = value;
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        internal override string State => "<" + value + "/" + maximum + ">";

        /// <summary>
        /// Each press moves the value by exactly 1, while LemonUI moves it by the slider's
        /// Multiplier, which this stub does not have.
        /// </summary>
        internal override void GoLeft()
        {
            if (value > 0)
            {
                Value = value - 1;
            }
        }

        internal override void GoRight()
        {
            if (value < maximum)
            {
                Value = value + 1;
            }
        }
    }

    public class ItemChangedEventArgs<T> : EventArgs
    {
        public ItemChangedEventArgs(T obj, int index)
        {
            Object = obj;
            Index = index;
        }

        public T Object { get; }
        public int Index { get; }
    }

    public class NativeListItem<T> : NativeItem
    {
        readonly List<T> items = new List<T>();
        int index = -1;

        public NativeListItem(string title, string description = "") : base(title, description) { }

        // Raised when the selection moves to another item (not when items are added).
        public event EventHandler<ItemChangedEventArgs<T>> ItemChanged;

        public void Add(T item)
        {
            items.Add(item);
            if (index < 0)
            {
                index = 0;
            }
        }

        // Setting an item that is not in the list leaves the selection as it is.
        public T SelectedItem
        {
            get => index >= 0 ? items[index] : default(T);
            set
            {
                int found = items.IndexOf(value);
                if (found >= 0)
                {
                    Select(found);
                }
            }
        }

        void Select(int newIndex)
        {
            if (newIndex == index)
            {
                return;
            }
            index = newIndex;
            ItemChanged?.Invoke(this, new ItemChangedEventArgs<T>(items[index], index));
        }

        internal override string State => "<" + (index >= 0 ? Convert.ToString(items[index]) : "") + ">";

        internal override void GoLeft()
        {
            if (items.Count > 0)
            {
                Select((index - 1 + items.Count) % items.Count);
            }
        }

        internal override void GoRight()
        {
            if (items.Count > 0)
            {
                Select((index + 1) % items.Count);
            }
        }
    }

    // The item AddSubMenu adds: titled with the submenu's Subtitle, it hides the parent and shows the submenu.
    public class NativeSubmenuItem : NativeItem
    {
        readonly NativeMenu menu;
        readonly NativeMenu parent;

        internal NativeSubmenuItem(NativeMenu menu, NativeMenu parent) : base(menu.Subtitle, "")
        {
            this.menu = menu;
            this.parent = parent;
        }

        internal override string State => ">";

        internal override void Activate()
        {
            base.Activate();
            parent.Visible = false;
            menu.Visible = true;
        }
    }
}
