// Stand-in for the Android host: sounds (Android.Media), location (Android.Locations), AndroidX
// (AppCompat activities, fragments and dialog fragments) and the three Xamarin.Essentials types the
// app calls (AppInfo, MainThread, Platform).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using StandIn;

namespace Android.Util
{
    /// <summary>The app imports Android.Util but calls nothing in it; this class makes the namespace exist.</summary>
    public static class Log
    {
    }
}

namespace Android.Media
{
    public class MediaPlayer : Java.Lang.Object
    {
        private MediaPlayer(string name)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>
        /// Always gives a player in this stub, while Android's Create returns null when the
        /// resource cannot be opened.
        /// </summary>
        public static MediaPlayer Create(Context context, int resid) => new MediaPlayer(Host.ResName("Raw", resid));

        public void Start() => Phone.Show("[sound] " + Name);

        /// <summary>
        /// Empty in this stub, so a released player still plays. On Android, Release frees the
        /// player and later calls on it fail.
        /// </summary>
        public void Release()
        {
        }
    }
}

namespace Android.Locations
{
    public enum Availability
    {
        OutOfService = 0,
        TemporarilyUnavailable = 1,
        Available = 2
    }

    public class Location : Java.Lang.Object
    {
        public Location(string provider)
        {
            Provider = provider;
        }

        public string Provider { get; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public interface ILocationListener
    {
        void OnLocationChanged(Location location);

        void OnProviderDisabled(string provider);

        void OnProviderEnabled(string provider);

        void OnStatusChanged(string provider, Availability status, Bundle extras);
    }

    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";

        /// <summary>The GPS is on when the phone has a position (launcher: gps LAT LON|off).</summary>
        public bool IsProviderEnabled(string provider) => provider == GpsProvider ? Phone.Location != null : Phone.NetworkOn;

        /// <summary>
        /// Empty in this stub, while on Android the listener stops getting location updates.
        /// </summary>
        public void RemoveUpdates(ILocationListener listener)
        {
        }
    }
}

namespace AndroidX.Fragment.App
{
    public class FragmentActivity : Activity
    {
        private FragmentManager fragmentManager;

        public FragmentManager SupportFragmentManager => fragmentManager ?? (fragmentManager = new FragmentManager(this));
    }

    public class Fragment : Java.Lang.Object
    {
        public FragmentActivity Activity { get; internal set; }
        public Context Context => Activity;
        public string Tag { get; internal set; }
        public View View { get; internal set; }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

    }

    /// <summary>Its view sits on top of the activity from Show until Dismiss (or back).</summary>
    public class DialogFragment : Fragment
    {
        public int Show(FragmentTransaction transaction, string tag)
        {
            transaction.Add(this, tag);
            return transaction.Commit();
        }

        public void Dismiss()
        {
            Host.RunOnUiThread(() =>
            {
                Host.Dialogs.Remove(this);
                Activity?.SupportFragmentManager.Added.Remove(this);
            });
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        private readonly FragmentActivity activity;
        internal readonly List<Fragment> Added = new List<Fragment>();

        internal FragmentManager(FragmentActivity activity)
        {
            this.activity = activity;
        }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(activity, this);

        public Fragment FindFragmentByTag(string tag) => Added.LastOrDefault(f => f.Tag == tag);
    }

    /// <summary>Removes and adds fragments when committed, on the UI thread's next turn as on Android.</summary>
    public class FragmentTransaction : Java.Lang.Object
    {
        private readonly FragmentActivity activity;
        private readonly FragmentManager manager;
        private readonly List<Action> operations = new List<Action>();

        internal FragmentTransaction(FragmentActivity activity, FragmentManager manager)
        {
            this.activity = activity;
            this.manager = manager;
        }

        public string BackStackName { get; private set; }

        public FragmentTransaction Remove(Fragment fragment)
        {
            operations.Add(() =>
            {
                manager.Added.Remove(fragment);
                Host.Dialogs.Remove(fragment);
            });
            return this;
        }

        public FragmentTransaction AddToBackStack(string name)
        {
            BackStackName = name;
            return this;
        }

        public FragmentTransaction Add(Fragment fragment, string tag)
        {
            operations.Add(() =>
            {
                fragment.Activity = activity;
                fragment.Tag = tag;
                manager.Added.Add(fragment);
                fragment.OnCreate(null);
                fragment.View = fragment.OnCreateView(activity.LayoutInflater, null, null);
                if (fragment is DialogFragment)
                {
                    Host.Dialogs.Add(fragment);
                    Phone.Show("[dialog] " + fragment.GetType().Name);
                }
            });
            return this;
        }

        /// <summary>
        /// Always returns 0 here, while Android returns the back-stack entry's id when
        /// AddToBackStack was called and a negative number otherwise.
        /// </summary>
        public int Commit()
        {
            Host.Post(() => operations.ForEach(o => o()));
            return 0;
        }
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
    }
}

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        public static string PackageName => Host.Manifest.Package;
    }

    public static class MainThread
    {
        public static bool IsMainThread => Host.Ui.IsUiThread;

        public static void BeginInvokeOnMainThread(Action action) => Host.Post(action);
    }

    public static class Platform
    {
        public static Activity CurrentActivity => Host.Top;

        /// <summary>
        /// Empty in this stub, while Xamarin.Essentials uses this call to finish a pending
        /// permission request.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}
