/*
 * Drives the app through Run steps such as tap, type, swipe and back, whose returned screen output
 * is searched, and checks what the database and the ServerFixture record. The tests enrol a phone
 * number with its SMS code, page and search the employee list, take employee photos, and mark by
 * password, fingerprint and voice. Each test begins with SetUp from AppTest, and Enrol registers a
 * number before the marking steps.
 */
using Model;
using StandIn;
using Xunit;

namespace FalconAndroid.Tests
{
    /// <summary>
    /// Enrolment by phone, the employee list and marking, against the server stand-in.
    /// </summary>
    public class EmployeeJobTests : AppTest
    {
        /// <summary>
        /// Writes a mono, 8-bit, 8000 Hz PCM WAV of 800 samples to a new temp file. The samples
        /// depend only on seed, so equal seeds give identical recordings and different seeds give
        /// different ones.
        /// </summary>
        private static string Wave(byte seed)
        {
            // Each sample is (i * seed) mod 256. For seed 3 that runs 0, 3, 6 up to 255 at i = 85,
            // then 2 at i = 86.
            var samples = Enumerable.Range(0, 800).Select(i => (byte)(i * seed)).ToArray();
            string path = Path.Combine(Path.GetTempPath(), "voice-" + seed + "-" + Guid.NewGuid().ToString("N") + ".wav");
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                // The RIFF size field is 36 plus the data length, which covers the header bytes
                // after this field plus the samples.
                writer.Write("RIFF"u8.ToArray()); writer.Write(36 + samples.Length); writer.Write("WAVEfmt "u8.ToArray());
                writer.Write(16); writer.Write((short)1); writer.Write((short)1); writer.Write(8000); writer.Write(8000);
                writer.Write((short)1); writer.Write((short)8); writer.Write("data"u8.ToArray()); writer.Write(samples.Length);
                writer.Write(samples);
            }
            return path;
        }

        [Fact]
        public void AKnownPhoneIsEnrolledWithItsSmsCodeAndMarksByPasswordAfterAServerRestart()
        {
            SetUp();
            Assert.Contains("[activity] MainActivity", Enrol("3004445566"));
            Person carlos = Db.GetEmployByCellphone("3004445566");
            Assert.Equal("Carlos", carlos.name);
            Assert.Equal("102", carlos.device_user_id);

            // The server keeps the phone's registration across a restart.
            ServerFixture.Restart();
            // The password is typed in two parts. Pressing enter after "clav" is refused with a
            // toast and writes no attendance.
            Run("tap btnVerify", "type passwordText clav");
            Assert.Contains("[toast] Password Incorrecto", Run("key passwordText enter"));
            Assert.Empty(Db.GetAttendance());
            // Typing the final letter completes the password, and the mark is made without enter.
            // It is sent at once, so it is stored as processed "T".
            string output = Run("type passwordText e");
            Assert.Contains("[sound] camerashoot", output);
            Assert.Contains("[toast] " + Host.GetString(Resource.String.send_att_ok), output);
            Attendance mark = Db.GetAttendance().Single();
            Assert.Equal("T", mark.processed);
            // The position is stored as latitude and longitude joined by a comma.
            Assert.Equal("4.6097,-74.0817", mark.gps_position);
            // The server prints the mark with its PIN and time, which shows the upload reached it.
            Assert.Contains("PIN 102 Carlos Pérez at " + mark.time, ServerFixture.Printed);
            // Going back lists the mark tagged as sent.
            Assert.Contains("<enviado>", Run("back"));
        }

        [Fact]
        public void EnrolmentRefusalsGiveTheirMessages()
        {
            SetUp();
            // A wrong SMS code is refused, and no person is stored.
            Run("tap btnEnroll", "type etNumber 3004445566", "tap btnCheck", "type etCode ZZZZZ");
            Assert.Contains("[toast] El código no es válido", Run("tap btnCode"));
            Assert.Null(Db.GetEmployByCellphone("3004445566"));
            // With the network off, the same tap reports no network instead.
            Run("network off");
            Assert.Contains("[toast] " + Host.GetString(Resource.String.NoNetwork), Run("tap btnCode"));
            Run("network on", "back", "tap btnEnroll", "type etNumber 3009999999");
            // A number the server does not know is reported as not found.
            Assert.Contains("[toast] " + Host.GetString(Resource.String.DeviceNoFound), Run("tap btnCheck"));
            Run("network on", "back");
            Enrol("3004445566");
            Run("tap btnEnroll", "type etNumber 3004445566");
            // A number already enrolled raises a dialog, and confirming it moves on to code entry.
            Assert.Contains("[dialog] " + Host.GetString(Resource.String.UserExists), Run("tap btnCheck"));
            Assert.Contains("Ingrese el código", Run("dialog OK"));
        }

        [Fact]
        public void TestEntriesOfTheEnrolScreen()
        {
            SetUp();
            // These three numbers are handled by the enrol screen itself. 555 goes straight to
            // code entry, 321 creates a tester with device user id 1000000001, and 111 reopens
            // device creation with persons and devices emptied.
            Run("tap btnEnroll", "type etNumber 555");
            Assert.Contains("etCode:", Run("tap btnCheck"));
            Run("back", "tap btnEnroll", "type etNumber 321", "tap btnCheck");
            Assert.StartsWith("Tester", Db.GetEmployByDeviceUserId("1000000001").name);
            Run("tap btnEnroll", "type etNumber 111");
            Assert.Contains("dialog DeviceCreate", Run("tap btnCheck"));
            Assert.Empty(Db.GetPerson());
            Assert.Empty(Db.GetDevices());
        }

        [Fact]
        public void EmployeeListPagesSearchesTakesPhotosAndOpensVerify()
        {
            SetUp();
            Device device = Db.GetFirstDevice();
            device.TransFlag = "EnrollFace";
            Db.UpdateDevice(device);
            // Twelve numbered employees plus one more make 13, which fill two pages as the footer
            // "Pag 1/2 Empl 13/13" shows.
            for (int i = 0; i < 12; i++)
            {
                Db.SaveEmploy(new Person { name = "Empleado" + i.ToString("00"), identification = "90" + i, device_user_id = "90" + i, processed = "T" });
            }
            Db.SaveEmploy(new Person { name = "Zoe", identification = "777", device_user_id = "777", processed = "T" });
            string list = Run("back", "tap btnEnroll", "back", "tap btnVerify");
            Assert.Contains("employeeListView: 11 rows", list);
            Assert.Contains("Pag 1/2 Empl 13/13", list);
            Assert.Contains("employeeListView: 4 rows", Run("swipe employeeListView left"));
            // A search that changes the count starts again from the first page.
            Assert.Contains("0: Pag 1/2", Run("type etSearchEmployee em"));
            Assert.Contains("0: Pag 2/2", Run("swipe employeeListView left"));
            Run("back", "tap btnVerify");
            string found = Run("type etSearchEmployee zo");
            Assert.Contains("employeeListView: 2 rows", found);
            Assert.Contains("Zoe", found);

            string picture = Path.GetTempFileName();
            File.WriteAllBytes(picture, new byte[] { 1, 2, 3 });
            // The camera step sets the file the next photo reads. Tapping the row's image stores
            // those bytes Base64-encoded as the profile picture and sets processed to "F" for
            // upload.
            Run("camera " + picture, "row employeeListView 1 tap imgLVUser");
            Person zoe = Db.GetEmployByDeviceUserId("777");
            Assert.Equal("AQID", zoe.profile_picture);
            Assert.Equal("F", zoe.processed);
            Assert.Contains("employName: Zoe", Run("row employeeListView 1 tap imgLVOk"));

            // The server removes Zoe while her row is still listed: her screen opens empty.
            Run("back");
            // The listed person is deleted straight through the command handler, so opening the
            // stale row must still show the employee screen without an error.
            Assert.Equal("0", ComunicationProtocol.SyncDeviceThread.executeCommand(Db.GetFirstDevice(), "DATA DELETE USERINFO PIN=777"));
            string gone = Run("row employeeListView 1 tap imgLVOk");
            Assert.Contains("[activity] EmployActivity", gone);
            Assert.DoesNotContain("[error]", gone);
        }

        [Fact]
        public void FingerprintMarksOnTheEmployeesOwnPhone()
        {
            SetUp();
            Enrol("3004445566");
            // After "finger ok", the verify screen offers a fingerprint button, and a tap on it
            // marks with the FINGERPRINT mode.
            Run("finger ok");
            string screen = Run("tap btnVerify");
            Assert.Contains("fingerbutton", screen);
            Assert.Contains("[toast] " + Host.GetString(Resource.String.send_att_ok), Run("tap fingerbutton"));
            Assert.Equal(Attendance.FINGERPRINT, Db.GetAttendance().Single().verification_mode_id);
        }

        [Fact]
        public void VoiceIsEnrolledWithThreeRecordingsThenVerifiedAndMarks()
        {
            SetUp();
            // Enrolling this number opens the employee screen rather than the main screen, which
            // is where voice recording starts.
            string output = Enrol("3007778899");
            Assert.Contains("[activity] EmployActivity", output);
            string voice = Wave(3);
            // Three recordings of the same wave complete voice enrolment and return to the main
            // screen.
            Run("mic " + voice, "tap buttonRecord", "tap buttonRecord");
            Assert.Contains("Enrolamiento satisfactorio", Run("tap buttonRecord"));
            Assert.Contains("[activity] MainActivity", phone.Shown.Last(x => x.StartsWith("[activity]")) );

            // A recording made from another seed fails verification, and the enrolled wave then
            // marks with the VOICE mode.
            Run("mic " + Wave(5), "tap btnVerify");
            Assert.Contains(Host.GetString(Resource.String.attError2), Run("tap buttonRecord"));
            Run("mic " + voice);
            Assert.Contains("[toast] " + Host.GetString(Resource.String.send_att_ok), Run("tap buttonRecord"));
            Assert.Equal(Attendance.VOICE, Db.GetAttendance().Single().verification_mode_id);
        }

        [Fact]
        public void LogUploadAndDebugLogReachTheServer()
        {
            SetUp();
            Enrol("3004445566");
            // The log upload runs in the background, so the steps wait before the server output is
            // checked.
            Run("menu menuUploadLogFile", "wait 1500");
            Assert.Contains("Log zip received", ServerFixture.Printed);
            Run("menu menuLog", "tap btnVerify");
            Assert.Contains("Phone log [", ServerFixture.Printed);
            // StartTime is static, and clearing it stops the debug log switched on by menuLog from
            // carrying into other tests.
            FalconMobile.webConnection.WebConnectionBase.StartTime = null;
        }
    }
}
