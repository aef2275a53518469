// Stand-in for Android.Views, Android.Widget, Android.Text and Android.Graphics: views that keep
// real state, built from the app's layout XML, and menus read from its menu XML.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.StandIn;
using Android.Views;

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b, string name = null) { R = (byte)r; G = (byte)g; B = (byte)b; Name = name; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public string Name { get; }
        public override string ToString() => Name ?? $"#{R:X2}{G:X2}{B:X2}";

        public static Color LightSteelBlue => new Color(176, 196, 222, "LightSteelBlue");
        public static Color LightPink => new Color(255, 182, 193, "LightPink");
        public static Color Lime => new Color(0, 255, 0, "Lime");
        public static Color LightYellow => new Color(255, 255, 224, "LightYellow");
        public static Color LightBlue => new Color(173, 216, 230, "LightBlue");
        public static Color Wheat => new Color(245, 222, 179, "Wheat");
        public static Color LightGreen => new Color(144, 238, 144, "LightGreen");
        public static Color Yellow => new Color(255, 255, 0, "Yellow");
    }
}

namespace Android.Util
{
    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2 }
}

namespace Android.Text
{
    public enum SpanTypes { ExclusiveExclusive = 33 }

    public interface ISpanned : Java.Lang.ICharSequence
    {
        IReadOnlyList<(object what, int start, int end)> Spans { get; }
    }

    public class SpannableString : Java.Lang.Object, ISpanned
    {
        protected string text;
        readonly List<(object, int, int)> spans = new List<(object, int, int)>();
        public SpannableString(string source) { text = source ?? ""; }
        public IReadOnlyList<(object what, int start, int end)> Spans => spans;

        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            // Android throws IndexOutOfBoundsException for a range outside the text.
            if (start < 0 || end > text.Length || start > end) throw new IndexOutOfRangeException($"setSpan ({start} ... {end}) ends beyond length {text.Length}");
            // The same span object is added again as a second entry here, where Android moves an
            // already attached span to the new range instead.
            spans.Add((what, start, end));
        }

        public override string ToString() => text;
    }

    public class SpannableStringBuilder : SpannableString
    {
        public SpannableStringBuilder(string text) : base(text) { }
        public SpannableStringBuilder Append(string value) { text += value; return this; }
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string text) { Text = text; }
        public string Text { get; }
    }
}

namespace Android.Text.Style
{
    public class BackgroundColorSpan : Java.Lang.Object
    {
        public BackgroundColorSpan(Graphics.Color color) { BackgroundColor = color; }
        public Graphics.Color BackgroundColor { get; }
    }
}

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public class View : Java.Lang.Object
    {
        public interface IOnClickListener
        {
            void OnClick(View v);
        }

        public View(Context context) { Context = context; }

        public Context Context { get; }
        /// <summary>
        /// An unset id is 0 here, where Android's getId gives View.NO_ID, which is -1.
        /// </summary>
        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        public ViewGroup Parent { get; internal set; }
        /// <summary>
        /// Always null here, where Android gives a token once the view is attached to a window.
        /// </summary>
        public OS.IBinder WindowToken => null;
        public event EventHandler Click;

        /// <summary>
        /// Returns true even with no handler, where Android returns true only when an
        /// OnClickListener was called.
        /// </summary>
        public virtual bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return true;
        }

        public T FindViewById<T>(int id) where T : View
        {
            var found = Descendants().FirstOrDefault(v => v.Id == id && id != 0);
            // A wrong element type fails as on a phone.
            return found == null ? null : (T)found;
        }

        public IEnumerable<View> Descendants()
        {
            yield return this;
            if (this is ViewGroup group)
            {
                foreach (var child in group.Children.ToList())
                    foreach (var v in child.Descendants()) yield return v;
            }
        }

        internal virtual void Apply(XElement e)
        {
            Id = Host.IdOfRef((string)e.Attribute(Host.Attr("id")));
            string visibility = (string)e.Attribute(Host.Attr("visibility"));
            Visibility = visibility == "gone" ? ViewStates.Gone : visibility == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
        }

        /// <summary>What `screen` prints for this view.</summary>
        public virtual string State => "";
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();
        public ViewGroup(Context context) : base(context) { }
        public IReadOnlyList<View> Children => children;

        public void AddView(View child)
        {
            child.Parent = this;
            children.Add(child);
        }

    }

    public class LayoutInflater : Java.Lang.Object
    {
        static Dictionary<string, Type> viewTypes;
        readonly Context context;
        public LayoutInflater(Context context) { this.context = context; }

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            View view;
            if (resource == Resource.Layout.SimpleListItem1 || resource == Resource.Layout.SimpleSpinnerItem)
            {
                view = new Widget.TextView(context) { Id = 16908308 };
            }
            else
            {
                view = Build(Host.Load("layout", resource));
            }
            // The inflated view is returned even when it is attached, where Android's inflate
            // returns root in that case.
            if (attachToRoot && root != null) root.AddView(view);
            return view;
        }

        View Build(XElement e)
        {
            viewTypes ??= typeof(View).Assembly.GetTypes().Where(t => typeof(View).IsAssignableFrom(t) && !t.IsAbstract)
                .GroupBy(t => t.Name).ToDictionary(g => g.Key, g => g.First());
            // Tags match View subclasses in this assembly by the part after the last dot, so
            // include, merge and fragment tags, which Android handles, throw here.
            string name = e.Name.LocalName.Substring(e.Name.LocalName.LastIndexOf('.') + 1);
            if (!viewTypes.TryGetValue(name, out var type)) throw new InvalidOperationException("Binary XML: Error inflating class " + e.Name.LocalName);
            var view = (View)Activator.CreateInstance(type, context);
            view.Apply(e);
            if (view is ViewGroup group)
            {
                foreach (var child in e.Elements()) group.AddView(Build(child));
            }
            return view;
        }
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        string Title { get; }
        Java.Lang.ICharSequence TitleFormatted { get; }
    }

    public interface IMenu
    {
        IReadOnlyList<IMenuItem> Items { get; }
        IMenuItem FindItem(int id);
    }

    public class Menu : Java.Lang.Object, IMenu
    {
        internal readonly List<IMenuItem> items = new List<IMenuItem>();
        public IReadOnlyList<IMenuItem> Items => items;
        public IMenuItem FindItem(int id) => items.FirstOrDefault(i => i.ItemId == id);
    }

    public class MenuItem : Java.Lang.Object, IMenuItem
    {
        public MenuItem(int id, string title) { ItemId = id; Title = title; }
        public int ItemId { get; }
        public string Title { get; }
        public Java.Lang.ICharSequence TitleFormatted => new Java.Lang.String(Title);
    }

    public class MenuInflater : Java.Lang.Object
    {
        public void Inflate(int menuRes, IMenu menu)
        {
            // Items are gathered from the whole file into one flat list, so items of a submenu
            // land in the top menu, where Android builds submenus; attributes other than id and
            // title are ignored.
            foreach (var item in Host.Load("menu", menuRes).Descendants("item"))
            {
                ((Menu)menu).items.Add(new MenuItem(Host.IdOfRef((string)item.Attribute(Host.Attr("id"))), Host.ResolveText((string)item.Attribute(Host.Attr("title")))));
            }
        }
    }
}

namespace Android.Views.InputMethods
{
    [Flags] public enum ShowFlags { Implicit = 1, Forced = 2 }
    [Flags] public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }

    public class InputMethodManager : Java.Lang.Object
    {
        public bool HideSoftInputFromWindow(OS.IBinder windowToken, HideSoftInputFlags flags) => true;
        public bool ShowSoftInput(View view, ShowFlags flags) => true;
        public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags) { }
    }
}

namespace Android.Widget
{
    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        readonly string text;
        Toast(string text) { this.text = text; }
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);
        public void Show() => Host.Print("[toast] " + text);
    }

    public class LinearLayout : ViewGroup { public LinearLayout(Context context) : base(context) { } }
    public class RelativeLayout : ViewGroup { public RelativeLayout(Context context) : base(context) { } }
    public class FrameLayout : ViewGroup { public FrameLayout(Context context) : base(context) { } }
    public class ScrollView : FrameLayout { public ScrollView(Context context) : base(context) { } }
    public class ImageView : View { public ImageView(Context context) : base(context) { } public void SetImageResource(int resId) { } }
    public class ImageButton : ImageView { public ImageButton(Context context) : base(context) { } }

    public class TextView : View
    {
        public enum BufferType { Normal = 0, Spannable = 1, Editable = 2 }

        string text = "";
        IReadOnlyList<(object what, int start, int end)> spans = new List<(object, int, int)>();
        public TextView(Context context) : base(context) { }

        public event EventHandler<Text.TextChangedEventArgs> TextChanged;
        public string Hint { get; set; }
        public float TextSize { get; private set; } = 14;

        public string Text
        {
            get => text;
            set => SetText(new Java.Lang.String(value ?? ""), BufferType.Normal);
        }

        public IReadOnlyList<(object what, int start, int end)> Spans => spans;

        public void SetText(Java.Lang.ICharSequence value, BufferType type)
        {
            text = value.ToString();
            spans = value is Text.ISpanned spanned ? spanned.Spans.ToList() : new List<(object, int, int)>();
            TextChanged?.Invoke(this, new Text.TextChangedEventArgs(text));
        }

        /// <summary>
        /// The unit is ignored and the size stored as given, where Android converts it to pixels,
        /// so its getTextSize returns pixels.
        /// </summary>
        public void SetTextSize(Util.ComplexUnitType unit, float size) => TextSize = size;

        internal override void Apply(XElement e)
        {
            base.Apply(e);
            text = Host.ResolveText((string)e.Attribute(Host.Attr("text"))) ?? "";
            Hint = Host.ResolveText((string)e.Attribute(Host.Attr("hint")));
        }

        /// <summary>The text with each background-coloured span marked [[like this]].</summary>
        public override string State
        {
            get
            {
                string shown = text;
                foreach (var span in spans.Where(s => s.what is Text.Style.BackgroundColorSpan).OrderByDescending(s => s.start))
                {
                    shown = shown.Insert(span.end, "]]").Insert(span.start, "[[");
                }
                return "\"" + shown.Replace("\n", "\\n") + "\"";
            }
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        public int SelectionStart { get; private set; }
        /// <summary>
        /// Any index is kept here, where Android throws IndexOutOfBoundsException for one outside
        /// the text.
        /// </summary>
        public void SetSelection(int index) => SelectionStart = index;
    }

    public class Button : TextView { public Button(Context context) : base(context) { } }

    public class CompoundButton : Button
    {
        public CompoundButton(Context context) : base(context) { }
        public bool Checked { get; set; }

        /// <summary>A tap flips the state before Click runs.</summary>
        public override bool PerformClick()
        {
            Checked = !Checked;
            return base.PerformClick();
        }

        internal override void Apply(XElement e)
        {
            base.Apply(e);
            Checked = (string)e.Attribute(Host.Attr("checked")) == "true";
        }

        public override string State => base.State + (Checked ? " [x]" : " [ ]");
    }

    public class CheckBox : CompoundButton { public CheckBox(Context context) : base(context) { } }

    public class ToggleButton : CompoundButton
    {
        public ToggleButton(Context context) : base(context) { }
        public string TextOn { get; set; } = "ON";
        public string TextOff { get; set; } = "OFF";

        internal override void Apply(XElement e)
        {
            base.Apply(e);
            TextOn = Host.ResolveText((string)e.Attribute(Host.Attr("textOn"))) ?? TextOn;
            TextOff = Host.ResolveText((string)e.Attribute(Host.Attr("textOff"))) ?? TextOff;
        }

        /// <summary>
        /// Text keeps its layout value here, where on Android a ToggleButton's text becomes TextOn
        /// or TextOff whenever its checked state changes.
        /// </summary>
        public override string State => (Checked ? TextOn : TextOff) + (Checked ? " [x]" : " [ ]");
    }

    public class SeekBar : View
    {
        public class StopTrackingTouchEventArgs : EventArgs
        {
            public StopTrackingTouchEventArgs(SeekBar seekBar) { SeekBar = seekBar; }
            public SeekBar SeekBar { get; }
        }

        int progress, max = 100;
        public SeekBar(Context context) : base(context) { }
        public event EventHandler<StopTrackingTouchEventArgs> StopTrackingTouch;

        public int Max
        {
            get => max;
            set { max = Math.Max(0, value); progress = Math.Min(progress, max); }
        }

        public int Progress
        {
            get => progress;
            set => progress = Math.Clamp(value, 0, max);
        }

        /// <summary>The user drags the bar to a position and lets go.</summary>
        public void Drag(int position)
        {
            Progress = position;
            // Only StopTrackingTouch fires here, where Android also reports the start of tracking
            // and the progress change.
            StopTrackingTouch?.Invoke(this, new StopTrackingTouchEventArgs(this));
        }

        internal override void Apply(XElement e)
        {
            base.Apply(e);
            if (e.Attribute(Host.Attr("max")) != null) max = (int)e.Attribute(Host.Attr("max"));
        }

        public override string State => progress + "/" + max;
    }

    public interface IAdapter
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public interface IListAdapter : IAdapter { }
    public interface ISpinnerAdapter : IAdapter { }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        /// <summary>
        /// Does nothing here, since rows are rebuilt from the adapter whenever they are read and
        /// changes show at once, where Android redraws a list only after this call.
        /// </summary>
        public void NotifyDataSetChanged() { }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
        public override Java.Lang.Object GetItem(int position) => null;
    }

    public class ArrayAdapter<T> : BaseAdapter
    {
        readonly Context context;
        readonly int resource;
        readonly IList<T> items;
        public ArrayAdapter(Context context, int resource, IList<T> objects) { this.context = context; this.resource = resource; items = objects; }

        public override int Count => items.Count;
        public override Java.Lang.Object GetItem(int position) => new Java.Lang.String(Convert.ToString(items[position]));
        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = (TextView)new LayoutInflater(context).Inflate(resource, null);
            view.Text = Convert.ToString(items[position]);
            return view;
        }
    }

    public class AdapterView : ViewGroup
    {
        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(View view, int position) { View = view; Position = position; }
            public View View { get; }
            public int Position { get; }
        }

        public class ItemLongClickEventArgs : ItemClickEventArgs
        {
            public ItemLongClickEventArgs(View view, int position) : base(view, position) { }
        }

        public AdapterView(Context context) : base(context) { }
        internal IAdapter adapter;

        /// <summary>Each row as its adapter draws it.</summary>
        public IEnumerable<View> Rows() => Enumerable.Range(0, adapter?.Count ?? 0).Select(i => adapter.GetView(i, null, this));

        public override string State => string.Concat(Rows().Select((row, i) => "\n    " + i + ": " +
            string.Join(" | ", row.Descendants().OfType<TextView>().Where(t => t.Visibility == ViewStates.Visible).Select(t => t.Text.Replace("\n", "\\n")))));
    }

    public class ListView : AdapterView
    {
        public ListView(Context context) : base(context) { }
        public IListAdapter Adapter { get => (IListAdapter)adapter; set => adapter = value; }
        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;

        public void Tap(int position) => ItemClick?.Invoke(this, new ItemClickEventArgs(Rows().ElementAt(position), position));
        public void Hold(int position) => ItemLongClick?.Invoke(this, new ItemLongClickEventArgs(Rows().ElementAt(position), position));
    }

    public class Spinner : AdapterView
    {
        public Spinner(Context context) : base(context) { }
        public ISpinnerAdapter Adapter { get => (ISpinnerAdapter)adapter; set { adapter = value; SelectedItemPosition = 0; } }
        public int SelectedItemPosition { get; private set; }
        public Java.Lang.Object SelectedItem => adapter == null || adapter.Count == 0 ? null : adapter.GetItem(SelectedItemPosition);

        public void SetSelection(int position)
        {
            if (position < 0 || position >= (adapter?.Count ?? 0)) return;
            SelectedItemPosition = position;
        }

        public override string State => "\"" + SelectedItem + "\"" + base.State;
    }

    public class PopupMenu : Java.Lang.Object
    {
        public class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(IMenuItem item) { Item = item; }
            public IMenuItem Item { get; }
        }

        public class DismissEventArgs : EventArgs { }

        public PopupMenu(Context context, View anchor) { }
        public IMenu Menu { get; } = new Menu();
        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;
        public event EventHandler<DismissEventArgs> DismissEvent;

        public void Inflate(int menuRes) => new MenuInflater().Inflate(menuRes, Menu);

        public void Show()
        {
            Host.Popup = this;
            Host.Print("[popup] " + string.Join(", ", Menu.Items.Select(i => Host.NameOf("Id", i.ItemId) + " \"" + i.Title + "\"")));
        }

        public void Dismiss()
        {
            if (Host.Popup == this) Host.Popup = null;
            DismissEvent?.Invoke(this, new DismissEventArgs());
        }

        /// <summary>The user chooses an item of the shown popup.</summary>
        public void Choose(IMenuItem item)
        {
            Dismiss();
            MenuItemClick?.Invoke(this, new MenuItemClickEventArgs(item));
        }
    }
}
