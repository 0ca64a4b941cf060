// Stand-in for the Android host (Mono.Android): contexts, activities, services, the application,
// intents, packages, alert dialogs and notifications, as the app calls them. Lifecycle work runs
// on the host's UI thread (StandIn.Host); what the phone shows is reported through StandIn.Phone.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Views;
using StandIn;

namespace Java.Lang
{
    public class Object
    {
    }

    public interface ICharSequence
    {
        int Length();

        char CharAt(int index);
    }

    public class Class : Object
    {
        public Class(Type type)
        {
            Type = type;
        }

        public Type Type { get; }
        public string Name => Type.FullName;

        public static Class FromType(Type type) => new Class(type);
    }

    public class Exception : System.Exception
    {
        public Exception(string message = null) : base(message)
        {
        }
    }

    public class IllegalArgumentException : Exception
    {
        public IllegalArgumentException(string message = null) : base(message)
        {
        }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public class GeneratedEnumAttribute : Attribute
    {
    }

    public static class ResourceIdManager
    {
        /// <summary>Resource ids are the app's own constants here, so nothing needs updating.</summary>
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }

    public static class Resource
    {
        public static class Color
        {
            public const int HoloBlueBright = 17170459;
            public const int HoloBlueDark = 17170451;
            public const int HoloGreenLight = 17170452;
            public const int HoloRedLight = 17170454;
        }
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }

    public interface IBinder
    {
    }

    public enum BuildVersionCodes
    {
        M = 23,
        O = 26,
        Q = 29
    }

    public class Build
    {
        /// <summary>Signing tags of the system image; "test-keys" marks a rooted or custom build.</summary>
        public static string Tags { get; set; } = "release-keys";

        public class VERSION
        {
            /// <summary>
            /// Fixed at Q (29) here. On a phone SdkInt reports the running system's API level, so
            /// with this stub every comparison against M, O or Q passes.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
        }
    }

    public static class SystemClock
    {
        public static long ElapsedRealtime() => Environment.TickCount64;
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private readonly string text;

        private Uri(string text)
        {
            this.text = text;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => text;
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public static readonly Resources System = new Resources();

        public string GetString(int id) => Host.GetString(id);

        public class NotFoundException : Java.Lang.Exception
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 1,
        MetaData = 128,
        Permissions = 4096
    }

    public class ApplicationInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
        public long LongVersionCode => VersionCode;
        public IList<string> RequestedPermissions { get; set; }
        public ApplicationInfo ApplicationInfo { get; set; }
    }

    /// <summary>Knows the app itself (from its manifest) and the apps installed on the phone (Phone.InstalledApps).</summary>
    public class PackageManager : Java.Lang.Object
    {
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            var manifest = Host.Manifest;
            if (packageName == manifest.Package)
            {
                return new PackageInfo
                {
                    PackageName = packageName,
                    VersionName = manifest.VersionName,
                    VersionCode = manifest.VersionCode,
                    RequestedPermissions = manifest.Permissions.Count == 0 ? null : manifest.Permissions.ToList(),
                    ApplicationInfo = new ApplicationInfo { PackageName = packageName }
                };
            }
            if (Phone.InstalledApps.TryGetValue(packageName, out List<string> permissions))
            {
                return new PackageInfo
                {
                    PackageName = packageName,
                    VersionName = "1.0",
                    VersionCode = 1,
                    RequestedPermissions = permissions.Count == 0 ? null : permissions.ToList(),
                    ApplicationInfo = new ApplicationInfo { PackageName = packageName }
                };
            }
            throw new NameNotFoundException(packageName);
        }

        /// <summary>
        /// The flags are ignored here. On Android, MetaData decides whether each returned
        /// ApplicationInfo carries its metadata bundle.
        /// </summary>
        public IList<ApplicationInfo> GetInstalledApplications(PackageInfoFlags flags)
        {
            return new[] { Host.Manifest.Package }.Concat(Phone.InstalledApps.Keys)
                .Select(p => new ApplicationInfo { PackageName = p }).ToList();
        }

        public class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException(string message) : base(message)
            {
            }
        }
    }
}

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 0x4000000,
        NewTask = 0x10000000
    }

    public class ContentResolver : Java.Lang.Object
    {
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(Context context, Type type)
        {
            ClassName = type.FullName;
        }

        public string ClassName { get; }
    }

    public class ActivityNotFoundException : Java.Lang.Exception
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }

    public class Context : Java.Lang.Object
    {
        public const string LocationService = "location";
        public const string NotificationService = "notification";
        public const string AlarmService = "alarm";
        public const string InputMethodService = "input_method";

        private static readonly PackageManager packageManager = new PackageManager();
        private static readonly ContentResolver contentResolver = new ContentResolver();

        public virtual Context ApplicationContext => Host.App;
        public string PackageName => Host.Manifest.Package;
        public PackageManager PackageManager => packageManager;
        public ContentResolver ContentResolver => contentResolver;
        public Resources Resources => Resources.System;
        public Java.Lang.Class Class => Java.Lang.Class.FromType(GetType());

        public string GetString(int resId) => Host.GetString(resId);

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));

        public virtual void StartActivity(Intent intent) => Host.StartActivity(intent);

        public ComponentName StartService(Intent service)
        {
            Host.StartService(service);
            return new ComponentName(this, service.ComponentType);
        }

        public object GetSystemService(string name) => Host.SystemService(name);

        /// <summary>
        /// Always Granted here. Android returns Denied for a runtime permission the user has not
        /// granted.
        /// </summary>
        public Permission CheckSelfPermission(string permission) => Permission.Granted;
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";

        private readonly Dictionary<string, object> extras = new Dictionary<string, object>();
        private readonly List<string> categories = new List<string>();

        public Intent()
        {
        }

        public Intent(Context packageContext, Type type)
        {
            ComponentType = type;
        }

        public Intent(Context packageContext, Java.Lang.Class type) : this(packageContext, type.Type)
        {
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Type ComponentType { get; private set; }
        public string Action { get; private set; }
        public Android.Net.Uri Data { get; private set; }
        public ActivityFlags Flags { get; private set; }
        public string Package { get; private set; }
        public IList<string> Categories => categories;

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        public Intent AddCategory(string category)
        {
            categories.Add(category);
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetPackage(string packageName)
        {
            Package = packageName;
            return this;
        }

        public Intent PutExtra(string name, int value)
        {
            extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            extras[name] = value;
            return this;
        }

        public int GetIntExtra(string name, int defaultValue) => extras.TryGetValue(name, out object v) && v is int i ? i : defaultValue;

        public string GetStringExtra(string name) => extras.TryGetValue(name, out object v) ? v as string : null;
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ServiceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ApplicationAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
    }

    public class Application : Context
    {
        public Application()
        {
        }

        protected Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
        {
        }

        public override Context ApplicationContext => this;

        public virtual void OnCreate()
        {
        }
    }

    public class Activity : Context
    {
        public Intent Intent { get; set; }
        public View ContentView { get; private set; }
        public bool IsFinishing => !Host.Activities.Contains(this);
        public LayoutInflater LayoutInflater => new LayoutInflater(this);
        public MenuInflater MenuInflater => new MenuInflater(this);

        internal bool Started { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        internal void RunCreate() => OnCreate(null);

        internal void RunStart()
        {
            if (!Started)
            {
                Started = true;
                OnStart();
            }
        }

        internal void RunResume() => OnResume();

        internal void RunStop()
        {
            if (Started)
            {
                Started = false;
                OnStop();
            }
        }

        internal void RunDestroy() => OnDestroy();

        public virtual void OnBackPressed() => Finish();

        public virtual bool OnTouchEvent(MotionEvent e) => false;

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;

        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        /// <summary>
        /// Always true here. Android returns false for a feature it cannot apply and throws when
        /// called after content has been added.
        /// </summary>
        public bool RequestWindowFeature(WindowFeatures featureId) => true;

        public void SetContentView(int layoutResID) => ContentView = LayoutInflater.Inflate(layoutResID, null);

        public T FindViewById<T>(int id) where T : View => ContentView?.FindViewById<T>(id);

        public void RunOnUiThread(Action action) => Host.RunOnUiThread(action);

        public void Finish() => Host.Finish(this);

        public void FinishAffinity() => Host.FinishAll();

        /// <summary>
        /// Always false here. Android returns true after the user has denied the permission once
        /// without choosing not to be asked again.
        /// </summary>
        public bool ShouldShowRequestPermissionRationale(string permission) => false;

        public void RequestPermissions(string[] permissions, int requestCode)
        {
            // No dialog is shown, and every permission comes back Granted on a later post. Android
            // asks the user, who may deny any of them.
            Host.Post(() => OnRequestPermissionsResult(requestCode, permissions, permissions.Select(_ => Permission.Granted).ToArray()));
        }
    }

    public enum StartCommandResult
    {
        NotSticky = 2,
        Sticky = 1
    }

    [Flags]
    public enum StartCommandFlags
    {
        Redelivery = 1,
        Retry = 2
    }

    public abstract class Service : Context
    {
        public virtual void OnCreate()
        {
        }

        public abstract IBinder OnBind(Intent intent);

        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;

        public virtual void OnDestroy()
        {
        }

        public virtual void OnTaskRemoved(Intent rootIntent)
        {
        }

        public void StopSelf() => Host.StopService(this);
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }

    /// <summary>Shown on top of its activity until a button is pressed (launcher: dialog TEXT) or back.</summary>
    public class AlertDialog : Java.Lang.Object
    {
        public readonly List<(string Text, EventHandler<DialogClickEventArgs> Handler, int Which)> Buttons = new List<(string, EventHandler<DialogClickEventArgs>, int)>();

        protected AlertDialog(Context context)
        {
            Owner = context as Activity ?? Host.Top;
        }

        public Activity Owner { get; }
        public string Title { get; private set; } = "";
        public string Message { get; private set; } = "";
        public int Icon { get; private set; }

        public void SetTitle(string title) => Title = title ?? "";

        public void SetMessage(string message) => Message = message ?? "";

        public void SetIcon(int iconId) => Icon = iconId;

        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => PutButton(text, handler, -1);

        public void SetButton2(string text, EventHandler<DialogClickEventArgs> handler) => PutButton(text, handler, -2);

        private void PutButton(string text, EventHandler<DialogClickEventArgs> handler, int which)
        {
            Buttons.RemoveAll(b => b.Which == which);
            Buttons.Add((text, handler, which));
            Buttons.Sort((a, b) => b.Which.CompareTo(a.Which));
        }

        public void Show()
        {
            Host.RunOnUiThread(() =>
            {
                if (!Host.Dialogs.Contains(this))
                {
                    Host.Dialogs.Add(this);
                    Phone.Show("[dialog] " + Describe());
                }
            });
        }

        public void Dismiss() => Host.RunOnUiThread(() => Host.Dialogs.Remove(this));

        public void Cancel() => Dismiss();

        /// <summary>Presses the button showing TEXT: the dialog closes and the button's handler runs.</summary>
        public bool Press(string text)
        {
            var button = Buttons.FirstOrDefault(b => string.Equals(b.Text, text, StringComparison.OrdinalIgnoreCase));
            if (button.Text == null)
            {
                return false;
            }
            Host.Dialogs.Remove(this);
            button.Handler?.Invoke(this, new DialogClickEventArgs(button.Which));
            return true;
        }

        public string Describe()
        {
            string head = Title.Length > 0 ? Title + ": " + Message : Message;
            return head + string.Concat(Buttons.Select(b => " [" + b.Text + "]"));
        }

        public class Builder : Java.Lang.Object
        {
            private readonly AlertDialog dialog;

            public Builder(Context context)
            {
                dialog = new AlertDialog(context);
            }

            public AlertDialog Create() => dialog;
        }
    }

    public enum NotificationImportance
    {
        Default = 3,
        High = 4,
        Max = 5
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 0x40000000,
        UpdateCurrent = 0x8000000
    }

    public enum AlarmType
    {
        ElapsedRealtime = 3
    }

    public class PendingIntent : Java.Lang.Object
    {
        private PendingIntent(Intent intent)
        {
            Intent = intent;
        }

        public Intent Intent { get; }

        /// <summary>
        /// requestCode and flags are ignored, and each call makes a new object. On Android they
        /// decide whether an existing pending intent is reused or updated, as UpdateCurrent does
        /// with its extras.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent);

        /// <summary>
        /// As with GetActivity, requestCode and flags play no part here.
        /// </summary>
        public static PendingIntent GetService(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent);
    }

    /// <summary>Alarms are kept, not fired: nothing on this phone kills the app's task.</summary>
    public class AlarmManager : Java.Lang.Object
    {
        public readonly List<(AlarmType Type, long At, PendingIntent Operation)> Alarms = new List<(AlarmType, long, PendingIntent)>();

        public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation) => Alarms.Add((type, triggerAtMillis, operation));
    }

    public class Notification : Java.Lang.Object
    {
        public string Title { get; private set; }
        public string Text { get; private set; }

        public class Builder : Java.Lang.Object
        {
            private readonly Notification notification = new Notification();

            public Builder(Context context)
            {
            }

            public Builder SetContentTitle(string title)
            {
                notification.Title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                notification.Text = text;
                return this;
            }

            /// <summary>
            /// This setter and the five after it drop their argument here. Android keeps the icons,
            /// auto-cancel, tap intent, colour and channel on the notification, and from O on it
            /// does not show a notification without a valid channel.
            /// </summary>
            public Builder SetSmallIcon(int icon) => this;

            public Builder SetLargeIcon(Bitmap icon) => this;

            public Builder SetAutoCancel(bool autoCancel) => this;

            public Builder SetContentIntent(PendingIntent intent) => this;

            public Builder SetColor(int argb) => this;

            public Builder SetChannelId(string channelId) => this;

            public Notification Build() => notification;
        }
    }

    public class NotificationChannel : Java.Lang.Object
    {
        /// <summary>
        /// The importance is dropped here. Android stores it on the channel and uses it to decide
        /// how that channel's notifications are presented.
        /// </summary>
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
        }

        public string Id { get; }
        public string Name { get; }
        public string Description { get; set; }
    }

    public class NotificationManager : Java.Lang.Object
    {
        public readonly Dictionary<string, NotificationChannel> Channels = new Dictionary<string, NotificationChannel>();
        public readonly Dictionary<int, Notification> Active = new Dictionary<int, Notification>();

        public static NotificationManager FromContext(Context context) => (NotificationManager)context.GetSystemService(Context.NotificationService);

        public void CreateNotificationChannel(NotificationChannel channel) => Channels[channel.Id] = channel;

        public void Notify(int id, Notification notification)
        {
            Active[id] = notification;
            Phone.Show("[notification] " + notification.Title + ": " + notification.Text);
        }

        public void CancelAll() => Active.Clear();
    }
}
