// Stand-in: the phone's own state (network, GPS, fingerprint reader, camera, microphone,
// installed apps) that the launcher commands and tests set and the plug-in stand-ins read, and
// the one place where everything the phone shows (toasts, dialogs, notifications, sounds,
// activity starts) is reported. Its network is the default proxy of every HTTP client in the
// process: while it is off, each request the app makes is refused, as on a phone with no connection.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;

namespace StandIn
{
    public static class Phone
    {
        static Phone()
        {
            HttpClient.DefaultProxy = WebRequest.DefaultWebProxy = new Network();
        }

        /// <summary>Connected to a network (launcher: network on|off).</summary>
        public static bool NetworkOn = true;

        /// <summary>GPS fix, or null when the GPS is off (launcher: gps LAT LON|off).</summary>
        public static (double Latitude, double Longitude)? Location = (4.6097, -74.0817);

        /// <summary>Fingerprint reader: "ok", "fail" or "none" (no reader or none enrolled).</summary>
        public static string Finger = "none";

        /// <summary>Picture file the camera returns, or null for no camera (launcher: camera FILE|none).</summary>
        public static string CameraFile;

        /// <summary>WAVE file the microphone records (launcher: mic FILE).</summary>
        public static string MicFile;

        /// <summary>Installed apps: package name and the permissions each asks for (launcher: app PACKAGE mock).</summary>
        public static readonly Dictionary<string, List<string>> InstalledApps = new Dictionary<string, List<string>>();

        /// <summary>Raised for each thing the phone shows: a toast, dialog, notification, sound or activity start.</summary>
        public static event Action<string> Shown;

        public static void Show(string text)
        {
            Shown?.Invoke(text);
        }

        /// <summary>Back to a new phone's state.</summary>
        public static void Reset()
        {
            NetworkOn = true;
            Location = (4.6097, -74.0817);
            Finger = "none";
            CameraFile = null;
            MicFile = null;
            InstalledApps.Clear();
        }

        /// <summary>Goes direct while NetworkOn; else to a local port that is bound but never listens, so the connection is refused.</summary>
        private class Network : IWebProxy
        {
            private readonly Socket closed = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            private readonly Uri refused;

            public Network()
            {
                closed.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                refused = new Uri("http://" + closed.LocalEndPoint);
            }

            public ICredentials Credentials { get; set; }

            public Uri GetProxy(Uri destination) => refused;

            public bool IsBypassed(Uri host) => NetworkOn;
        }
    }
}
