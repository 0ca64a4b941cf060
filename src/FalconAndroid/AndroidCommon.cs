using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;

namespace FalconAndroid
{
    /// <summary>
    /// Helpers shared by the activities: the attendance sync service, the rooted and
    /// mock-location checks, and picture conversions.
    /// </summary>
    public static class AndroidCommon
    {
        private static readonly string[] suPaths = { "/system/app/Superuser.apk", "/sbin/su", "/system/bin/su", "/system/xbin/su",
            "/data/local/xbin/su", "/data/local/bin/su", "/system/sd/xbin/su", "/system/bin/failsafe/su", "/data/local/su", "/su/bin/su" };

        public static void StartAttSyncService(Context context)
        {
            context.StartService(new Intent(context, typeof(SyncAttService)));
        }

        /// <summary>
        /// A build signed with test keys or an su binary on the phone counts as rooted.
        /// </summary>
        public static bool isDeviceRooted(out string reason)
        {
            if (Build.Tags != null && Build.Tags.Contains("test-keys"))
            {
                reason = "test-keys";
                return true;
            }
            string su = suPaths.FirstOrDefault(File.Exists);
            reason = su ?? "";
            return su != null;
        }

        /// <summary>
        /// True when an installed app, other than this one and the known exceptions, asks for the
        /// mock location permission; the reason names those apps.
        /// </summary>
        public static bool AreThereMockPermissionApps(Context context, ContentResolver contentResolver, out string reason)
        {
            List<string> mockApps = new List<string>();
            PackageManager pm = context.PackageManager;
            foreach (var app in pm.GetInstalledApplications(PackageInfoFlags.MetaData))
            {
                if (app.PackageName == context.PackageName || FalconFacade.isAppException(app.PackageName))
                {
                    continue;
                }
                var permissions = pm.GetPackageInfo(app.PackageName, PackageInfoFlags.Permissions).RequestedPermissions;
                if (permissions != null && permissions.Contains("android.permission.ACCESS_MOCK_LOCATION"))
                {
                    mockApps.Add(app.PackageName);
                }
            }
            reason = string.Join(", ", mockApps);
            return mockApps.Count > 0;
        }

        public static Bitmap Base64ToBitmap(string base64)
        {
            byte[] bytes = Convert.FromBase64String(base64);
            return BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);
        }

        public static Bitmap GetImageBitmapFromUrl(string url)
        {
            using (var httpClient = new HttpClient())
            {
                byte[] bytes = httpClient.GetByteArrayAsync(url).Result;
                return BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);
            }
        }

        public static string ImageToBase64(Stream stream)
        {
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                stream.Dispose();
                return Convert.ToBase64String(memory.ToArray());
            }
        }
    }
}
