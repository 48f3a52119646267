// Part of the Android host stand-in: Android.Widget types that the Android part uses. Nothing is drawn: widgets keep their
// state, and what a person would see pop up (toasts, menus) is printed as one line.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Java.Lang;

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1
    }

    public class Toast : Java.Lang.Object
    {
        private readonly string text;

        private Toast(string text)
        {
            this.text = text;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public void Show() => Console.WriteLine("[toast] " + text);
    }

    public class TextView : View
    {
        public TextView(Context context) : base(context)
        {
        }

        public ICharSequence TextFormatted { get; set; } = new SpannableString(string.Empty);

        public string Text
        {
            get => TextFormatted?.ToString() ?? string.Empty;
            set => TextFormatted = new SpannableString(value);
        }

        public Typeface Typeface { get; set; }

        public int CurrentTextColor { get; private set; } = unchecked((int)0xFF000000);

        public ColorStateList TextColors { get; private set; }

        public int HighlightColor { get; private set; }

        public int TextCursorDrawable { get; private set; }

        public IKeyListener KeyListener { get; set; }

        public int MaxLines { get; private set; } = int.MaxValue;

        public InputTypes InputType { get; set; }

        public float ShadowRadius { get; private set; }

        public bool SelectAllOnFocus { get; private set; }

        public void SetTextColor(Color color)
        {
            CurrentTextColor = color;
            TextColors = null;
        }

        public void SetTextColor(ColorStateList colors)
        {
            TextColors = colors;
            CurrentTextColor = colors?.DefaultColor ?? CurrentTextColor;
        }

        public void SetHighlightColor(Color color) => HighlightColor = color;

        public void SetTextCursorDrawable(int drawable) => TextCursorDrawable = drawable;

        public void SetMaxLines(int maxLines) => MaxLines = maxLines;

        public void SetShadowLayer(float radius, float dx, float dy, Color color) => ShadowRadius = radius;

        public void SetSelectAllOnFocus(bool selectAllOnFocus) => SelectAllOnFocus = selectAllOnFocus;
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
            InputType = InputTypes.ClassText;
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }
    }

    public class Switch : Button
    {
        public Switch(Context context) : base(context)
        {
        }

        public bool Checked { get; set; }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public Orientation Orientation { get; set; }
    }

    public class NumberPicker : LinearLayout
    {
        private int value;
        private string[] displayedValues;

        public NumberPicker(Context context) : base(context)
        {
        }

        public int MinValue { get; set; }

        public int MaxValue { get; set; }

        public bool WrapSelectorWheel { get; set; } = true;

        /// <summary>
        /// The value picked, kept within MinValue..MaxValue
        /// </summary>
        public int Value
        {
            get => value;
            set => this.value = System.Math.Max(MinValue, System.Math.Min(MaxValue, value));
        }

        public string[] GetDisplayedValues() => displayedValues;

        public void SetDisplayedValues(string[] values) => displayedValues = values;
    }

    public class DatePicker : ViewGroup
    {
        public DatePicker(Context context) : base(context)
        {
            DateTime today = DateTime.Today;
            UpdateDate(today.Year, today.Month - 1, today.Day);
        }

        /// <summary>
        /// Milliseconds since 1970-01-01
        /// </summary>
        public long MinDate { get; set; }

        public long MaxDate { get; set; } = long.MaxValue;

        public int Year { get; private set; }

        /// <summary>
        /// 0 to 11
        /// </summary>
        public int Month { get; private set; }

        public int DayOfMonth { get; private set; }

        public void UpdateDate(int year, int month, int dayOfMonth)
        {
            Year = year;
            Month = month;
            DayOfMonth = dayOfMonth;
        }
    }

    public class TimePicker : ViewGroup
    {
        public TimePicker(Context context) : base(context)
        {
        }

        public int Hour { get; set; }

        public int Minute { get; set; }
    }

    /// <summary>
    /// A menu over a view; Show prints it as "[menu] item | item", PerformItemClick picks an item as a touch would
    /// </summary>
    public class PopupMenu : Java.Lang.Object
    {
        private readonly ItemMenu menu = new ItemMenu();

        public PopupMenu(Context context, View anchor) : this(context, anchor, GravityFlags.NoGravity)
        {
        }

        public PopupMenu(Context context, View anchor, GravityFlags gravity) : this(context, anchor, gravity, 0, 0)
        {
        }

        public PopupMenu(Context context, View anchor, GravityFlags gravity, int popupStyleAttr, int popupStyleRes)
        {
            Anchor = anchor;
        }

        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;

        public event EventHandler<DismissEventArgs> DismissEvent;

        public View Anchor { get; }

        public IMenu Menu => menu;

        /// <summary>
        /// The menu on show, until an item is picked or it is dismissed
        /// </summary>
        public static PopupMenu Shown { get; private set; }

        public void Show()
        {
            Shown = this;
            Console.WriteLine("[menu] " + string.Join(" | ", menu.Items.Select(i => i.TitleFormatted)));
        }

        public void Dismiss()
        {
            if (Shown == this)
                Shown = null;
            DismissEvent?.Invoke(this, new DismissEventArgs());
        }

        /// <summary>
        /// Picks the item (as a touch on it would) and closes the menu
        /// </summary>
        public void PerformItemClick(IMenuItem item)
        {
            MenuItemClick?.Invoke(this, new MenuItemClickEventArgs(item));
            Dismiss();
        }

        public class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(IMenuItem item)
            {
                Item = item;
            }

            public IMenuItem Item { get; }

            public bool Handled { get; set; } = true;
        }

        public class DismissEventArgs : EventArgs
        {
        }

        private class ItemMenu : IMenu
        {
            public List<IMenuItem> Items { get; } = new List<IMenuItem>();

            public int Size() => Items.Count;

            public IMenuItem GetItem(int index) => Items[index];

            public IMenuItem Add(string title)
            {
                var item = new MenuItem(Items.Count, title);
                Items.Add(item);
                return item;
            }
        }

        private class MenuItem : Java.Lang.Object, IMenuItem
        {
            public MenuItem(int itemId, string title)
            {
                ItemId = itemId;
                TitleFormatted = new SpannableString(title);
            }

            public int ItemId { get; }

            public ICharSequence TitleFormatted { get; }
        }
    }
}
