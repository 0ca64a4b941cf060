// Stand-in for the phone itself: starts the app as Android does and carries out what a person does
// on the phone (the commands of DESIGN.md), then reports what the phone showed and its screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Android.App;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.SwipeRefreshLayout.Widget;

namespace StandIn
{
    public class Shell
    {
        private static Shell active;
        private readonly List<string> shown = new List<string>();
        private int reported;

        static Shell()
        {
            Phone.Shown += text =>
            {
                var shell = active;
                if (shell != null)
                {
                    lock (shell.shown)
                    {
                        shell.shown.Add(text);
                    }
                }
            };
        }

        /// <summary>
        /// A new phone whose app keeps its files in DATADIR: HOME is DATADIR/files, and so is the
        /// documents folder (.NET's SpecialFolder.Personal, XDG_DOCUMENTS_DIR), as on Android.
        /// </summary>
        public Shell(string dataDir)
        {
            DataDir = Path.GetFullPath(dataDir);
            string files = Path.Combine(DataDir, "files");
            Directory.CreateDirectory(files);
            Environment.SetEnvironmentVariable("HOME", files);
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", files);
            Phone.Reset();
            active = this;
        }

        public string DataDir { get; }

        /// <summary>How long a command may keep the app busy before its screen is printed anyway.</summary>
        public int TimeoutMs { get; set; } = 20000;

        /// <summary>Every line the phone has shown so far ("[toast] ...", "[dialog] ...", ...).</summary>
        public IReadOnlyList<string> Shown
        {
            get
            {
                lock (shown)
                {
                    return shown.ToList();
                }
            }
        }

        /// <summary>Starts the app: its Application, then its MainLauncher activity.</summary>
        public void Start()
        {
            active = this;
            Host.Reset();
            Host.Start();
            Settle();
        }

        /// <summary>Carries out one command; returns what was shown since the last command, then the screen.</summary>
        public string Run(string commandLine)
        {
            string result;
            try
            {
                result = Execute(commandLine.Trim());
            }
            catch (Exception e)
            {
                result = "[error] " + e.Message;
            }
            Settle();
            var output = new StringBuilder();
            lock (shown)
            {
                shown.Skip(reported).ToList().ForEach(s => output.AppendLine(s));
                reported = shown.Count;
            }
            if (result != null)
            {
                output.AppendLine(result);
            }
            if (commandLine.Trim() != "quit")
            {
                output.Append(Screen());
            }
            return output.ToString();
        }

        /// <summary>Waits until the app is idle, then lays out its lists.</summary>
        private void Settle()
        {
            if (!Host.Ui.WaitIdle(TimeoutMs))
            {
                Phone.Show("[busy] the app is still working after " + TimeoutMs / 1000 + " s");
            }
            OnUi(() =>
            {
                foreach (var list in AllViews().OfType<ListView>())
                {
                    list.Layout();
                }
            });
            Host.Ui.WaitIdle(TimeoutMs);
        }

        private void OnUi(Action action)
        {
            using (var done = new ManualResetEventSlim())
            {
                Host.Post(() =>
                {
                    try
                    {
                        action();
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait(TimeoutMs);
            }
        }

        private string Execute(string line)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return null;
            }
            string Rest(int from) => string.Join(" ", line.Split(' ', from + 1, StringSplitOptions.RemoveEmptyEntries).Skip(from));
            switch (words[0])
            {
                case "screen":
                case "quit":
                    return null;
                case "tap" when words.Length == 2:
                    return Tap(FindView(words[1]));
                case "type" when words.Length >= 2:
                    return Type(FindView(words[1]), Rest(2));
                case "key" when words.Length == 3:
                    return Key(FindView(words[1]), words[2] == "back" ? Keycode.Back : Keycode.Enter);
                case "menu" when words.Length == 2:
                    return Menu(words[1]);
                case "back":
                    OnUi(Back);
                    return null;
                case "dialog" when words.Length >= 2:
                    return PressDialog(Rest(1));
                case "row" when words.Length >= 5:
                    return Row(words[1], int.Parse(words[2]), words[3], words[4], Rest(5));
                case "swipe" when words.Length == 3:
                    return Swipe(words[1], words[2] == "left");
                case "refresh" when words.Length == 2:
                    var layout = FindView(words[1]) as SwipeRefreshLayout ?? throw new ArgumentException(words[1] + " is not a SwipeRefreshLayout");
                    OnUi(layout.PerformRefresh);
                    return null;
                case "network" when words.Length == 2:
                    Phone.NetworkOn = words[1] == "on";
                    return null;
                case "gps" when words.Length == 2 && words[1] == "off":
                    Phone.Location = null;
                    return null;
                case "gps" when words.Length == 3:
                    Phone.Location = (double.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture),
                        double.Parse(words[2], System.Globalization.CultureInfo.InvariantCulture));
                    return null;
                case "finger" when words.Length == 2:
                    Phone.Finger = words[1];
                    return null;
                case "camera" when words.Length >= 2:
                    Phone.CameraFile = words[1] == "none" ? null : Path.GetFullPath(Rest(1));
                    return null;
                case "mic" when words.Length >= 2:
                    Phone.MicFile = Path.GetFullPath(Rest(1));
                    return null;
                case "app" when words.Length >= 2:
                    Phone.InstalledApps[words[1]] = words.Length > 2 && words[2] == "mock"
                        ? new List<string> { "android.permission.ACCESS_MOCK_LOCATION" }
                        : new List<string>();
                    return null;
                case "wait" when words.Length == 2:
                    Thread.Sleep(int.Parse(words[1]));
                    return null;
            }
            return "[error] unknown command: " + line;
        }

        // Finding views -------------------------------------------------------------------

        private static View DialogView()
        {
            return Host.TopDialogs().OfType<Fragment>().LastOrDefault()?.View;
        }

        private static IEnumerable<View> AllViews()
        {
            var roots = new[] { DialogView(), Host.Top?.ContentView };
            return roots.Where(r => r != null).SelectMany(r => r.Descendants());
        }

        /// <summary>The visible view with that id name: in the open dialog first, else the activity.</summary>
        private static View FindView(string name, View root = null)
        {
            var roots = root != null ? new[] { root } : new[] { DialogView(), Host.Top?.ContentView };
            var matches = roots.Where(r => r != null).SelectMany(r => r.Descendants()).Where(v => v.IdName == name).ToList();
            if (matches.Count == 0)
            {
                throw new ArgumentException("no view " + name);
            }
            return matches.FirstOrDefault(v => v.Shown) ?? throw new ArgumentException(name + " is not visible");
        }

        // What a person does ---------------------------------------------------------------

        private string Tap(View view)
        {
            if (!view.Enabled)
            {
                return "[error] " + view.IdName + " is disabled";
            }
            OnUi(() => view.PerformClick());
            return null;
        }

        private string Type(View view, string text)
        {
            var field = view as TextView ?? throw new ArgumentException(view.IdName + " is not a text field");
            foreach (char c in text)
            {
                OnUi(() =>
                {
                    field.Text += c;
                    // Each character is appended to the field directly and followed by a key-up
                    // event alone, whereas a hardware key press on Android dispatches a key-down
                    // before the key-up.
                    field.DispatchKeyEvent(new KeyEvent(KeyEventActions.Up, KeyCodeOf(c)));
                });
                Host.Ui.WaitIdle(TimeoutMs);
            }
            return null;
        }

        private static Keycode KeyCodeOf(char c)
        {
            if (c >= '0' && c <= '9')
            {
                return Keycode.Num0 + (c - '0');
            }
            if (char.IsLetter(c) && char.ToUpperInvariant(c) >= 'A' && char.ToUpperInvariant(c) <= 'Z')
            {
                return Keycode.A + (char.ToUpperInvariant(c) - 'A');
            }
            return c == ' ' ? Keycode.Space : Keycode.Unknown;
        }

        private string Key(View view, Keycode code)
        {
            // Only the key-up event is sent, and straight to the named view, whereas Android
            // delivers a key press as a down and an up event to the focused view through its
            // window.
            OnUi(() => view.DispatchKeyEvent(new KeyEvent(KeyEventActions.Up, code)));
            return null;
        }

        private string Menu(string itemName)
        {
            string result = null;
            OnUi(() =>
            {
                var activity = Host.Top;
                // A new menu is built and OnCreateOptionsMenu is called on every menu command,
                // whereas Android creates the options menu once and calls only
                // OnPrepareOptionsMenu before each later showing, until the menu is invalidated.
                var menu = new HostMenu();
                activity.OnCreateOptionsMenu(menu);
                activity.OnPrepareOptionsMenu(menu);
                var item = menu.Items.SelectMany(i => new[] { i }.Concat(((HostMenu)i.SubMenu)?.Items ?? new List<HostMenuItem>()))
                    .FirstOrDefault(i => Host.ResName("Id", i.ItemId) == itemName);
                if (item == null)
                {
                    result = "[error] no menu item " + itemName;
                    return;
                }
                activity.OnOptionsItemSelected(item);
            });
            return result;
        }

        private static void Back()
        {
            var dialog = Host.TopDialogs().LastOrDefault();
            if (dialog is AlertDialog alert)
            {
                alert.Cancel();
            }
            else if (dialog is DialogFragment fragment)
            {
                fragment.Dismiss();
            }
            else
            {
                Host.Top?.OnBackPressed();
            }
        }

        private string PressDialog(string text)
        {
            var alert = Host.TopDialogs().OfType<AlertDialog>().LastOrDefault();
            if (alert == null)
            {
                return "[error] no dialog is open";
            }
            bool pressed = false;
            OnUi(() => pressed = alert.Press(text));
            return pressed ? null : "[error] the dialog has no button " + text;
        }

        private ListView List(string name) => FindView(name) as ListView ?? throw new ArgumentException(name + " is not a list");

        private string Row(string listName, int index, string action, string viewName, string text)
        {
            var list = List(listName);
            if (index < 0 || index >= list.ChildCount)
            {
                return "[error] " + listName + " has no row " + index;
            }
            var view = FindView(viewName, list.GetChildAt(index));
            return action == "type" ? Type(view, text) : Tap(view);
        }

        private string Swipe(string listName, bool left)
        {
            var list = List(listName);
            float from = left ? 600 : 100;
            float to = left ? 100 : 600;
            long now = Environment.TickCount64;
            // The swipe is just a down and an up event 150 ms apart, with no move events between
            // them, unlike a finger on a real screen, which also reports its moves.
            var events = new[]
            {
                MotionEvent.Obtain(now, now, MotionEventActions.Down, from, 300, 0),
                MotionEvent.Obtain(now, now + 150, MotionEventActions.Up, to, 310, 0)
            };
            OnUi(() =>
            {
                foreach (var e in events)
                {
                    if (!list.DispatchTouchEvent(e))
                    {
                        Host.Top?.OnTouchEvent(e);
                    }
                }
            });
            return null;
        }

        // The screen --------------------------------------------------------------------

        /// <summary>The top activity, its open dialogs, then each visible view by id with what it shows.</summary>
        public string Screen()
        {
            var output = new StringBuilder();
            OnUi(() =>
            {
                var activity = Host.Top;
                if (activity == null)
                {
                    output.AppendLine("== (no activity)");
                    return;
                }
                output.AppendLine("== " + activity.GetType().Name);
                foreach (var dialog in Host.TopDialogs())
                {
                    if (dialog is AlertDialog alert)
                    {
                        output.AppendLine("  dialog: " + alert.Describe());
                    }
                    else
                    {
                        output.AppendLine("  dialog " + dialog.GetType().Name + ":");
                        Describe(((Fragment)dialog).View, "    ", output);
                    }
                }
                Describe(activity.ContentView, "  ", output);
            });
            return output.ToString();
        }

        private static void Describe(View root, string indent, StringBuilder output)
        {
            if (root == null)
            {
                return;
            }
            var rows = new HashSet<View>(root.Descendants().OfType<ListView>().SelectMany(l => l.Children.SelectMany(r => r.Descendants())));
            foreach (var view in root.Descendants().Where(v => v.IdName != null && v.Shown && !rows.Contains(v)))
            {
                string shows = Shows(view);
                if (shows == null)
                {
                    continue;
                }
                output.AppendLine(indent + view.IdName + ": " + shows + (view.Enabled ? "" : " (disabled)"));
                if (view is ListView list)
                {
                    for (int i = 0; i < list.ChildCount; i++)
                    {
                        var texts = list.GetChildAt(i).Descendants().Where(v => v.Shown).Select(Shows).Where(t => !string.IsNullOrEmpty(t) && t != "<>");
                        output.AppendLine(indent + "  " + i + ": " + string.Join(" | ", texts));
                    }
                }
            }
        }

        private static string Shows(View view)
        {
            switch (view)
            {
                case EditText edit:
                    return "[" + edit.Text + "]";
                case TextView text:
                    return text.Text.Replace("\n", " ");
                case ImageView image:
                    return "<" + (image.Image ?? "") + ">";
                case WebView web:
                    return web.Url ?? "";
                case ListView list:
                    return list.ChildCount + " rows";
            }
            return null;
        }
    }
}
