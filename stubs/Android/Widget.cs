// Stand-in for Android.Widget: text, buttons, check boxes, images, lists that ask their adapters for
// rows, popups and toasts. The device (stubs/Device) reads and operates them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Text;
using Android.Views;
using AndroidStandIn;

namespace Android.Widget
{
    public enum Orientation { Horizontal = 0, Vertical = 1 }

    public class TextView : View
    {
        string _text = "";
        internal bool Password;
        internal string TextColor;

        public TextView(Context context) : base(context) { }

        /// <summary>Setting the text raises TextChanged, as Android's text watchers are called.</summary>
        public string Text
        {
            get => _text;
            set
            {
                _text = value ?? "";
                TextChanged?.Invoke(this, new TextChangedEventArgs());
            }
        }

        public string Hint { get; set; }
        public GravityFlags Gravity { get; set; }
        public InputTypes InputType { get; set; }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        /// <summary>
        /// Text appearance, single line, ems and minimum lines only change how Android draws the
        /// text, so this stub drops them.
        /// </summary>
        public void SetTextAppearance(Context context, int resId) { }
        public void SetTextColor(ColorStateList colors) { TextColor = colors.Color.Name; }
        public void SetTextColor(Android.Graphics.Color color) { TextColor = color.Name; }
        public void SetSingleLine(bool singleLine) { }
        public void SetEms(int ems) { }
        public void SetMinLines(int minLines) { }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { Focusable = true; Clickable = true; }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { Clickable = true; }
    }

    public abstract class CompoundButton : Button
    {
        bool _checked;

        protected CompoundButton(Context context) : base(context) { }

        /// <summary>A change of state raises CheckedChange.</summary>
        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value) return;
                _checked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        /// <summary>A tap toggles the state, then the click listeners run.</summary>
        internal override void PerformClick()
        {
            if (!Enabled) return;
            Checked = !Checked;
            base.PerformClick();
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            internal CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
    }

    public class Switch : CompoundButton
    {
        internal string On = "ON", Off = "OFF";
        public Switch(Context context) : base(context) { }
        public string TextOn { set => On = value; }
        public string TextOff { set => Off = value; }
    }

    /// <summary>Shows an image: a drawable's name, or a bitmap that keeps its encoded bytes.</summary>
    public class ImageView : View
    {
        internal string Source;
        internal Android.Graphics.Bitmap Bitmap;

        public ImageView(Context context) : base(context) { }

        /// <summary>
        /// Only a bitmap gives a drawable here. An image set through the layout's src gives null,
        /// where Android returns the drawable it shows.
        /// </summary>
        public Android.Graphics.Drawables.Drawable Drawable =>
            Bitmap != null ? new Android.Graphics.Drawables.BitmapDrawable(Bitmap) : null;

        public void SetImageBitmap(Android.Graphics.Bitmap bm) { Bitmap = bm; }

        public void SetImageURI(Android.Net.Uri uri)
        {
            using var stream = new System.IO.MemoryStream();
            Context.ContentResolver.OpenInputStream(uri).CopyTo(stream);
            var bytes = stream.ToArray();
            Bitmap = Android.Graphics.BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Scale type and maximum width are ignored because no image is laid out.
        /// </summary>
        public void SetScaleType(ScaleType scaleType) { }
        public void SetMaxWidth(int maxWidth) { }

        public sealed class ScaleType : Java.Lang.Object
        {
            public static ScaleType FitXy { get; } = new ScaleType();
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { Clickable = true; }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public Orientation Orientation { get; set; }

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            /// <summary>
            /// The weight is not kept, whereas Android's LinearLayout.LayoutParams stores it in its
            /// Weight field.
            /// </summary>
            public LayoutParams(int width, int height, float weight) : base(width, height) { }
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
    }

    public class ScrollView : ViewGroup
    {
        public ScrollView(Context context) : base(context) { }
    }

    public class DatePicker : View
    {
        public DatePicker(Context context) : base(context) { }
    }

    public class TimePicker : View
    {
        public TimePicker(Context context) : base(context) { }
    }

    public interface IListAdapter
    {
        int Count { get; }
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public interface IExpandableListAdapter
    {
        int GroupCount { get; }
        int GetChildrenCount(int groupPosition);
        View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
    }

    /// <summary>
    /// A view that shows an adapter's rows. In the layout pass after the adapter is set or changes,
    /// it asks the adapter for every row (no recycled view is passed) and keeps them as its children.
    /// </summary>
    public abstract class AdapterView : ViewGroup
    {
        /// <summary>The label of each row child, as the device prints it: "3", or "g1" and "g1.0" in expandable lists.</summary>
        internal readonly List<string> Rows = new List<string>();
        internal IListAdapter ListAdapter;

        protected AdapterView(Context context) : base(context) { }

        internal void SetListAdapter(IListAdapter adapter)
        {
            (ListAdapter as BaseAdapter)?.Observers.Remove(this);
            ListAdapter = adapter;
            (adapter as BaseAdapter)?.Observers.Add(this);
            Platform.RequestLayout(this);
        }

        internal void AddRow(string label, View row)
        {
            Rows.Add(label);
            AddView(row);
        }

        internal override void Layout()
        {
            RemoveAllViews();
            Rows.Clear();
            if (ListAdapter == null) return;
            for (int i = 0; i < ListAdapter.Count; i++) AddRow(i.ToString(), ListAdapter.GetView(i, null, this));
        }

        public class ItemClickEventArgs : EventArgs
        {
            internal ItemClickEventArgs(int position) { Position = position; }
            public int Position { get; }
        }

        public class ItemLongClickEventArgs : EventArgs
        {
            internal ItemLongClickEventArgs(int position) { Position = position; }
            public int Position { get; }
            public bool Handled { get; set; } = true;
        }
    }

    public class ListView : AdapterView
    {
        public ListView(Context context) : base(context) { }

        public IListAdapter Adapter { set => SetListAdapter(value); }
        public void SetAdapter(IListAdapter adapter) => SetListAdapter(adapter);

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;

        internal void ClickItem(int position) => ItemClick?.Invoke(this, new ItemClickEventArgs(position));
        internal void LongClickItem(int position) => ItemLongClick?.Invoke(this, new ItemLongClickEventArgs(position));
    }

    /// <summary>A list of groups; a tapped group expands to show its children, or collapses.</summary>
    public class ExpandableListView : ListView
    {
        IExpandableListAdapter _adapter;
        internal readonly HashSet<int> Expanded = new HashSet<int>();

        public ExpandableListView(Context context) : base(context) { }

        public void SetIndicatorBounds(int left, int right) { }

        public void SetAdapter(IExpandableListAdapter adapter)
        {
            _adapter = adapter;
            Expanded.Clear();
            Platform.RequestLayout(this);
        }

        internal void ToggleGroup(int group)
        {
            if (!Expanded.Remove(group)) Expanded.Add(group);
            Platform.RequestLayout(this);
        }

        internal override void Layout()
        {
            if (_adapter == null) { base.Layout(); return; }
            RemoveAllViews();
            Rows.Clear();
            for (int g = 0; g < _adapter.GroupCount; g++)
            {
                bool open = Expanded.Contains(g);
                AddRow("g" + g, _adapter.GetGroupView(g, open, null, this));
                if (!open) continue;
                int n = _adapter.GetChildrenCount(g);
                for (int c = 0; c < n; c++) AddRow("g" + g + "." + c, _adapter.GetChildView(g, c, c == n - 1, null, this));
            }
        }
    }

    public class GridView : AdapterView
    {
        internal int NumColumns = 1;
        public GridView(Context context) : base(context) { }
        public IListAdapter Adapter { set => SetListAdapter(value); }
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        internal readonly List<AdapterView> Observers = new List<AdapterView>();

        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);

        public void NotifyDataSetChanged()
        {
            foreach (var view in Observers) Platform.RequestLayout(view);
        }

        /// <summary>
        /// Android sends observers a separate invalidation, but here it only asks for the same
        /// relayout as a change does.
        /// </summary>
        public void NotifyDataSetInvalidated() => NotifyDataSetChanged();
    }

    /// <summary>An adapter over a list the app hands in; the app's subclasses draw the rows.</summary>
    public class ArrayAdapter : BaseAdapter
    {
        readonly Context _context;
        readonly int _resource;
        internal readonly IList Objects;

        public ArrayAdapter(Context context, int textViewResourceId, IList objects)
        {
            _context = context;
            _resource = textViewResourceId;
            Objects = objects;
        }

        public override int Count => Objects.Count;
        public override Java.Lang.Object GetItem(int position) => Objects[position] as Java.Lang.Object;
        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // When the inflated layout is not a TextView, the text is left unset here, where
            // Android's ArrayAdapter throws an IllegalStateException.
            var view = convertView ?? LayoutInflater.From(_context).Inflate(_resource, parent, false);
            if (view is TextView text) text.Text = Objects[position]?.ToString();
            return view;
        }
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) : base(context, textViewResourceId, (IList)objects) { }

        public new T GetItem(int position) => (T)Objects[position];
    }

    public abstract class BaseExpandableListAdapter : Java.Lang.Object, IExpandableListAdapter
    {
        public abstract int GroupCount { get; }
        public abstract int GetChildrenCount(int groupPosition);
        public abstract Java.Lang.Object GetGroup(int groupPosition);
        public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);
        public abstract long GetGroupId(int groupPosition);
        public abstract long GetChildId(int groupPosition, int childPosition);
        public abstract bool HasStableIds { get; }
        public abstract bool IsChildSelectable(int groupPosition, int childPosition);
        public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
    }

    /// <summary>A window over the activity; while it shows, the device operates its views.</summary>
    public class PopupWindow : Java.Lang.Object
    {
        Android.App.Activity _owner;

        public PopupWindow() { }
        public PopupWindow(Context context) { }
        /// <summary>
        /// Size and focusable are ignored, as are OutsideTouchable, Focusable and the background
        /// below; Android uses them to size and run the window.
        /// </summary>
        public PopupWindow(View contentView, int width, int height, bool focusable) { ContentView = contentView; }

        public View ContentView { get; private set; }
        public bool OutsideTouchable { set { } }
        public bool Focusable { set { } }

        public void SetBackgroundDrawable(Android.Graphics.Drawables.Drawable background) { }

        /// <summary>
        /// Gravity and offsets are not kept. Showing only adds the popup once to its activity's
        /// popups, and those popups are what the device operates.
        /// </summary>
        public void ShowAtLocation(View parent, GravityFlags gravity, int x, int y)
        {
            _owner = Platform.ActivityOf(parent.Context);
            if (!_owner.Popups.Contains(this)) _owner.Popups.Add(this);
        }

        public void Update(int x, int y, int width, int height) { }

        public void Dismiss() => _owner?.Popups.Remove(this);
    }

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        readonly string _text;
        Toast(string text) { _text = text; }

        /// <summary>
        /// The context and duration are ignored.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        /// <summary>
        /// Nothing is queued or timed as on Android; the text is handed straight to Platform.Notice
        /// with a "toast: " prefix.
        /// </summary>
        public void Show() => Platform.Notice("toast: " + _text);
    }
}
