using System;
using Android.App;
using Android.Runtime;

namespace FalconAndroid
{
    /// <summary>
    /// The application object, created before the first activity.
    /// </summary>
    [Application]
    public class EmployApp : Application
    {
        public static EmployApp Current { get; private set; }

        public EmployApp(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();
            Current = this;
        }

        /// <summary>
        /// True when the phone is connected to a network.
        /// </summary>
        public bool checkNetwork()
        {
            return Plugin.Connectivity.CrossConnectivity.Current.IsConnected;
        }
    }
}
