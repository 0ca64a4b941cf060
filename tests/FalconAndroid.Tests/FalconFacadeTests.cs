/*
 * Calls FalconFacade.Instance directly with a Screen object that serves as both the result
 * callback and the GPS and camera device, and that records every result the facade reports.
 * Registered enrols an employee through the facade's registration calls. The tests then check when
 * a mark is refused, saved or sent. The last test drives the app instead and ticks the attendance
 * sync service by reflection, following an offline mark until it is sent.
 */
using System.Reflection;
using FalconApplication;
using Model;
using StandIn;
using Xunit;

namespace FalconAndroid.Tests
{
    /// <summary>
    /// Marking through FalconFacade with the GPS, camera and result callbacks of a screen.
    /// </summary>
    public class FalconFacadeTests : AppTest
    {
        /// <summary>
        /// Fake and Location decide what the GPS reports, and Picture is what the camera returns,
        /// null until a test sets it.
        /// </summary>
        private class Screen : IFFCallBack, IGPSCameraDevice
        {
            public readonly List<(int result, int code)> Results = new List<(int, int)>();
            public string Picture;
            public bool Fake;
            public (string, string) Location = ("4.6", "-74.1");

            /// <summary>
            /// Only the result type and code are kept, and the message is dropped.
            /// </summary>
            public void ProcessResponse(int result_type, string message = null, int code = 0) => Results.Add((result_type, code));
            public Task<string> TakePicture() => Task.FromResult(Picture);
            public bool IsFakeGPS(out string reason) { reason = Fake ? "com.fake.gps" : ""; return Fake; }
            public Task<(string latitude, string longitude)> GetLocation() => Task.FromResult(Location);
        }

        private readonly Screen screen = new Screen();

        /// <summary>Carlos registered on a phone device, as EnrollActivity does.</summary>
        private async Task<Person> Registered(string transFlag = null)
        {
            // A phone device (device_model 2), optionally with a TransFlag, is saved first, and
            // its identification and model are passed to registerCodeAsync.
            var db = TestDatabase.Create();
            db.SaveDevice(new Device { ip_address = "localhost", ip_port = "443", identification = "FACADE1", device_model = 2, TransFlag = transFlag });
            // The code from SmsCode is confirmed by registerCodeAsync, whose answer supplies the
            // deviceUserId and password saved on the person.
            await FalconFacade.Instance.registerEmployAsync("3004445566");
            string code = SmsCode("3004445566");
            var answer = await FalconFacade.Instance.registerCodeAsync("3004445566", code, "FACADE1", 2);
            var person = new Person { CellPhone = "3004445566", code = code, name = "Carlos", device_user_id = answer["deviceUserId"].ToString(), password = answer["password"].ToString(), verify_permissions = 1 };
            db.SaveEmploy(person);
            return person;
        }

        [Fact]
        public async Task OnlyTheRightPasswordMarksAndSends()
        {
            Person carlos = await Registered();
            // A wrong password returns false before any callback or attendance row.
            Assert.False(await FalconFacade.Instance.VerifySaveAndSendAsync(carlos, "clav", screen, screen));
            Assert.Empty(screen.Results);
            Assert.Empty(Db.GetAttendance());

            Assert.True(await FalconFacade.Instance.VerifySaveAndSendAsync(carlos, "clave", screen, screen));
            // The right one reports creation and then success, in that order, and the mark is
            // saved as processed.
            Assert.Equal(new[] { IFFCallBack.CREATION_ATT, IFFCallBack.SUCCESS_ATT }, screen.Results.Select(x => x.result));
            Attendance mark = Db.GetAttendance().Single();
            Assert.Equal("T", mark.processed);
            Assert.Equal("4.6,-74.1", mark.gps_position);
        }

        [Fact]
        public async Task NoMarkWithAFakeOrMissingPosition()
        {
            Person carlos = await Registered();
            screen.Fake = true;
            // A fake GPS, and then an empty location, each stop the mark with their own result,
            // and nothing is saved.
            await FalconFacade.Instance.SaveAndSendAtt(carlos, Attendance.PASSWORD, screen, screen);
            screen.Fake = false;
            screen.Location = ("", "");
            await FalconFacade.Instance.SaveAndSendAtt(carlos, Attendance.PASSWORD, screen, screen);
            Assert.Equal(new[] { IFFCallBack.ATT_FAKE_GPS, IFFCallBack.CANNOT_GET_LOCATION }, screen.Results.Select(x => x.result));
            Assert.Empty(Db.GetAttendance());
        }

        [Fact]
        public async Task APhotoIsRequiredWhenTheDeviceAsksForIt()
        {
            // With TransFlag AttPhoto and no picture, every result is a message with code
            // ATT_PHOTO_REQUIRED and no mark is saved. Once the camera returns a picture, the mark
            // keeps it as its photo.
            Person carlos = await Registered("AttPhoto");
            await FalconFacade.Instance.SaveAndSendAtt(carlos, Attendance.PASSWORD, screen, screen);
            Assert.All(screen.Results, x => Assert.Equal((IFFCallBack.SHOW_MESSAGE, IFFCallBack.ATT_PHOTO_REQUIRED), x));
            Assert.Empty(Db.GetAttendance());

            screen.Picture = "QUJD";
            await FalconFacade.Instance.SaveAndSendAtt(carlos, Attendance.PASSWORD, screen, screen);
            Assert.Equal("QUJD", Db.GetAttendance().Single().photo);
        }

        [Fact]
        public void AMarkMadeWithoutNetworkIsSentOnceItIsBackThenTheSyncServiceStops()
        {
            SetUp();
            Enrol("3004445566");
            // Offline, the mark is saved unsent as processed "F", and the attendance sync service
            // is running.
            Run("network off", "tap btnVerify");
            Assert.Contains("[toast] " + Host.GetString(Resource.String.att_saved), Run("type passwordText clave"));
            Assert.Contains("<procesar>", Run("back"));
            Assert.Equal("F", Db.GetAttendance().Single().processed);
            Type syncAtt = typeof(FalconFacade).Assembly.GetType("FalconAndroid.SyncAttService");
            Assert.True(Host.IsServiceRunning(syncAtt));

            Run("network on");
            // Host's private static services map holds the running instances, so the timer
            // callback can be invoked by hand instead of waiting for the timer.
            var services = (Dictionary<Type, Android.App.Service>)typeof(Host).GetField("services", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            MethodInfo tick = syncAtt.GetMethod("HandleTimerCallback", BindingFlags.NonPublic | BindingFlags.Instance);
            tick.Invoke(services[syncAtt], new object[] { null });
            // The first tick sends the pending mark, and the service keeps running.
            WaitUntil(() => Db.GetNotProcessedAttCount() == 0);
            Assert.Contains("PIN 102 Carlos Pérez at " + Db.GetAttendance().Single().time, ServerFixture.Printed);
            Assert.True(Host.IsServiceRunning(syncAtt));
            // Waits for isRunning to clear. The second tick then has nothing left to send and
            // stops the service.
            WaitUntil(() => !(bool)syncAtt.GetField("isRunning", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(services[syncAtt]));
            tick.Invoke(services[syncAtt], new object[] { null });
            WaitUntil(() => !Host.IsServiceRunning(syncAtt));
        }
    }
}
