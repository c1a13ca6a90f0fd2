// Stand-in for the AndroidX libraries the app uses: fragments with their manager, transactions and
// lifecycle (AndroidX.Fragment.App), the view pager and its adapters, and FileProvider.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidStandIn;

namespace AndroidX.Fragment.App
{
    /// <summary>An activity that hosts fragments; their lifecycle follows its own.</summary>
    public class FragmentActivity : Activity
    {
        FragmentManager _fragments;
        internal int FragmentState;

        public FragmentManager SupportFragmentManager => _fragments ??= new FragmentManager(this, null);

        internal override void PerformCreate()
        {
            FragmentState = Fragment.Created;
            base.PerformCreate();
            FragmentState = Fragment.Started;
            SupportFragmentManager.ExecutePending();
            SupportFragmentManager.MoveAll(Fragment.Started);
        }

        internal override void PerformResume()
        {
            if (Resumed || Destroyed) return;
            base.PerformResume();
            FragmentState = Fragment.ResumedState;
            SupportFragmentManager.MoveAll(Fragment.ResumedState);
        }

        internal override void PerformPause()
        {
            FragmentState = Fragment.Started;
            SupportFragmentManager.MoveAll(Fragment.Started);
            base.PerformPause();
        }

        internal override void PerformStop()
        {
            if (!Finishing)
                foreach (var f in SupportFragmentManager.All()) f.OnSaveInstanceState(new Bundle());
            base.PerformStop();
            FragmentState = Fragment.ViewCreated;
            SupportFragmentManager.MoveAll(Fragment.ViewCreated);
        }

        internal override void PerformDestroy()
        {
            FragmentState = 0;
            SupportFragmentManager.MoveAll(0);
            base.PerformDestroy();
        }

        internal override bool CreateFragmentMenus(IMenu menu)
        {
            bool any = false;
            foreach (var f in SupportFragmentManager.MenuFragments())
            {
                f.OnCreateOptionsMenu(menu, MenuInflater);
                any = true;
            }
            return any;
        }

        internal override bool FragmentItemSelected(IMenuItem item) =>
            SupportFragmentManager.MenuFragments().Any(f => f.OnOptionsItemSelected(item));

        internal override void OnBackPressed()
        {
            if (!SupportFragmentManager.PopBackStack()) base.OnBackPressed();
        }
    }

    public class Fragment : Java.Lang.Object
    {
        // Lifecycle states, in order.
        internal const int Created = 1, ViewCreated = 2, Started = 3, ResumedState = 4;
        internal int State;
        internal FragmentManager Manager;
        internal int ContainerId;
        internal ViewGroup Container;
        internal View RootView;
        internal bool HasMenu, MenuVisible = true;
        FragmentManager _children;

        public Fragment() { }

        public FragmentActivity Activity => Manager?.Host;
        public bool HasOptionsMenu { set { HasMenu = value; Activity?.InvalidateMenu(); } }
        public FragmentManager FragmentManager => Manager;
        public FragmentManager ChildFragmentManager => _children ??= new FragmentManager(Manager.Host, this);
        public Fragment ParentFragment => Manager?.Parent;
        public Context Context => Activity;
        public Resources Resources => Activity.Resources;
        /// <summary>
        /// Always null in this stub, so a fragment never gets back any arguments bundle it was
        /// given; AndroidX returns that bundle.
        /// </summary>
        public Bundle Arguments => null;

        public string GetString(int resId) => Activity.GetString(resId);
        public void StartActivity(Intent intent) => Activity.StartActivity(intent);
        public void StartActivityForResult(Intent intent, int requestCode) => Activity.StartForResult(intent, requestCode, this);

        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnDestroyView() { }
        public virtual void OnSaveInstanceState(Bundle outState) { }
        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual void OnActivityResult(int requestCode, int resultCode, Intent data) { }

        internal IEnumerable<Fragment> Children => _children?.All() ?? Enumerable.Empty<Fragment>();
        internal IEnumerable<Fragment> ChildMenus => _children?.MenuFragments() ?? Enumerable.Empty<Fragment>();

        /// <summary>Steps the fragment up or down its lifecycle to the given state; child fragments follow.</summary>
        internal void MoveTo(int target)
        {
            while (State < target)
            {
                if (State == 0) OnCreate(null);
                else if (State == Created) CreateView();
                else if (State == ViewCreated) { }
                else OnResume();
                State++;
                _children?.ExecutePending();
                _children?.MoveAll(State);
            }
            while (State > target)
            {
                _children?.MoveAll(State - 1);
                if (State == ResumedState) OnPause();
                if (State == ViewCreated && RootView != null)
                {
                    OnDestroyView();
                    RootView.Parent?.RemoveView(RootView);
                    RootView = null;
                }
                State--;
            }
        }

        void CreateView()
        {
            if (ContainerId != 0) Container = Manager.FindContainer(ContainerId, this);
            RootView = OnCreateView(LayoutInflater.From(Activity), Container, null);
            if (RootView != null)
            {
                Container?.AddView(RootView);
                OnViewCreated(RootView, null);
            }
            OnActivityCreated(null);
            ViewReady();
        }

        internal virtual void ViewReady() { }
    }

    /// <summary>A fragment shown as a dialog; closing the dialog removes the fragment.</summary>
    public class DialogFragment : Fragment
    {
        bool _cancelable = true;

        public bool Cancelable { set => _cancelable = value; }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new AlertDialog(Activity);

        /// <summary>
        /// The tag is ignored here, so the fragment cannot later be found by it; AndroidX adds the
        /// fragment under that tag before it commits.
        /// </summary>
        public void Show(FragmentManager manager, string tag) => manager.BeginTransaction().Add(0, this).Commit();

        public virtual void OnCancel(IDialogInterface dialog) { }

        internal override void ViewReady()
        {
            var dialog = OnCreateDialog(null);
            dialog.Cancelable = _cancelable;
            dialog.OnDismiss = () => Manager?.Remove(this, false);
            dialog.OnCancel = () => OnCancel(dialog);
            dialog.Show();
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        internal readonly FragmentActivity Host;
        internal readonly Fragment Parent;
        internal readonly List<Fragment> Added = new List<Fragment>();
        internal readonly List<FragmentTransaction> BackStack = new List<FragmentTransaction>();
        readonly List<FragmentTransaction> _pending = new List<FragmentTransaction>();

        internal FragmentManager(FragmentActivity host, Fragment parent) { Host = host; Parent = parent; }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        int HostState => Parent?.State ?? Host.FragmentState;

        /// <summary>A committed transaction runs after the current event (or when the host is started).</summary>
        internal void Enqueue(FragmentTransaction transaction)
        {
            _pending.Add(transaction);
            Looper.Post(ExecutePending);
        }

        internal void ExecutePending()
        {
            while (_pending.Count > 0 && HostState >= Fragment.Created)
            {
                var t = _pending[0];
                _pending.RemoveAt(0);
                t.Run();
                if (t.OnBackStack) BackStack.Add(t);
            }
        }

        internal void MoveAll(int state)
        {
            foreach (var f in Added.ToList()) f.MoveTo(state);
        }

        internal void Add(Fragment f, int containerId, ViewGroup container)
        {
            f.Manager = this;
            f.ContainerId = containerId;
            f.Container = container;
            Added.Add(f);
            f.MoveTo(HostState);
            if (f.HasMenu) Host.InvalidateMenu();
        }

        /// <summary>Takes a fragment off; one kept for the back stack keeps its instance state.</summary>
        internal void Remove(Fragment f, bool keep)
        {
            Added.Remove(f);
            f.MoveTo(keep ? Fragment.Created : 0);
            if (f.HasMenu) Host.InvalidateMenu();
            if (!keep) f.Manager = null;
        }

        internal ViewGroup FindContainer(int id, Fragment f)
        {
            var root = Parent != null ? Parent.RootView : Host.Window;
            return root?.FindViewById(id) as ViewGroup
                ?? throw new InvalidOperationException("No view found for id " + (Res.Name("Id", id) ?? id.ToString()) + " for fragment " + f.GetType().Name);
        }

        internal bool PopBackStack()
        {
            if (BackStack.Count == 0) return false;
            var t = BackStack[BackStack.Count - 1];
            BackStack.RemoveAt(BackStack.Count - 1);
            t.Reverse();
            return true;
        }

        internal IEnumerable<Fragment> All() => Added.ToList().SelectMany(f => new[] { f }.Concat(f.Children));

        /// <summary>The fragments whose options menus show: added, with a view, and not an off-screen page.</summary>
        internal IEnumerable<Fragment> MenuFragments() =>
            Added.Where(f => f.State >= Fragment.ViewCreated && f.MenuVisible).ToList()
                .SelectMany(f => (f.HasMenu ? new[] { f } : new Fragment[0]).Concat(f.ChildMenus));
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager _fm;
        readonly List<(char op, int container, Fragment fragment)> _ops = new();
        readonly List<(bool added, Fragment fragment, int container)> _done = new();
        internal bool OnBackStack;

        internal FragmentTransaction(FragmentManager fm) { _fm = fm; }

        public FragmentTransaction Add(int containerViewId, Fragment fragment) { _ops.Add(('a', containerViewId, fragment)); return this; }
        public FragmentTransaction Replace(int containerViewId, Fragment fragment) { _ops.Add(('r', containerViewId, fragment)); return this; }
        public FragmentTransaction Remove(Fragment fragment) { _ops.Add(('d', 0, fragment)); return this; }
        /// <summary>
        /// The name is dropped in this stub; AndroidX keeps it with the back-stack entry.
        /// </summary>
        public FragmentTransaction AddToBackStack(string name) { OnBackStack = true; return this; }

        public int Commit()
        {
            _fm.Enqueue(this);
            return OnBackStack ? _fm.BackStack.Count : -1;
        }

        /// <summary>
        /// Same as Commit here, because this stub's Commit never checks whether the host has
        /// already saved its state; AndroidX's Commit throws IllegalStateException in that case,
        /// and only this variant allows it.
        /// </summary>
        public int CommitAllowingStateLoss() => Commit();

        internal void Run()
        {
            foreach (var (op, container, fragment) in _ops)
            {
                if (op == 'd' || op == 'r')
                    foreach (var old in op == 'd' ? new List<Fragment> { fragment } : _fm.Added.Where(f => f.ContainerId == container).ToList())
                    {
                        _done.Add((false, old, old.ContainerId));
                        _fm.Remove(old, OnBackStack);
                    }
                if (op == 'a' || op == 'r')
                {
                    _fm.Add(fragment, container, null);
                    _done.Add((true, fragment, container));
                }
            }
        }

        /// <summary>Undoes the transaction (the back key on a back-stack entry).</summary>
        internal void Reverse()
        {
            for (int i = _done.Count - 1; i >= 0; i--)
            {
                var (added, fragment, container) = _done[i];
                if (added) _fm.Remove(fragment, false);
                else _fm.Add(fragment, container, null);
            }
        }
    }

    public abstract class FragmentPagerAdapter : AndroidX.ViewPager.Widget.PagerAdapter
    {
        readonly FragmentManager _fm;
        protected FragmentPagerAdapter(FragmentManager fm) { _fm = fm; }
        public abstract Fragment GetItem(int position);
        internal override FragmentManager PageManager => _fm;
        internal override Fragment Instantiate(int position) => GetItem(position);
    }

    /// <summary>
    /// Identical to FragmentPagerAdapter in this stub: pages keep their fragments and views, and no
    /// fragment state is saved or restored; AndroidX destroys pages that leave the off-screen limit
    /// and keeps only their saved state.
    /// </summary>
    public abstract class FragmentStatePagerAdapter : AndroidX.ViewPager.Widget.PagerAdapter
    {
        readonly FragmentManager _fm;
        protected FragmentStatePagerAdapter(FragmentManager fm) { _fm = fm; }
        public abstract Fragment GetItem(int position);
        internal override FragmentManager PageManager => _fm;
        internal override Fragment Instantiate(int position) => GetItem(position);
    }
}

namespace AndroidX.ViewPager.Widget
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public const int PositionUnchanged = -1;
        public abstract int Count { get; }
        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;
        internal abstract AndroidX.Fragment.App.FragmentManager PageManager { get; }
        internal abstract AndroidX.Fragment.App.Fragment Instantiate(int position);
    }

    /// <summary>
    /// Pages of fragments from its adapter. In the layout pass it creates the current page and
    /// OffscreenPageLimit pages on each side as its children; only the current page's options
    /// menu shows. The device prints the current page and turns pages.
    /// </summary>
    public class ViewPager : ViewGroup
    {
        PagerAdapter _adapter;
        int _limit = 1;
        internal int Current;
        internal readonly SortedDictionary<int, AndroidX.Fragment.App.Fragment> Pages = new();

        public ViewPager(Context context) : base(context) { }
        /// <summary>
        /// The attributes are ignored, so settings from layout XML have no effect on the pager
        /// here.
        /// </summary>
        public ViewPager(Context context, IAttributeSet attrs) : base(context) { }
        /// <summary>
        /// Both arguments are ignored and no context is kept.
        /// </summary>
        protected ViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(null) { }

        public PagerAdapter Adapter
        {
            get => _adapter;
            set
            {
                foreach (var page in Pages.Values) page.Manager?.Remove(page, false);
                Pages.Clear();
                _adapter = value;
                Current = 0;
                Platform.RequestLayout(this);
            }
        }

        public int OffscreenPageLimit { set { _limit = Math.Max(1, value); Platform.RequestLayout(this); } }

        /// <summary>
        /// smoothScroll is ignored; the page changes at the next layout pass with no animation.
        /// </summary>
        public void SetCurrentItem(int item, bool smoothScroll)
        {
            Current = item;
            Platform.RequestLayout(this);
        }

        /// <summary>
        /// Touches are never handled, so pages cannot be swiped here as they can in AndroidX; only
        /// SetCurrentItem turns them.
        /// </summary>
        public override bool OnInterceptTouchEvent(MotionEvent ev) => false;
        public override bool OnTouchEvent(MotionEvent e) => false;

        internal View CurrentPage => Pages.TryGetValue(Current, out var f) ? f.RootView : null;

        internal override void Layout()
        {
            if (_adapter == null) return;
            Current = Math.Max(0, Math.Min(Current, _adapter.Count - 1));
            for (int i = Math.Max(0, Current - _limit); i <= Math.Min(_adapter.Count - 1, Current + _limit); i++)
            {
                // A page once created is kept, view and all, even after it moves beyond the limit;
                // AndroidX's ViewPager has its adapter destroy pages outside the off-screen limit.
                if (Pages.ContainsKey(i)) continue;
                var page = _adapter.Instantiate(i);
                Pages[i] = page;
                page.MenuVisible = i == Current;
                _adapter.PageManager.Add(page, 0, this);
            }
            foreach (var p in Pages) p.Value.MenuVisible = p.Key == Current;
            Platform.ActivityOf(Context)?.InvalidateMenu();
        }
    }
}

namespace AndroidX.Core.Content
{
    /// <summary>Shares a file as content://authority/... when the manifest declares that provider.</summary>
    public class FileProvider : Java.Lang.Object
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            bool declared = Res.Manifest()?.Descendants("provider").Any(p => Res.Attr(p, "authorities") == authority) == true;
            if (!declared) throw new ArgumentException("Couldn't find meta-data for provider with authority " + authority);
            // The path segment is always external, whatever paths the provider declares; AndroidX
            // maps the file through the provider's paths XML and throws IllegalArgumentException
            // for a file outside every configured root, where this builds a path with .. segments.
            var relative = Path.GetRelativePath(Platform.ExternalStorage, file.AbsolutePath).Replace('\\', '/');
            return ContentResolver.Publish(file.Path, "content://" + authority + "/external/" + relative);
        }
    }
}

namespace AndroidX.Core.View
{
    // Imported by the app, nothing of it used; the type only makes the namespace exist.
    internal static class NamespaceMarker { }
}
