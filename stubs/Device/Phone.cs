// The phone's screen and touch: it prints what the app shows and carries out the typed commands on
// the top activity (or on its open dialog, popup or pending file picker).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidStandIn;
using AndroidX.ViewPager.Widget;

namespace Device
{
    public sealed class Phone
    {
        bool _showMenu;

        /// <summary>Runs the app until idle, prints the screen and the prompt.</summary>
        public void Settle()
        {
            if (!Looper.RunUntilIdle(TimeSpan.FromSeconds(120))) Platform.Notices.Add("still busy after 120 s");
            Program.Screen.Write(Screen());
            Program.Screen.Write("> ");
            Program.Screen.Flush();
        }

        public void Execute(string line)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string Arg(int i) => i < words.Length ? words[i] : throw new CommandException("missing argument: " + line);
            int Num(int i) => int.TryParse(Arg(i), out var n) ? n : throw new CommandException("not a number: " + Arg(i));
            switch (words[0])
            {
                case "tap": Touchable(Arg(1)).PerformClick(); break;
                case "long": LongClick(List<ListView>(Arg(1)), Num(2)); break;
                case "check": Touchable<CompoundButton>(Arg(1)).PerformClick(); break;
                case "type": Type(Touchable<TextView>(Arg(1)), line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries).ElementAtOrDefault(2) ?? ""); break;
                case "item": Item(Arg(1), Num(2)); break;
                case "group": List<ExpandableListView>(Arg(1)).ToggleGroup(Num(2)); break;
                case "child": Child(List<ExpandableListView>(Arg(1)), Num(2), Num(3)); break;
                case "page": Touchable<ViewPager>(Arg(1)).SetCurrentItem(Num(2), true); break;
                case "menu": if (words.Length == 1) _showMenu = true; else SelectMenu(line.Substring(5).Trim()); break;
                case "button": Button(Arg(1)); break;
                case "choose": Choose(Num(1)); break;
                case "date": Dialog<DatePickerDialog>().SetDate(Num(1), Num(2) - 1, Num(3)); break;
                case "time": Dialog<TimePickerDialog>().SetTime(Num(1), Num(2)); break;
                case "pick": Pick(line.Substring(4).Trim()); break;
                case "back": Back(); break;
                case "start": Start(words.Skip(1).ToArray()); break;
                default: throw new CommandException("unknown command " + words[0] + " (tap long type check item group child page menu button choose date time pick back start quit)");
            }
        }

        // ---- commands ----

        static Activity Top => Platform.Top ?? throw new CommandException("no activity is running (start ACTIVITY)");

        /// <summary>The views the user can touch now: the top popup, else the activity (not behind a dialog or picker).</summary>
        static View TouchRoot
        {
            get
            {
                if (Platform.Pick != null) throw new CommandException("the " + Platform.Pick.Title + " is waiting: pick PATH, or back");
                var top = Top;
                if (top.Dialogs.Count > 0) throw new CommandException("a dialog is open: button, choose, date, time or back");
                return top.Popups.Count > 0 ? top.Popups.Last().ContentView : top.Window;
            }
        }

        static View Touchable(string id) => Touchable<View>(id);

        /// <summary>A visible view by id name (or #number), ID@N for the N-th (from 0) of that id.</summary>
        static T Touchable<T>(string id) where T : View
        {
            var parts = id.Split('@');
            int index = parts.Length > 1 && int.TryParse(parts[1], out var n) ? n : 0;
            var matches = Visible(TouchRoot).Where(v => string.Equals(Handle(v), parts[0], StringComparison.OrdinalIgnoreCase) || parts[0] == v.Id.ToString() && v.Id != 0).ToList();
            if (index >= matches.Count) throw new CommandException("no view " + id + " on screen");
            return matches[index] as T ?? throw new CommandException(id + " is a " + matches[index].GetType().Name + ", not a " + typeof(T).Name);
        }

        static T List<T>(string id) where T : View => Touchable<T>(id);

        static int Row(AdapterView list, int position)
        {
            if (position < 0 || position >= list.Rows.Count) throw new CommandException("no row " + position + " (" + list.Rows.Count + " rows)");
            return position;
        }

        static void LongClick(ListView list, int position) => list.LongClickItem(Row(list, position));

        static void Type(TextView view, string text)
        {
            view.SetFocus(true);
            view.Text = text;
            view.SetFocus(false);
        }

        static void Item(string id, int position)
        {
            var list = Touchable<AdapterView>(id);
            Row(list, position);
            if (list is ListView lv && !(list is ExpandableListView)) lv.ClickItem(position);
            else TapRow(list.ChildViews[position]);
        }

        /// <summary>A tap on a row of a grid or expandable list reaches the first view in it that listens for clicks.</summary>
        static void TapRow(View row) => (Visible(row).FirstOrDefault(c => c.HasClick) ?? row).PerformClick();

        static void Child(ExpandableListView list, int group, int child)
        {
            if (!list.Expanded.Contains(group)) throw new CommandException("group " + group + " is not expanded (group ID " + group + ")");
            int row = list.Rows.IndexOf("g" + group + "." + child);
            if (row < 0) throw new CommandException("no child " + child + " in group " + group);
            TapRow(list.ChildViews[row]);
        }

        static void SelectMenu(string name)
        {
            _ = TouchRoot;
            var top = Top;
            if (top.HomeAsUp && (name == "home" || name == "up"))
            {
                top.SelectMenuItem(new Android.Views.MenuItem(Android.Resource.Id.Home, "Up"));
                return;
            }
            if (!top.MenuShown || top.OptionsMenu == null) throw new CommandException("this screen has no options menu");
            var item = Items(top.OptionsMenu).FirstOrDefault(i => string.Equals(ItemName(i), name, StringComparison.OrdinalIgnoreCase))
                ?? Items(top.OptionsMenu).FirstOrDefault(i => string.Equals(i.Title, name, StringComparison.OrdinalIgnoreCase))
                ?? throw new CommandException("no menu item " + name);
            top.SelectMenuItem(item);
        }

        static IEnumerable<Android.Views.MenuItem> Items(Android.Views.Menu menu) =>
            menu.Items.Where(i => i.Visible).SelectMany(i => new[] { i }.Concat(i.Sub == null ? Enumerable.Empty<Android.Views.MenuItem>() : Items(i.Sub)));

        static string ItemName(Android.Views.MenuItem item) => Res.Name("Id", item.ItemId) ?? "#" + item.ItemId;

        static T Dialog<T>() where T : Dialog
        {
            if (Platform.Pick != null) throw new CommandException("the " + Platform.Pick.Title + " is waiting: pick PATH, or back");
            return Top.Dialogs.LastOrDefault() as T ?? throw new CommandException("no " + typeof(T).Name + " is open");
        }

        static void Button(string which)
        {
            var dialog = Dialog<AlertDialog>();
            int code = which switch
            {
                "positive" => AlertDialog.ButtonPositive,
                "negative" => AlertDialog.ButtonNegative,
                "neutral" => AlertDialog.ButtonNeutral,
                _ => throw new CommandException("button positive, negative or neutral")
            };
            if (dialog is DatePickerDialog date && code == AlertDialog.ButtonPositive) date.SetDate(date.Year, date.Month, date.Day);
            else if (dialog is TimePickerDialog time && code == AlertDialog.ButtonPositive) time.SetTime(time.Hour, time.Minute);
            else if (dialog.Buttons.ContainsKey(code)) dialog.Click(code);
            else if ((dialog is DatePickerDialog || dialog is TimePickerDialog) && code == AlertDialog.ButtonNegative) dialog.Cancel();
            else throw new CommandException("the dialog has no " + which + " button");
        }

        static void Choose(int index)
        {
            var dialog = Dialog<AlertDialog>();
            if (dialog.Items == null || index < 0 || index >= dialog.Items.Length) throw new CommandException("no item " + index + " in the dialog");
            dialog.Choose(index);
        }

        static void Pick(string path)
        {
            var pick = Platform.Pick ?? throw new CommandException("nothing asks for a file");
            if (!File.Exists(path)) throw new CommandException("no file " + path);
            pick.Complete(Path.GetFullPath(path));
        }

        /// <summary>The back key: cancels a picker, closes a popup or a cancelable dialog, pops a fragment, or finishes the activity.</summary>
        static void Back()
        {
            if (Platform.Pick != null) { Platform.Pick.Complete(null); return; }
            var top = Top;
            if (top.Popups.Count > 0) { top.Popups.Last().Dismiss(); return; }
            if (top.Dialogs.Count > 0)
            {
                var dialog = top.Dialogs.Last();
                // On Android the back key silently leaves a dialog that cannot be cancelled open;
                // here the command is refused with an error instead.
                if (!dialog.Cancelable) throw new CommandException("this dialog cannot be cancelled");
                dialog.Cancel();
                return;
            }
            top.OnBackPressed();
        }

        static void Start(string[] words)
        {
            if (words.Length == 0) throw new CommandException("start ACTIVITY [key=value ...]");
            var extras = words.Skip(1).Select(w => w.Split('=', 2)).ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : "");
            try { Platform.StartFromOutside(words[0], extras); }
            catch (ArgumentException e) { throw new CommandException(e.Message); }
        }

        // ---- the screen ----

        static string NameOf(View v) => v.Name ?? Res.Name("Id", v.Id) ?? (v.Id != 0 ? "#" + v.Id : null);

        static bool Plain(View v) =>
            v.GetType() == typeof(View) || v.GetType() == typeof(ViewGroup) || v is LinearLayout || v is RelativeLayout || v is ScrollView;

        /// <summary>
        /// How the screen names a view and a command finds it: its id name (or #number), else its
        /// type; null for what the screen leaves out (unnamed plain layouts, unnamed empty texts).
        /// </summary>
        static string Handle(View v)
        {
            var name = NameOf(v);
            if (name != null) return name;
            if (Plain(v) || v is TextView t && t.Text.Length == 0) return null;
            return v.GetType().Name;
        }

        /// <summary>The views on screen, in order: visible ones, and of a pager only its current page.</summary>
        static IEnumerable<View> Visible(View root)
        {
            if (root == null || root.Visibility != ViewStates.Visible) yield break;
            yield return root;
            var children = root is ViewPager pager ? new[] { pager.CurrentPage } : root.Children;
            foreach (var c in children)
                foreach (var v in Visible(c)) yield return v;
        }

        string Screen()
        {
            var sb = new StringBuilder();
            foreach (var notice in Platform.Notices) sb.Append("* ").AppendLine(notice.Replace("\n", "\n  "));
            Platform.Notices.Clear();
            var top = Platform.Top;
            if (top == null) return sb.AppendLine("[no activity: the app is closed]").ToString();
            string theme = top.ThemeId != 0 ? Res.StyleName(top.ThemeId) : top.ManifestTheme;
            sb.Append('[').Append(top.GetType().Name).Append("] \"").Append(top.Title).Append('"');
            if (theme != null) sb.Append(" theme=").Append(theme);
            if (top.HomeAsUp) sb.Append(" (up: menu home)");
            sb.AppendLine();
            var counts = new Dictionary<string, int>();
            Tree(sb, top.Window, 1, counts);
            foreach (var popup in top.Popups)
            {
                sb.AppendLine("-- popup --");
                Tree(sb, popup.ContentView, 1, new Dictionary<string, int>());
            }
            if (_showMenu) sb.Append(Menu());
            _showMenu = false;
            foreach (var dialog in top.Dialogs) Dialog(sb, dialog);
            if (Platform.Pick != null) sb.AppendLine("-- " + Platform.Pick.Title + " is waiting for a file: pick PATH (back cancels) --");
            return sb.ToString();
        }

        /// <summary>Prints a view and its children; plain unnamed layouts and empty unnamed texts are left out.</summary>
        static void Tree(StringBuilder sb, View v, int depth, Dictionary<string, int> counts)
        {
            if (v == null || v.Visibility == ViewStates.Gone) return;
            var lines = new StringBuilder();
            string line = Line(v, counts);
            if (v.Visibility == ViewStates.Invisible)
            {
                if (line != null) Indent(sb, depth).Append(line).AppendLine(" (invisible)");
                return;
            }
            if (line != null) Indent(sb, depth++).AppendLine(line);
            if (v is GridView grid && grid.NumColumns > 1)
            {
                // A grid prints a line per row of cells, each cell by its text.
                for (int i = 0; i < grid.ChildViews.Count; i += grid.NumColumns)
                    Indent(sb, depth).AppendLine(string.Join("  ", grid.ChildViews.Skip(i).Take(grid.NumColumns)
                        .Select((cell, k) => "[" + (i + k) + "] " + Cell(cell))));
                foreach (var cell in grid.ChildViews) Tree(new StringBuilder(), cell, 0, counts);
                return;
            }
            if (v is AdapterView list)
            {
                for (int i = 0; i < list.ChildViews.Count; i++)
                {
                    var row = new StringBuilder();
                    Tree(row, list.ChildViews[i], 0, counts);
                    var rowLines = row.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
                    if (rowLines.Length == 1) Indent(sb, depth).Append('[').Append(list.Rows[i]).Append("] ").AppendLine(rowLines[0].Trim());
                    else
                    {
                        Indent(sb, depth).Append('[').Append(list.Rows[i]).AppendLine("]");
                        foreach (var l in rowLines) Indent(sb, depth + 1).AppendLine(l);
                    }
                }
                return;
            }
            var children = v is ViewPager pager ? new[] { pager.CurrentPage } : v.Children;
            foreach (var c in children) Tree(sb, c, depth, counts);
        }

        static StringBuilder Indent(StringBuilder sb, int depth) => sb.Append(' ', depth * 2);

        static string Cell(View cell)
        {
            var first = Visible(cell).FirstOrDefault(c => Handle(c) != null);
            return first is TextView t ? "\"" + t.Text + "\"" + Marking(t) : first == null ? "" : Handle(first);
        }

        /// <summary>The colour resources a cell got: " (text red, bg white)", or "" when none.</summary>
        static string Marking(TextView t)
        {
            var marks = new[] { t.TextColor == null ? null : "text " + t.TextColor, t.Background == null ? null : "bg " + t.Background }.Where(m => m != null);
            return marks.Any() ? " (" + string.Join(", ", marks) + ")" : "";
        }

        static string Line(View v, Dictionary<string, int> counts)
        {
            string name = NameOf(v), handle = Handle(v);
            if (handle == null) return null;
            var sb = new StringBuilder(v.GetType().Name);
            counts.TryGetValue(handle, out int n);
            if (v.Visibility == ViewStates.Visible) counts[handle] = n + 1;
            if (name != null) sb.Append(' ').Append(name);
            if (n > 0) sb.Append('@').Append(n);
            if (v is CompoundButton button)
                sb.Append(button.Checked ? " [x]" : " [ ]").Append(v is Switch s ? " " + (button.Checked ? s.On : s.Off) : "");
            if (v is TextView text)
            {
                if (text.Text.Length > 0) sb.Append(" \"").Append(text.Password ? new string('*', text.Text.Length) : text.Text.Replace("\n", "\\n")).Append('"');
                if (!string.IsNullOrEmpty(text.Hint)) sb.Append(" hint=\"").Append(text.Hint).Append('"');
            }
            if (v is ImageView image)
            {
                if (image.Bitmap != null) sb.Append(" (picture, ").Append(image.Bitmap.Bytes.Length).Append(" bytes)");
                else if ((image.Source ?? image.Background) != null) sb.Append(" (").Append(image.Source ?? image.Background).Append(')');
            }
            if (v is ViewPager pager && pager.Adapter != null)
            {
                sb.Append(" page ").Append(pager.Current).Append(" of ").Append(pager.Adapter.Count).Append(':');
                for (int i = 0; i < pager.Adapter.Count; i++)
                {
                    var title = pager.Adapter.GetPageTitleFormatted(i)?.ToString() ?? i.ToString();
                    sb.Append(i == 0 ? " " : " | ").Append(i == pager.Current ? "[" + title + "]" : title);
                }
            }
            if (v is AdapterView list) sb.Append(" (").Append(list.Rows.Count).Append(" rows)");
            if (!v.Enabled) sb.Append(" (disabled)");
            if (v is TextView coloured && coloured.TextColor != null) sb.Append(" (text ").Append(coloured.TextColor).Append(')');
            return sb.ToString();
        }

        static void Dialog(StringBuilder sb, Dialog dialog)
        {
            switch (dialog)
            {
                case DatePickerDialog d:
                    sb.AppendLine($"-- date picker {d.Year:0000}-{d.Month + 1:00}-{d.Day:00}: date Y M D (button positive keeps it, button negative cancels) --");
                    return;
                case TimePickerDialog t:
                    sb.AppendLine($"-- time picker {t.Hour:00}:{t.Minute:00}: time H M (button positive keeps it, button negative cancels) --");
                    return;
                case ProgressDialog p:
                    sb.AppendLine($"-- progress \"{p.Title}\": {p.Message} --");
                    return;
                case AlertDialog a:
                    sb.Append("-- dialog");
                    if (a.Title != null) sb.Append(" \"").Append(a.Title).Append('"');
                    sb.AppendLine(a.Cancelable ? " --" : " (not cancelable) --");
                    if (!string.IsNullOrEmpty(a.Message)) sb.Append("  ").AppendLine(a.Message.Replace("\n", "\n  "));
                    if (a.Items != null)
                        for (int i = 0; i < a.Items.Length; i++) sb.Append("  choose ").Append(i).Append(": ").AppendLine(a.Items[i]);
                    foreach (var b in a.Buttons.OrderByDescending(b => b.Key))
                        sb.Append("  button ").Append(b.Key == AlertDialog.ButtonPositive ? "positive" : b.Key == AlertDialog.ButtonNegative ? "negative" : "neutral")
                          .Append(": \"").Append(b.Value.text).AppendLine("\"");
                    return;
                default:
                    sb.AppendLine("-- dialog --");
                    return;
            }
        }

        static string Menu()
        {
            var top = Top;
            var sb = new StringBuilder("-- options menu --").AppendLine();
            if (top.HomeAsUp) sb.AppendLine("  home \"Up\"");
            if (!top.MenuShown || top.OptionsMenu == null) return sb.AppendLine("  (none)").ToString();
            void Add(Android.Views.Menu menu, int depth)
            {
                foreach (var item in menu.Items.Where(i => i.Visible))
                {
                    sb.Append(' ', depth * 2).Append(ItemName(item)).Append(" \"").Append(item.Title).AppendLine("\"");
                    if (item.Sub != null) Add(item.Sub, depth + 1);
                }
            }
            Add(top.OptionsMenu, 1);
            return sb.ToString();
        }
    }
}
