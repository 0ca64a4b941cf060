/*
 * Sets the phone up as a push device and checks that it stays in step with the ServerFixture.
 * Commands posted for the device's serial are run by the sync service, and marks and query answers
 * go back to the server. The sync pause is shortened by reflection for the first test and restored
 * afterwards. Other tests cover a refused login, a server that never answers, and command-line
 * parsing.
 */
using System.Reflection;
using ComunicationProtocol;
using Model;
using StandIn;
using Xunit;

namespace FalconAndroid.Tests
{
    /// <summary>
    /// A phone set up as a push device, in step with the iclock server stand-in.
    /// </summary>
    public class PushDeviceTests : AppTest
    {
        /// <summary>
        /// This is the private static pause between sync passes in milliseconds, restored below to
        /// 2 * 60 * 1000, which is two minutes.
        /// </summary>
        private static readonly FieldInfo sleep = typeof(SyncDeviceThread).GetField("timeSleepThread", BindingFlags.NonPublic | BindingFlags.Static);

        /// <summary>
        /// Posts one command line to the server's admin queue for the serial and throws if the post
        /// fails.
        /// </summary>
        private static void Queue(string serial, string command)
        {
            using (var client = new HttpClient())
            {
                client.PostAsync("https://localhost/admin/command?SN=" + serial, new StringContent(command)).Result.EnsureSuccessStatusCode();
            }
        }

        private static Type SyncDeviceService => typeof(FalconFacade).Assembly.GetType("FalconAndroid.SyncDeviceService");

        [Fact]
        public void EmployeesCommandsAndMarksStayInStepWithTheServer()
        {
            // A 300 ms pause makes the queued commands run soon after they are posted.
            sleep.SetValue(null, 300);
            try
            {
                // Logging in with credentials shows a commit toast, saves the device as model 6
                // with time zone -5, and fills the database with four persons.
                string output = SetUp("demo", "admin", "admin");
                Assert.Contains("[toast] " + Host.GetString(Resource.String.CommitRequest), output);
                WaitUntil(() => Db.GetCount<Person>() == 4);
                Assert.Contains("[notification] Falcon Mobile: " + Host.GetString(Resource.String.ok), phone.Shown);
                Device device = Db.GetFirstDevice();
                Assert.Equal(6, device.device_model);
                Assert.Equal("-5", device.TimeZone.ToString());

                // The test waits on Delay=20 from the third queued command, then checks that the
                // delete and the template from the first two took effect.
                Queue(device.identification, "DATA DELETE user PIN=103");
                Queue(device.identification, "DATA UPDATE FINGERTMP PIN=101\tFID=1\tSize=4\tValid=1\tTMP=QUJD");
                Queue(device.identification, "SET OPTIONS MinTimeToAccept=2,Delay=20");
                Queue(device.identification, "DATA QUERY USERINFO PIN=101");
                WaitUntil(() => Db.GetConfigParemeterValue("Delay", null) == "20");
                Assert.Null(Db.GetEmployByDeviceUserId("103"));
                Assert.Equal("QUJD", Db.GetFingerPrint().Single().template);
                // The USERINFO query marks PIN 101 for upload. The wait ends when it is "T" again
                // and the server has printed an OPERLOG upload.
                WaitUntil(() => Db.GetEmployByDeviceUserId("101").processed == "T" && ServerFixture.Printed.Contains("OPERLOG"));

                Run("menu menuAbout", "back", "tap btnVerify", "row employeeListView 2 tap imgLVOk");
                // No enrolment names a cloud on a push device: the mark goes to the default one, and
                // up as ATTLOG when the server asks for the table again.
                Assert.Contains("[toast] " + Host.GetString(Resource.String.send_att_ok), Run("type passwordText clave"));
                // The mark reaches the server at once, tagged with the device serial.
                Assert.Matches("PIN 102 Carlos Pérez at " + Db.GetAttendance().Single().time + " .* device=" + device.identification, ServerFixture.Printed);
                Queue(device.identification, "DATA QUERY tablename=transaction");
                WaitUntil(() => ServerFixture.Printed.Contains("Upload ATTLOG from " + device.identification + ": 102 "));

                // CLEAR LOG empties attendance, and the result "returned 0" shows up in the server
                // output.
                Queue(device.identification, "CLEAR LOG");
                WaitUntil(() => Db.GetCount<Attendance>() == 0);
                Assert.Contains("returned 0", ServerFixture.Printed);
            }
            finally
            {
                sleep.SetValue(null, 2 * 60 * 1000);
            }
        }

        [Fact]
        public void AWrongLoginIsShownAndNoSyncStarts()
        {
            // A wrong password shows the returned code 3 as a toast, and the sync service is not
            // running.
            Assert.Contains("[toast] 3", SetUp("demo", "admin", "wrong"));
            Assert.False(Host.IsServiceRunning(SyncDeviceService));
        }

        [Fact]
        public void AServerThatDoesNotAnswerIsShownAsANotification()
        {
            // Nothing answers on port 1, so login and info both return a status other than "0",
            // and the next start shows a notification ending with the network error message.
            MainDbModel.CreateModel(TestDatabase.VERSION);
            Db.SaveConfig(new Config { name_parameter = "TermsAndConditions", value_parameter = "T" });
            var device = new Device { identification = "NOANSWER", ip_address = "localhost", ip_port = "1", device_model = 6 };
            Db.SaveDevice(device);
            Assert.NotEqual("0", DeviceFacade.SendLogin(device));
            Assert.NotEqual("0", DeviceFacade.processInfo(device));

            phone.Start();
            WaitUntil(() => phone.Shown.Any(x => x.StartsWith("[notification]")));
            Assert.EndsWith(": " + Host.GetString(Resource.String.msg_eth_error), phone.Shown.First(x => x.StartsWith("[notification]")));
        }

        [Fact]
        public void AMalformedCommandLineStopsThePass()
        {
            var device = new Device { identification = "SN" };
            TestDatabase.Create();
            // A "C:" line without command text throws. A full line is answered with its ID, a
            // Return code and a CMD field, and "OK" gets an empty reply.
            Assert.Throws<Exception>(() => SyncDeviceThread.ProcessCommandLine(device, "C:7"));
            Assert.Equal("ID=7&Return=0&CMD=DATA\n", SyncDeviceThread.ProcessCommandLine(device, "C:7:CLEAR LOG"));
            Assert.Equal("", SyncDeviceThread.ProcessCommandLine(device, "OK"));
        }
    }
}
