// Stand-in for Android.App: activities (created and driven by the stand-in, see Runtime.cs), the
// application object, managed and alert dialogs, progress and picker dialogs, services.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using AndroidStandIn;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public bool NoHistory { get; set; }
    }

    public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

    public class Application : ContextWrapper
    {
        public Application() : base(null) { }
        public static Context Context => Platform.Application;
        public override Context ApplicationContext => this;
    }

    public class ActionBar : Java.Lang.Object
    {
        readonly Activity _activity;
        internal ActionBar(Activity activity) { _activity = activity; }

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp)
        {
            _activity.HomeAsUp = showHomeAsUp;
            _activity.InvalidateMenu();
        }
    }

    /// <summary>
    /// An activity of the app. The stand-in creates it (Platform.Launch) and calls its lifecycle in
    /// Android's order; it owns the window's view tree, its managed dialogs and its options menu.
    /// </summary>
    public class Activity : ContextThemeWrapper
    {
        Intent _intent;
        Activity _caller;
        int _requestCode = -1;
        AndroidX.Fragment.App.Fragment _resultFragment;
        ActionBar _actionBar;
        readonly List<(int code, Result result, Intent data, AndroidX.Fragment.App.Fragment fragment)> _pendingResults = new();
        readonly Dictionary<int, Dialog> _managedDialogs = new Dictionary<int, Dialog>();
        bool _menuPosted;
        internal readonly ViewGroup Window;
        internal readonly List<Dialog> Dialogs = new List<Dialog>();
        internal readonly List<Widget.PopupWindow> Popups = new List<Widget.PopupWindow>();
        internal Menu OptionsMenu;
        internal bool MenuShown, HomeAsUp, NoHistory, Resumed, Destroyed, Finishing;
        internal int ThemeId;
        internal string ManifestTheme;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;

        public Activity() : base(null, 0)
        {
            Window = new ViewGroup(this);
            var attribute = GetType().GetCustomAttribute<ActivityAttribute>();
            Title = Res.Text(attribute?.Label) ?? GetType().Name;
            NoHistory = attribute?.NoHistory ?? false;
            ManifestTheme = attribute?.Theme;
        }

        internal void Attach(Intent intent, Activity caller, int requestCode, AndroidX.Fragment.App.Fragment fragment)
        {
            _intent = intent;
            _caller = caller;
            _requestCode = requestCode;
            _resultFragment = fragment;
        }

        public Intent Intent => _intent;
        public bool IsDestroyed => Destroyed;
        public Application Application => Platform.Application;
        public MenuInflater MenuInflater => new MenuInflater(this);
        public string Title { get; set; }
        public ActionBar ActionBar => _actionBar ??= new ActionBar(this);
        public IWindowManager WindowManager => new WindowManager();
        public PackageManager PackageManager => new PackageManager();

        /// <summary>
        /// Only records the id; no theme is applied to views, unlike Android.
        /// </summary>
        public override void SetTheme(int resid) { ThemeId = resid; }
        public void SetTitle(int titleId) { Title = GetString(titleId); }

        public void SetContentView(int layoutResID)
        {
            Window.RemoveAllViews();
            LayoutInflater.From(this).Inflate(layoutResID, Window, true);
        }

        public void SetContentView(View view)
        {
            Window.RemoveAllViews();
            Window.AddView(view);
        }

        public T FindViewById<T>(int id) where T : View => Window.FindViewById<T>(id);

        public override void StartActivity(Intent intent) => StartForResult(intent, -1, null);
        public void StartActivityForResult(Type activityType, int requestCode) =>
            StartForResult(new Intent(this, activityType), requestCode, null);

        internal void StartForResult(Intent intent, int requestCode, AndroidX.Fragment.App.Fragment fragment)
        {
            if (intent.Component != null) Platform.Launch(intent, this, requestCode, fragment);
            else intent.Serve(this, requestCode, fragment);
        }

        public void Finish()
        {
            if (Finishing) return;
            Finishing = true;
            Looper.Post(() => Platform.DoFinish(this));
        }

        /// <summary>
        /// Does nothing here; Android plays the given enter and exit animations.
        /// </summary>
        public void OverridePendingTransition(int enterAnim, int exitAnim) { }

        public void ShowDialog(int id)
        {
            if (!_managedDialogs.TryGetValue(id, out var dialog))
            {
                dialog = OnCreateDialog(id) ?? throw new ArgumentException("no dialog with id " + id + " was ever shown via Activity#showDialog");
                _managedDialogs[id] = dialog;
            }
            dialog.Show();
        }

        public void RemoveDialog(int id)
        {
            if (_managedDialogs.Remove(id, out var dialog)) dialog.Dismiss();
        }

        /// <summary>
        /// Every permission is granted without a prompt, and the result always reports Granted; on
        /// Android the user is asked and may deny, and the callback carries the real answers.
        /// </summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            Platform.Grant(permissions);
            Looper.Post(() => OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => Permission.Granted).ToArray()));
        }

        public Permission CheckSelfPermission(string permission) =>
            Platform.IsGranted(permission) ? Permission.Granted : Permission.Denied;

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        protected virtual void OnRestoreInstanceState(Bundle savedInstanceState) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        protected virtual Dialog OnCreateDialog(int id) => null;
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults) { }
        public virtual void OnConfigurationChanged(Configuration newConfig) { }
        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        // Lifecycle, called by the stand-in in Android's order.
        internal virtual void PerformCreate() => OnCreate(null);

        internal virtual void PerformResume()
        {
            if (Resumed || Destroyed) return;
            Resumed = true;
            foreach (var r in _pendingResults.ToList())
            {
                _pendingResults.Remove(r);
                DispatchResult(r.code, r.result, r.data, r.fragment);
            }
            OnResume();
            InvalidateMenu();
        }

        internal virtual void PerformPause() { Resumed = false; }
        /// <summary>An activity that may come back saves its state when it stops; a finishing one does not.</summary>
        internal virtual void PerformStop()
        {
            if (!Finishing) OnSaveInstanceState(new Bundle());
        }

        internal virtual void PerformDestroy()
        {
            Destroyed = true;
            Dialogs.Clear();
            Popups.Clear();
        }

        internal void DeliverResultToCaller()
        {
            if (_caller != null && _requestCode >= 0 && !_caller.Destroyed)
                _caller._pendingResults.Add((_requestCode, ResultCode, ResultData, _resultFragment));
        }

        internal virtual void DispatchResult(int requestCode, Result resultCode, Intent data, AndroidX.Fragment.App.Fragment fragment)
        {
            if (fragment != null) fragment.OnActivityResult(requestCode, (int)resultCode, data);
            else OnActivityResult(requestCode, resultCode, data);
        }

        /// <summary>Rebuilds the options menu after the current event, as invalidateOptionsMenu does.</summary>
        internal void InvalidateMenu()
        {
            if (_menuPosted) return;
            _menuPosted = true;
            Looper.Post(() =>
            {
                _menuPosted = false;
                if (Destroyed) return;
                OptionsMenu ??= new Menu();
                OptionsMenu.Clear();
                MenuShown = OnCreateOptionsMenu(OptionsMenu) | CreateFragmentMenus(OptionsMenu);
            });
        }

        internal virtual bool CreateFragmentMenus(IMenu menu) => false;
        internal virtual bool FragmentItemSelected(IMenuItem item) => false;

        /// <summary>A tap on an options-menu item: the activity first, then its fragments.</summary>
        internal void SelectMenuItem(IMenuItem item)
        {
            if (!OnOptionsItemSelected(item)) FragmentItemSelected(item);
        }

        /// <summary>The back key.</summary>
        internal virtual void OnBackPressed() => Finish();
    }

    /// <summary>A window in front of an activity; the device shows the top one and its buttons.</summary>
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        internal readonly Context Context;
        internal bool Cancelable = true;
        internal bool Showing;
        internal Action OnDismiss, OnCancel;
        internal Dialog(Context context) { Context = context; }

        Activity Owner => Platform.ActivityOf(Context);

        internal void Show()
        {
            if (Showing) return;
            Showing = true;
            Owner?.Dialogs.Add(this);
        }

        public void Dismiss()
        {
            if (!Showing) return;
            Showing = false;
            foreach (var a in Platform.Activities) a.Dialogs.Remove(this);
            OnDismiss?.Invoke();
        }

        /// <summary>Closed without an answer (back, or a picker's Cancel): the cancel listener, then dismissed.</summary>
        internal void Cancel()
        {
            OnCancel?.Invoke();
            Dismiss();
        }
    }

    public class AlertDialog : Dialog
    {
        internal string Title, Message;
        internal string[] Items;
        internal EventHandler<DialogClickEventArgs> ItemClick;
        internal readonly Dictionary<int, (string text, EventHandler<DialogClickEventArgs> handler)> Buttons = new();
        internal const int ButtonPositive = -1, ButtonNegative = -2, ButtonNeutral = -3;

        internal AlertDialog(Context context) : base(context) { }

        /// <summary>A tap on a button (Which: -1 positive, -2 negative, -3 neutral); the dialog then closes.</summary>
        internal void Click(int which)
        {
            Buttons[which].handler?.Invoke(this, new DialogClickEventArgs(which));
            Dismiss();
        }

        internal void Choose(int index)
        {
            ItemClick?.Invoke(this, new DialogClickEventArgs(index));
            Dismiss();
        }

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog _dialog;
            public Builder(Context context) { _dialog = new AlertDialog(context); }

            public Builder SetTitle(int titleId) => SetTitle(_dialog.Context.GetString(titleId));
            public Builder SetTitle(string title) { _dialog.Title = title; return this; }
            public Builder SetMessage(string message) { _dialog.Message = message; return this; }
            public Builder SetCancelable(bool cancelable) { _dialog.Cancelable = cancelable; return this; }

            public Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog.Buttons[ButtonNeutral] = (_dialog.Context.GetString(textId), handler);
                return this;
            }

            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog.Items = items;
                _dialog.ItemClick = handler;
                return this;
            }

            /// <summary>
            /// Returns the same dialog on every call; Android's Builder makes a new AlertDialog
            /// each time Create is called.
            /// </summary>
            public AlertDialog Create() => _dialog;
        }
    }

    public class ProgressDialog : AlertDialog
    {
        ProgressDialog(Context context) : base(context) { }

        public static ProgressDialog Show(Context context, string title, string message)
        {
            var dialog = new ProgressDialog(context) { Title = title, Message = message, Cancelable = false };
            ((Dialog)dialog).Show();
            return dialog;
        }
    }

    /// <summary>Picks a date; the device answers with "date Y M D" (months 1-12 there, 0-11 here).</summary>
    public class DatePickerDialog : AlertDialog
    {
        internal readonly int Year, Month, Day;
        readonly IOnDateSetListener _listener;

        public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int month, int dayOfMonth) : base(context)
        {
            _listener = listener;
            Year = year; Month = month; Day = dayOfMonth;
        }

        internal void SetDate(int year, int month, int dayOfMonth)
        {
            _listener.OnDateSet(new Widget.DatePicker(Context), year, month, dayOfMonth);
            Dismiss();
        }

        public interface IOnDateSetListener
        {
            void OnDateSet(Widget.DatePicker view, int year, int month, int dayOfMonth);
        }
    }

    /// <summary>Picks a time; the device answers with "time H M".</summary>
    public class TimePickerDialog : AlertDialog
    {
        internal readonly int Hour, Minute;
        readonly IOnTimeSetListener _listener;

        public TimePickerDialog(Context context, IOnTimeSetListener listener, int hourOfDay, int minute, bool is24HourView) : base(context)
        {
            _listener = listener;
            // is24HourView is not kept in this stub, whereas Android shows the clock in that
            // format.
            Hour = hourOfDay; Minute = minute;
        }

        internal void SetTime(int hourOfDay, int minute)
        {
            _listener.OnTimeSet(new Widget.TimePicker(Context), hourOfDay, minute);
            Dismiss();
        }

        public interface IOnTimeSetListener
        {
            void OnTimeSet(Widget.TimePicker view, int hourOfDay, int minute);
        }
    }

    /// <summary>Handles each intent it is started with; the stand-in runs it on the UI thread.</summary>
    public abstract class IntentService : ContextWrapper
    {
        protected IntentService() : base(Platform.Application) { }
        protected abstract void OnHandleIntent(Intent intent);
        internal void Handle(Intent intent) => OnHandleIntent(intent);
    }
}
