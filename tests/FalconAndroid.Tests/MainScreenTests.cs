/*
 * Starts the app on a test phone and checks the first-start dialogs, the main menu entries, the
 * update check, crash reporting on a later start, the paged attendance list, and the checks that
 * disable marking. Most tests start from SetUp. The crash test starts new Shell instances over the
 * same data directory, so saved state carries from one start to the next.
 */
using Android.OS;
using FalconMobile.webConnection;
using Model;
using StandIn;
using Xunit;

namespace FalconAndroid.Tests
{
    /// <summary>
    /// First start, the main screen, its menu and the device checks.
    /// </summary>
    public class MainScreenTests : AppTest
    {
        [Fact]
        public void FirstStartSavesThePhoneDeviceThenAsksForTheTerms()
        {
            // With no device saved, the first start opens device creation. The initials entered
            // there build the server address, port 443 and phone model 2, and the terms start
            // unaccepted as "F".
            phone.Start();
            Assert.Contains("dialog DeviceCreate", phone.Screen());
            Run("type txtEnterpriseInitials demo");
            Assert.Contains("dialog TermsAndConditions", Run("tap btnDialogContinue"));

            Device device = Db.GetFirstDevice();
            Assert.Equal("demo.attendance-server.example", device.ip_address);
            Assert.Equal("443", device.ip_port);
            Assert.Equal(2, device.device_model);
            Assert.Equal("F", Db.GetConfigParemeterValue("TermsAndConditions", null));

            // Accepting stores "T", and no dialog remains.
            Assert.DoesNotContain("dialog", Run("tap btn_accept"));
            Assert.Equal("T", Db.GetConfigParemeterValue("TermsAndConditions", null));
        }

        [Fact]
        public void MenuReopensSetupTurnsOnTheDebugLogAndShowsAbout()
        {
            SetUp();
            string serial = Db.GetFirstDevice().identification;
            Assert.Contains("deviceSerialNumber: " + serial, Run("menu menuSetup"));
            // Setup shows the saved serial. The typed text is added to the initials already shown,
            // and the existing device is updated rather than a new one added.
            Run("type txtEnterpriseInitials x", "tap btnDialogContinue");
            Assert.Equal("demox.attendance-server.example", Db.GetFirstDevice().ip_address);
            Assert.Single(Db.GetDevices());

            Run("menu menuLog");
            // menuLog turns the debug log on, and StartTime is cleared so the log does not stay on
            // for other tests.
            Assert.True(WebConnectionBase.isLogActive());
            WebConnectionBase.StartTime = null;

            string about = Run("menu menuAbout");
            Assert.Contains("AboutActivity", about);
            Assert.Contains("1.8.5.0", about);
        }

        [Fact]
        public void UpdateSearchOpensTheStorePageOnlyWhenItHoldsANewerVersion()
        {
            SetUp();
            // When the server offers the same store version, the check reports that the app is up
            // to date. After a restart with a copy of enterprise.json naming 1.9.0, the store page
            // is opened instead.
            Run("menu menuUpdate");
            WaitUntil(() => phone.Shown.Contains("[toast] FalconMobile Esta Actualizado a la Version 1.8.5.0"));
            string newer = Path.GetTempFileName();
            File.WriteAllText(newer, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "enterprise.json")).Replace("\"storeVersion\": \"1.8.5.0\"", "\"storeVersion\": \"1.9.0\""));
            try
            {
                ServerFixture.Restart(newer);
                Run("menu menuUpdate");
                WaitUntil(() => phone.Shown.Contains("[open] http://play.google.com/store/apps/details?id=com.example.falconandroid"));
            }
            finally
            {
                // Restarting with the usual data keeps the version the same for later tests.
                ServerFixture.Restart();
            }
        }

        [Fact]
        public void ACrashIsReportedOnceOnTheNextStartWithAnApology()
        {
            // Initials containing a space make an invalid server URI, so the check tap fails with
            // UriFormatException.
            SetUp("de mo");
            Run("tap btnEnroll", "type etNumber 3004445566");
            Assert.Contains("[error] UriFormatException", Run("tap btnCheck"));

            // The next start apologises and stores the exception text in the Exceptions config,
            // and a third start shows no apology.
            var again = new Shell(phone.DataDir);
            again.Start();
            Assert.Contains("[toast] Pedimos disculpas. Estamos Trabajando para resolver los inconvenientes", again.Shown);
            Assert.StartsWith("System.UriFormatException: ", Db.GetConfigParemeterValue("Exceptions", null));
            var third = new Shell(phone.DataDir);
            third.Start();
            Assert.DoesNotContain("[toast] Pedimos disculpas. Estamos Trabajando para resolver los inconvenientes", third.Shown);
        }

        [Fact]
        public void AttendanceListPagesTenMarksAtATimeAndWrapsToTheFirstPage()
        {
            SetUp();
            // Ninety bytes that begin with the JPEG start marker FF D8.
            var jpeg = new byte[90];
            jpeg[0] = 0xFF;
            jpeg[1] = 0xD8;
            string photo = Convert.ToBase64String(jpeg);
            // Times run from 08:00 to 08:24. Marks 0 to 19 are processed and 15 to 24 carry
            // photos, so ten per page makes three pages: 15 to 24, then 5 to 14, then 0 to 4.
            for (int i = 0; i < 25; i++)
            {
                // The first page (the latest ten marks) carries photos; the second has none.
                Db.SaveAttendance(new Attendance { time = "2026-12-01 08:" + i.ToString("00") + ":00", processed = i < 20 ? "T" : "F", photo = i >= 15 ? photo : null });
            }
            Assert.Contains("<bitmap>", Run("refresh swipe2"));
            Assert.Contains("0: Pag 1/3 Marc 20/25", phone.Screen());
            string second = Run("swipe lstAttendances left");
            Assert.Contains("0: Pag 2/3", second);
            Assert.DoesNotContain("<bitmap>", second);
            string last = Run("swipe lstAttendances left");
            Assert.Contains("lstAttendances: 6 rows", last);
            // Swiping past the last page wraps back to the first.
            Assert.Contains("0: Pag 1/3", Run("swipe lstAttendances left"));
        }

        [Fact]
        public void AMockLocationAppOrARootedPhoneDisablesVerify()
        {
            // Two installed apps hold ACCESS_MOCK_LOCATION. The first, com.fake.gps, is named as
            // the reason, and verify is disabled.
            foreach (string app in new[] { "com.fake.gps", "com.samsung.gps" })
            {
                Phone.InstalledApps[app] = new List<string> { "android.permission.ACCESS_MOCK_LOCATION" };
            }
            SetUp();
            string output = Run("tap btnEnroll", "type etNumber 321", "tap btnCheck");
            Assert.Contains("[toast] " + Host.GetString(Resource.String.DeviceNoValid) + " com.fake.gps", output);
            Assert.Contains("btnVerify: Marcar Asistencia (disabled)", phone.Screen());

            string reason;
            Assert.True(AndroidCommon.AreThereMockPermissionApps(EmployApp.Current, null, out reason));
            Assert.Equal("com.fake.gps", reason);
            // isDeviceRooted reads Build.Tags. release-keys counts as not rooted, while test-keys
            // counts as rooted and is given as the reason, and the finally restores release-keys.
            Assert.False(AndroidCommon.isDeviceRooted(out reason));
            Build.Tags = "test-keys";
            try
            {
                Assert.True(AndroidCommon.isDeviceRooted(out reason));
                Assert.Equal("test-keys", reason);
            }
            finally
            {
                Build.Tags = "release-keys";
            }
        }
    }
}
