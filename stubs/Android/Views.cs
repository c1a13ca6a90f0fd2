// Stand-in for Android.Views: views and view groups kept as a plain tree (nothing is drawn), the
// layout inflater that builds them from Resources/layout XML, options menus from Resources/menu XML.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Widget;
using AndroidStandIn;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    [Flags]
    public enum GravityFlags { Left = 3, Center = 17 }

    public class MotionEvent : Java.Lang.Object { }

    public class ContextThemeWrapper : ContextWrapper
    {
        internal readonly int ThemeResId;
        public ContextThemeWrapper(Context context, int themeResId) : base(context) { ThemeResId = themeResId; }
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    internal sealed class WindowManager : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay => new Display();
    }

    public class Display : Java.Lang.Object
    {
        public void GetMetrics(Android.Util.DisplayMetrics outMetrics)
        {
            // Only width, height and density are copied into outMetrics. Android's
            // Display.GetMetrics also fills the other fields, such as DensityDpi, XDpi and YDpi,
            // which keep their defaults here.
            var m = Android.Content.Res.Resources.System.DisplayMetrics;
            outMetrics.WidthPixels = m.WidthPixels;
            outMetrics.HeightPixels = m.HeightPixels;
            outMetrics.Density = m.Density;
        }
    }

    public class View : Java.Lang.Object
    {
        internal readonly Context Context;
        internal ViewGroup Parent;
        internal string Name;
        internal string Background;

        public View(Context context) { Context = context; }

        /// <summary>
        /// A view that was never given an id has Id 0 in this stub, where Android gives it
        /// View.NoId, which is -1.
        /// </summary>
        public int Id { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Selected { get; set; }
        public bool Focusable { get; set; }
        public bool FocusableInTouchMode { get; set; }
        public bool Clickable { get; set; }
        public string ContentDescription { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public Android.Views.Animations.Animation Animation { get; set; }

        public event EventHandler Click;
        public event EventHandler<FocusChangeEventArgs> FocusChange;

        public View FindViewById(int id) => Find(v => v.Id == id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        internal virtual View Find(Func<View, bool> match) => match(this) ? this : null;
        internal virtual IEnumerable<View> Children => Enumerable.Empty<View>();

        /// <summary>
        /// Padding and minimum sizes are dropped because nothing is measured or drawn, while
        /// Android keeps them for layout.
        /// </summary>
        public void SetPadding(int left, int top, int right, int bottom) { }
        public void SetBackgroundDrawable(Android.Graphics.Drawables.Drawable d) { Background = d?.Name; }
        public void SetBackgroundResource(int resid) { Background = Res.Name("Drawable", resid) ?? Res.Name("Color", resid); }
        public void SetMinimumWidth(int minWidth) { }
        public void SetMinimumHeight(int minHeight) { }

        /// <summary>
        /// This always returns false here, even for a clickable view. Android's View.OnTouchEvent
        /// returns true when the view is clickable and handles the touch itself.
        /// </summary>
        public virtual bool OnTouchEvent(MotionEvent e) => false;

        /// <summary>A tap: the click listeners run if the view is enabled; a view that takes no taps passes it to its parent.</summary>
        internal virtual void PerformClick()
        {
            if (Click == null && !Clickable && Parent != null) Parent.PerformClick();
            else if (Enabled) Click?.Invoke(this, EventArgs.Empty);
        }

        internal bool HasClick => Click != null;

        internal void SetFocus(bool hasFocus) => FocusChange?.Invoke(this, new FocusChangeEventArgs(hasFocus));

        /// <summary>The layout pass of a list or pager (see Platform.RequestLayout).</summary>
        internal virtual void Layout() { }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }
            public bool HasFocus { get; }
        }
    }

    public class ViewGroup : View
    {
        internal readonly List<View> ChildViews = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        public int ChildCount => ChildViews.Count;

        public void AddView(View child)
        {
            // Android throws Java.Lang.IllegalStateException for a child that already has a
            // parent; this stub throws InvalidOperationException instead.
            if (child.Parent != null) throw new InvalidOperationException("The specified child already has a parent.");
            child.Parent = this;
            ChildViews.Add(child);
        }

        public void AddView(View child, LayoutParams @params)
        {
            child.LayoutParameters = @params;
            AddView(child);
        }

        public void RemoveAllViews()
        {
            foreach (var c in ChildViews) c.Parent = null;
            ChildViews.Clear();
        }

        internal void RemoveView(View child)
        {
            if (ChildViews.Remove(child)) child.Parent = null;
        }

        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;

        internal override IEnumerable<View> Children => ChildViews;

        internal override View Find(Func<View, bool> match)
        {
            if (match(this)) return this;
            foreach (var c in ChildViews.ToList())
            {
                var found = c.Find(match);
                if (found != null) return found;
            }
            return null;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;
            /// <summary>
            /// The width and height are not kept, unlike Android's LayoutParams, which stores them
            /// in its Width and Height fields.
            /// </summary>
            public LayoutParams(int width, int height) { }
        }
    }

    /// <summary>Builds views from Resources/layout XML (layout-large on a tablet).</summary>
    public class LayoutInflater : Java.Lang.Object
    {
        readonly Context _context;
        internal LayoutInflater(Context context) { _context = context; }
        internal static LayoutInflater From(Context context) => new LayoutInflater(context);

        public LayoutInflater CloneInContext(Context newContext) => new LayoutInflater(newContext);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Create(Res.Xml("layout", "Layout", resource));
            // When attachToRoot is false the root is ignored here, while Android still uses it to
            // give the new view its layout parameters.
            if (root == null || !attachToRoot) return view;
            root.AddView(view);
            return root;
        }

        View Create(XElement e)
        {
            var view = New(e.Name.LocalName);
            var id = Res.Attr(e, "id");
            if (id != null) view.Id = Res.ViewId(id);
            var visibility = Res.Attr(e, "visibility");
            if (visibility != null) view.Visibility = Enum.Parse<ViewStates>(visibility, true);
            if (Res.Attr(e, "enabled") == "false") view.Enabled = false;
            view.Background = Drawable(Res.Attr(e, "background"));
            if (view is TextView text)
            {
                text.Text = Res.Text(Res.Attr(e, "text")) ?? "";
                text.Hint = Res.Text(Res.Attr(e, "hint"));
                text.Password = Res.Attr(e, "inputType")?.Contains("Password") == true;
            }
            if (view is CompoundButton button) button.Checked = Res.Attr(e, "checked") == "true";
            if (view is LinearLayout linear) linear.Orientation = Res.Attr(e, "orientation") == "vertical" ? Orientation.Vertical : Orientation.Horizontal;
            // Only a number is read here, so a numColumns of auto_fit, which Android accepts,
            // gives one column.
            if (view is GridView grid) grid.NumColumns = int.TryParse(Res.Attr(e, "numColumns"), out var n) ? n : 1;
            if (view is ImageView image) image.Source = Drawable(Res.Attr(e, "src"));
            if (view is ViewGroup group)
                foreach (var child in e.Elements()) group.AddView(Create(child));
            return view;
        }

        static string Drawable(string value) => value?.Substring(value.IndexOf('/') + 1);

        View New(string element) => element switch
        {
            "View" => new View(_context),
            "LinearLayout" => new LinearLayout(_context),
            "RelativeLayout" => new RelativeLayout(_context),
            "ScrollView" => new ScrollView(_context),
            "TextView" => new TextView(_context),
            "EditText" => new EditText(_context),
            "Button" => new Button(_context),
            "ImageButton" => new ImageButton(_context),
            "ImageView" => new ImageView(_context),
            "ProgressBar" => new ProgressBar(_context),
            "CheckBox" => new CheckBox(_context),
            "Switch" => new Switch(_context),
            "ListView" => new ListView(_context),
            "ExpandableListView" => new ExpandableListView(_context),
            "GridView" => new GridView(_context),
            "androidx.viewpager.widget.ViewPager" => new AndroidX.ViewPager.Widget.ViewPager(_context),
            _ => CustomView(element)
        };

        /// <summary>A view class of the app, named in full, made with its (Context, IAttributeSet) constructor.</summary>
        View CustomView(string element)
        {
            var type = Platform.App.GetType(element) ?? throw new InvalidOperationException("cannot inflate <" + element + ">");
            // The custom view's constructor gets a null attribute set, so it sees none of the
            // element's attributes as it would on Android. Only what Create sets afterwards
            // reaches it.
            return (View)Activator.CreateInstance(type, _context, (Android.Util.IAttributeSet)null);
        }
    }

    public interface IMenu
    {
        IMenuItem FindItem(int id);
        void Clear();
        IMenuItem Add(int groupId, int itemId, int order, string title);
    }

    public interface ISubMenu : IMenu { }

    public interface IMenuItem
    {
        int ItemId { get; }
        ISubMenu SubMenu { get; }
        IMenuItem SetVisible(bool visible);
    }

    internal class Menu : Java.Lang.Object, IMenu
    {
        internal readonly List<MenuItem> Items = new List<MenuItem>();

        public IMenuItem FindItem(int id)
        {
            foreach (var item in Items)
            {
                if (item.ItemId == id) return item;
                var inner = item.Sub?.FindItem(id);
                if (inner != null) return inner;
            }
            return null;
        }

        public void Clear() => Items.Clear();

        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            // The group and order are ignored and items keep the order they were added in, while
            // Android records the group and sorts items by their order.
            var item = new MenuItem(itemId, title);
            Items.Add(item);
            return item;
        }
    }

    internal sealed class SubMenu : Menu, ISubMenu { }

    internal sealed class MenuItem : Java.Lang.Object, IMenuItem
    {
        internal readonly string Title;
        internal SubMenu Sub;
        internal bool Visible = true;

        public MenuItem(int itemId, string title) { ItemId = itemId; Title = title; }

        public int ItemId { get; }
        public ISubMenu SubMenu => Sub;
        public IMenuItem SetVisible(bool visible) { Visible = visible; return this; }
    }

    /// <summary>Adds the items of a Resources/menu XML file to a menu; a nested menu becomes a sub-menu.</summary>
    public class MenuInflater : Java.Lang.Object
    {
        readonly Context _context;
        internal MenuInflater(Context context) { _context = context; }

        public void Inflate(int menuRes, IMenu menu) => Fill((Menu)menu, Res.Xml("menu", "Menu", menuRes));

        static void Fill(Menu menu, XElement xml)
        {
            foreach (var e in xml.Elements())
            {
                // A group's items are added as if at top level. The group's own attributes, such
                // as visible, which Android applies to its items, are not read, and neither is an
                // item's orderInCategory.
                if (e.Name.LocalName == "group") { Fill(menu, e); continue; }
                if (e.Name.LocalName != "item") continue;
                var id = Res.Attr(e, "id");
                var item = new MenuItem(id == null ? 0 : Res.ViewId(id), Res.Text(Res.Attr(e, "title")) ?? "");
                item.Visible = Res.Attr(e, "visible") != "false";
                var sub = e.Element("menu");
                if (sub != null) Fill(item.Sub = new SubMenu(), sub);
                menu.Items.Add(item);
            }
        }
    }
}

namespace Android.Views.Animations
{
    public enum Dimension { RelativeToSelf = 1 }

    public class Animation : Java.Lang.Object
    {
        /// <summary>
        /// The settings are discarded and nothing moves; RotateAnimation likewise ignores its
        /// angles and pivots. Android's animations keep these values and run them on a view.
        /// </summary>
        public long Duration { set { } }
        public int RepeatCount { set { } }
        public bool FillAfter { set { } }
    }

    public class RotateAnimation : Animation
    {
        public RotateAnimation(float fromDegrees, float toDegrees, Dimension pivotXType, float pivotXValue, Dimension pivotYType, float pivotYValue) { }
    }
}

namespace Android.Views.InputMethods
{
    // Imported by the app, nothing of it used; the type only makes the namespace exist.
    internal static class NamespaceMarker { }
}
