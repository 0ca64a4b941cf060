// Stand-in for the Android host: the main thread (a looper with its SynchronizationContext), the
// activity stack, running services, open dialogs, and the app's packaged resources (layouts,
// strings, menus, manifest) read from the app's output folder.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using StackTrace = System.Diagnostics.StackTrace;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.Views;
using Android.Views.InputMethods;

namespace StandIn
{
    /// <summary>The UI thread: runs posted work one item at a time and counts async-void operations.</summary>
    public sealed class UiLoop : SynchronizationContext
    {
        private readonly BlockingCollection<(SendOrPostCallback Work, object State)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
        private readonly Thread thread;
        private int pending;
        private int operations;

        public UiLoop()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
            thread.Start();
        }

        public bool IsUiThread => Thread.CurrentThread == thread;

        /// <summary>No queued or running work and no async-void operation outstanding.</summary>
        public bool Idle => Volatile.Read(ref pending) == 0 && Volatile.Read(ref operations) <= 0;

        public override void Post(SendOrPostCallback d, object state)
        {
            Interlocked.Increment(ref pending);
            if (!queue.TryAdd((d, state)))
            {
                Interlocked.Decrement(ref pending);
            }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsUiThread)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                Post(s => { try { d(s); } finally { done.Set(); } }, state);
                done.Wait();
            }
        }

        public override SynchronizationContext CreateCopy() => this;

        public override void OperationStarted() => Interlocked.Increment(ref operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref operations);

        /// <summary>Waits until the loop stays idle for a moment; false on timeout.</summary>
        public bool WaitIdle(int timeoutMs)
        {
            var clock = Stopwatch.StartNew();
            int quiet = 0;
            while (clock.ElapsedMilliseconds < timeoutMs)
            {
                quiet = Idle ? quiet + 1 : 0;
                if (quiet >= 3)
                {
                    return true;
                }
                Thread.Sleep(10);
            }
            return false;
        }

        public void Stop()
        {
            queue.CompleteAdding();
        }

        private void Loop()
        {
            SetSynchronizationContext(this);
            try
            {
                foreach (var item in queue.GetConsumingEnumerable())
                {
                    try
                    {
                        item.Work(item.State);
                    }
                    catch (Exception e)
                    {
                        // An exception thrown by posted work is reported here, and the loop goes
                        // on with the next item, whereas on Android an uncaught exception on the
                        // main thread ends the app's process.
                        Host.ReportError(e);
                    }
                    finally
                    {
                        Interlocked.Decrement(ref pending);
                    }
                }
            }
            catch (ObjectDisposedException)
            {
            }
        }
    }

    /// <summary>The app's manifest: package, version and requested permissions.</summary>
    public class AppManifest
    {
        public string Package = "";
        public string VersionName = "";
        public int VersionCode;
        public List<string> Permissions = new List<string>();
    }

    public static class Host
    {
        private static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        private static readonly Dictionary<string, Dictionary<int, string>> names = new Dictionary<string, Dictionary<int, string>>();
        private static readonly Dictionary<string, Dictionary<string, int>> ids = new Dictionary<string, Dictionary<string, int>>();
        private static Dictionary<string, string> strings;
        private static AppManifest manifest;
        private static Assembly appAssembly;
        private static readonly Dictionary<Type, Service> services = new Dictionary<Type, Service>();
        private static readonly Dictionary<string, object> systemServices = new Dictionary<string, object>();
        private static int startId;

        public static UiLoop Ui { get; private set; }
        public static Application App { get; private set; }
        public static readonly List<Activity> Activities = new List<Activity>();

        /// <summary>Open dialogs, oldest first: Android.App.AlertDialog or AndroidX DialogFragment.</summary>
        public static readonly List<object> Dialogs = new List<object>();

        public static Activity Top => Activities.Count > 0 ? Activities[Activities.Count - 1] : null;

        public static Assembly AppAssembly
        {
            get { return appAssembly ?? (appAssembly = Assembly.Load(new AssemblyName("FalconAndroid"))); }
        }

        public static string ResourceDir
        {
            get
            {
                string dir = Path.Combine(Path.GetDirectoryName(AppAssembly.Location) ?? "", "Resources");
                return Directory.Exists(dir) ? dir : Path.Combine(AppContext.BaseDirectory, "Resources");
            }
        }

        /// <summary>A new phone: stops the old UI thread and services, clears the activity stack and dialogs.</summary>
        public static void Reset()
        {
            if (Ui != null)
            {
                foreach (var service in services.Values.ToList())
                {
                    Ui.Post(_ => service.OnDestroy(), null);
                }
                Ui.WaitIdle(2000);
                Ui.Stop();
            }
            services.Clear();
            systemServices.Clear();
            Activities.Clear();
            Dialogs.Clear();
            App = null;
            Ui = new UiLoop();
        }

        /// <summary>Creates the [Application] class, then starts the MainLauncher activity.</summary>
        public static void Start()
        {
            Post(() =>
            {
                Type appType = AppAssembly.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
                App = appType == null
                    ? new Application()
                    : (Application)Activator.CreateInstance(appType, IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer);
                App.OnCreate();
                Type main = AppAssembly.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
                StartActivity(new Intent(App, main));
            });
        }

        public static void Post(Action action)
        {
            Ui.Post(_ => action(), null);
        }

        public static void RunOnUiThread(Action action)
        {
            if (Ui.IsUiThread)
            {
                action();
            }
            else
            {
                Post(action);
            }
        }

        /// <summary>Raised for each exception that escapes the app's code on the UI thread, as a crash would.</summary>
        public static event Action<Exception> Crashed;

        public static void ReportError(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null)
            {
                e = e.InnerException;
            }
            Crashed?.Invoke(e);
            var method = new StackTrace(e).GetFrames()?.Select(f => f.GetMethod()).FirstOrDefault(m => m?.DeclaringType != null);
            string where = method == null ? "" : " (at " + method.DeclaringType.Name + "." + method.Name + ")";
            Phone.Show("[error] " + e.GetType().Name + ": " + e.Message + where);
        }

        public static void StartActivity(Intent intent)
        {
            // An intent with no component type is handled only when its action is ActionView or
            // ActionSendto, and then only as a shown line. Android instead matches implicit
            // intents against the intent filters of installed apps, so here any other implicit
            // action throws ActivityNotFoundException even where a real device could handle it.
            if (intent.ComponentType == null)
            {
                if (intent.Action == Intent.ActionView || intent.Action == Intent.ActionSendto)
                {
                    Phone.Show("[open] " + intent.Data);
                    return;
                }
                throw new ActivityNotFoundException("No Activity found to handle " + intent.Action);
            }
            Post(() =>
            {
                Activity below = Top;
                var activity = (Activity)Activator.CreateInstance(intent.ComponentType);
                activity.Intent = intent;
                Activities.Add(activity);
                Phone.Show("[activity] " + intent.ComponentType.Name);
                activity.RunCreate();
                activity.RunStart();
                activity.RunResume();
                if (below != null && Activities.Contains(below))
                {
                    below.RunStop();
                }
            });
        }

        public static void Finish(Activity activity)
        {
            Post(() =>
            {
                if (!Activities.Contains(activity))
                {
                    return;
                }
                bool wasTop = activity == Top;
                Activities.Remove(activity);
                Dialogs.RemoveAll(d => OwnerOf(d) == activity);
                if (wasTop && Top != null)
                {
                    Top.RunStart();
                    Top.RunResume();
                }
                activity.RunStop();
                activity.RunDestroy();
            });
        }

        public static void FinishAll()
        {
            foreach (var activity in Activities.ToList())
            {
                Finish(activity);
            }
        }

        public static Activity OwnerOf(object dialog)
        {
            return dialog is AlertDialog alert ? alert.Owner : (dialog as AndroidX.Fragment.App.Fragment)?.Activity;
        }

        /// <summary>The open dialogs of the top activity, oldest first.</summary>
        public static List<object> TopDialogs()
        {
            return Dialogs.Where(d => OwnerOf(d) == Top).ToList();
        }

        public static void StartService(Intent intent)
        {
            Post(() =>
            {
                if (!services.TryGetValue(intent.ComponentType, out Service service))
                {
                    service = (Service)Activator.CreateInstance(intent.ComponentType, true);
                    services[intent.ComponentType] = service;
                    service.OnCreate();
                }
                service.OnStartCommand(intent, 0, ++startId);
            });
        }

        public static void StopService(Service service)
        {
            Post(() =>
            {
                if (services.Remove(service.GetType()))
                {
                    service.OnDestroy();
                }
            });
        }

        public static bool IsServiceRunning(Type type) => services.ContainsKey(type);

        public static object SystemService(string name)
        {
            lock (systemServices)
            {
                if (!systemServices.TryGetValue(name, out object service))
                {
                    // Only these four names give a manager. Any other name, such as the
                    // connectivity service, gives null here, and that null is cached, whereas
                    // Android returns a manager for each system service it defines.
                    service = name switch
                    {
                        Context.LocationService => new LocationManager(),
                        Context.NotificationService => new NotificationManager(),
                        Context.AlarmService => new AlarmManager(),
                        Context.InputMethodService => new InputMethodManager(),
                        _ => null
                    };
                    systemServices[name] = service;
                }
                return service;
            }
        }

        // Resources -----------------------------------------------------------------------

        private static void LoadIds(string kind)
        {
            lock (names)
            {
                if (names.ContainsKey(kind))
                {
                    return;
                }
                var byId = new Dictionary<int, string>();
                var byName = new Dictionary<string, int>();
                Type resource = AppAssembly.GetTypes().First(t => t.Name == "Resource" && t.DeclaringType == null && t.Namespace == AppAssembly.GetName().Name);
                Type nested = resource.GetNestedType(kind);
                if (nested != null)
                {
                    foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.IsLiteral && f.FieldType == typeof(int)))
                    {
                        int value = (int)field.GetRawConstantValue();
                        byId.TryAdd(value, field.Name);
                        byName[field.Name] = value;
                    }
                }
                ids[kind] = byName;
                names[kind] = byId;
            }
        }

        /// <summary>The name of a resource constant (kind: Id, Layout, String, Drawable, Raw, Menu), or null.</summary>
        public static string ResName(string kind, int value)
        {
            LoadIds(kind);
            return names[kind].TryGetValue(value, out string name) ? name : null;
        }

        /// <summary>The value of Resource.KIND.NAME; throws when the app has no such constant.</summary>
        public static int ResId(string kind, string name)
        {
            LoadIds(kind);
            if (!ids[kind].TryGetValue(name, out int value))
            {
                throw new Android.Content.Res.Resources.NotFoundException("No Resource." + kind + "." + name);
            }
            return value;
        }

        public static string GetString(int id)
        {
            string name = ResName("String", id);
            if (name == null || !Strings.TryGetValue(name, out string text))
            {
                throw new Android.Content.Res.Resources.NotFoundException("String resource ID #0x" + id.ToString("x") + " (" + name + ")");
            }
            return text;
        }

        public static Dictionary<string, string> Strings
        {
            get
            {
                if (strings == null)
                {
                    // Only values/strings.xml is read, with no locale-qualified values-* folders,
                    // whereas Android picks the strings for the device locale when such folders
                    // exist.
                    var doc = XDocument.Load(Path.Combine(ResourceDir, "values", "strings.xml"));
                    strings = doc.Root.Elements("string").ToDictionary(e => (string)e.Attribute("name"), e => Unescape(e.Value));
                }
                return strings;
            }
        }

        private static string Unescape(string text)
        {
            return text.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"");
        }

        /// <summary>Resolves an attribute value: "@string/x" to its text, "@drawable/x" to x, else the literal.</summary>
        public static string ResolveText(string value)
        {
            if (value == null)
            {
                return null;
            }
            if (value.StartsWith("@string/"))
            {
                return Strings[value.Substring(8)];
            }
            int slash = value.IndexOf('/');
            return value.StartsWith("@") && slash > 0 ? value.Substring(slash + 1) : value;
        }

        public static AppManifest Manifest
        {
            get
            {
                if (manifest == null)
                {
                    string path = Path.Combine(Path.GetDirectoryName(ResourceDir), "Properties", "AndroidManifest.xml");
                    var root = XDocument.Load(path).Root;
                    manifest = new AppManifest
                    {
                        Package = (string)root.Attribute("package"),
                        VersionName = (string)root.Attribute(AndroidNs + "versionName"),
                        VersionCode = int.Parse((string)root.Attribute(AndroidNs + "versionCode") ?? "1"),
                        Permissions = root.Elements("uses-permission").Select(e => (string)e.Attribute(AndroidNs + "name")).ToList()
                    };
                }
                return manifest;
            }
        }

        /// <summary>Reads Resources/layout/NAME.xml and builds its views.</summary>
        public static View Inflate(Context context, int layoutId)
        {
            string name = ResName("Layout", layoutId) ?? throw new Android.Content.Res.Resources.NotFoundException("Layout #" + layoutId);
            var doc = XDocument.Load(Path.Combine(ResourceDir, "layout", name + ".xml"));
            return Build(context, doc.Root);
        }

        private static readonly Dictionary<string, Type> viewTypes = typeof(View).Assembly.GetTypes()
            .Where(t => typeof(View).IsAssignableFrom(t) && !t.IsAbstract)
            .GroupBy(t => t.Name).ToDictionary(g => g.Key, g => g.First());

        private static View Build(Context context, XElement element)
        {
            string tag = element.Name.LocalName;
            tag = tag.Substring(tag.LastIndexOf('.') + 1);
            if (!viewTypes.TryGetValue(tag, out Type type))
            {
                // A tag with no matching view class becomes a plain ViewGroup or View instead of
                // failing, whereas Android's LayoutInflater throws an InflateException for a view
                // class it cannot find.
                type = element.HasElements ? typeof(ViewGroup) : typeof(View);
            }
            var view = (View)Activator.CreateInstance(type, context);
            // Of the layout attributes only id, visibility, enabled, text, hint and src are read.
            // All others, such as layout sizes, margins or onClick, are ignored, where Android
            // applies them.
            string id = (string)element.Attribute(AndroidNs + "id");
            if (id != null)
            {
                view.Id = ResId("Id", id.Substring(id.IndexOf('/') + 1));
            }
            view.Visibility = ((string)element.Attribute(AndroidNs + "visibility")) switch
            {
                "gone" => ViewStates.Gone,
                "invisible" => ViewStates.Invisible,
                _ => ViewStates.Visible
            };
            view.Enabled = (string)element.Attribute(AndroidNs + "enabled") != "false";
            if (view is Android.Widget.TextView text)
            {
                text.SetTextQuietly(ResolveText((string)element.Attribute(AndroidNs + "text")) ?? "");
                text.Hint = ResolveText((string)element.Attribute(AndroidNs + "hint"));
            }
            if (view is Android.Widget.ImageView image)
            {
                image.Image = ResolveText((string)element.Attribute(AndroidNs + "src"));
            }
            if (view is ViewGroup group)
            {
                foreach (var child in element.Elements())
                {
                    group.AddView(Build(context, child));
                }
            }
            return view;
        }

        /// <summary>Reads Resources/menu/NAME.xml into the menu.</summary>
        public static void InflateMenu(int menuId, HostMenu menu)
        {
            string name = ResName("Menu", menuId) ?? throw new Android.Content.Res.Resources.NotFoundException("Menu #" + menuId);
            var doc = XDocument.Load(Path.Combine(ResourceDir, "menu", name + ".xml"));
            AddItems(menu, doc.Root);
        }

        private static void AddItems(HostMenu menu, XElement element)
        {
            foreach (var itemElement in element.Elements("item"))
            {
                string id = (string)itemElement.Attribute(AndroidNs + "id");
                var item = new HostMenuItem(id == null ? 0 : ResId("Id", id.Substring(id.IndexOf('/') + 1)),
                    ResolveText((string)itemElement.Attribute(AndroidNs + "title")) ?? "")
                {
                    IsCheckable = (string)itemElement.Attribute(AndroidNs + "checkable") == "true"
                };
                var sub = itemElement.Element("menu");
                if (sub != null)
                {
                    item.SubMenu = new HostMenu();
                    AddItems((HostMenu)item.SubMenu, sub);
                }
                menu.Items.Add(item);
            }
        }
    }

    /// <summary>The options menu that MenuInflater fills.</summary>
    public class HostMenu : ISubMenu
    {
        public readonly List<HostMenuItem> Items = new List<HostMenuItem>();

        public IMenuItem GetItem(int index) => Items[index];

        public int Size() => Items.Count;

        public IMenuItem FindItem(int id)
        {
            foreach (var item in Items)
            {
                if (item.ItemId == id)
                {
                    return item;
                }
                var found = item.SubMenu?.FindItem(id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }

    public class HostMenuItem : IMenuItem
    {
        public HostMenuItem(int id, string title)
        {
            ItemId = id;
            Title = title;
        }

        public int ItemId { get; }
        public string Title { get; private set; }
        public Java.Lang.ICharSequence TitleFormatted { get; private set; }
        public ISubMenu SubMenu { get; set; }
        public bool HasSubMenu => SubMenu != null;
        public bool IsCheckable { get; set; }
        public bool IsChecked { get; private set; }

        public IMenuItem SetChecked(bool check)
        {
            IsChecked = check;
            return this;
        }

        public IMenuItem SetTitle(string title)
        {
            Title = title;
            TitleFormatted = null;
            return this;
        }

        public IMenuItem SetTitle(Java.Lang.ICharSequence title)
        {
            Title = title?.ToString();
            TitleFormatted = title;
            return this;
        }

        public override string ToString() => Title;
    }
}
