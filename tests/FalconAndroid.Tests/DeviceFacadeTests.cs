/*
 * Runs single command lines of the kind the server sends through SyncDeviceThread.executeCommand,
 * then checks both the returned status text and the rows left in a test database. Each test
 * instance gets its own database from TestDatabase.Create and one Device, which is saved only
 * where a test saves it. The status codes the tests expect are "0" for success, "10" when the
 * named PIN has no person, and "1" for a line with no PIN or an unknown table, class or command.
 */
using ComunicationProtocol;
using Model;
using Xunit;

namespace FalconAndroid.Tests
{
    /// <summary>
    /// The server's commands run against a real database file.
    /// </summary>
    public class DeviceFacadeTests
    {
        /// <summary>
        /// xUnit builds a new instance for each Fact, so each test starts from its own database.
        /// </summary>
        private readonly Database db = TestDatabase.Create();
        /// <summary>
        /// Every command receives this device, but only the CLEAR test stores it, to show that
        /// CLEAR DATA keeps the device row.
        /// </summary>
        private readonly Device device = new Device { identification = "AB12", ip_address = "localhost", ip_port = "1" };

        private string Run(string line)
        {
            return SyncDeviceThread.executeCommand(device, line);
        }

        /// <summary>
        /// Defaults processed to "T", so a test can see a command flip it to "F" and mark the
        /// person for upload again.
        /// </summary>
        private Person AddPerson(string pin, string processed = "T")
        {
            var person = new Person { device_user_id = pin, name = "P" + pin, processed = processed };
            db.SavePerson(person);
            return person;
        }

        [Fact]
        public void DataUserUpsertsThePersonByPin()
        {
            // Fields after the command words are tab-separated key=value pairs, and the UPDATE
            // user and USER forms are handled alike.
            Assert.Equal("0", Run("DATA UPDATE user PIN=21\tName=Ana\tPri=2\tPasswd=81aaec388138a8a2b5d0e79943c660c6\tlast_name=Ruiz\tidentification=99\tverify_permissions=2"));
            // This line carries only a new name, yet the count stays 1 and last_name, privilege
            // and verify_permissions survive, so a second line updates the existing person found
            // by PIN.
            Assert.Equal("0", Run("DATA USER PIN=21\tName=Ana Maria"));
            var person = db.GetEmployByDeviceUserId("21");
            Assert.Equal(1, db.GetCount<Person>());
            Assert.Equal("Ana Maria", person.name);
            Assert.Equal("Ruiz", person.last_name);
            Assert.Equal(2, person.privilege);
            Assert.Equal(2, person.verify_permissions);
            // A person written by the server is stored as processed "T" and is not marked for
            // upload.
            Assert.Equal("T", person.processed);
            // With no PIN there is nothing to find the person by, so the line fails with "1".
            Assert.Equal("1", Run("DATA UPDATE user Name=Nadie"));

            // The prefix in another case, and a value that holds '='.
            Assert.Equal("0", Run("data update user PIN=22\tName=Eva\tprofile_picture=AQIDBA=="));
            // A value ending in "==" survives intact, so each pair is split only at its first '='.
            Assert.Equal("AQIDBA==", db.GetEmployByDeviceUserId("22").profile_picture);
        }

        [Fact]
        public void DataFpStoresTheTemplateOfAKnownPin()
        {
            var person = AddPerson("5");
            // FINGERTMP and FP both write finger 6 of PIN 5, and Single() below shows the second
            // write replaced the first rather than adding a row.
            Assert.Equal("0", Run("DATA UPDATE FINGERTMP PIN=5\tFID=6\tSize=4\tValid=1\tTMP=QUJD=="));
            Assert.Equal("0", Run("DATA FP PIN=5\tFID=6\tSize=4\tValid=1\tTMP=REVG=="));
            var fp = db.GetFingerPrintByPersonId(person.ID).Single();
            Assert.Equal(6, fp.fingerid);
            Assert.Equal(FingerPrint.FP, fp.tmp_type);
            // The stored MD5 is that of the second template text, which confirms the replacement.
            Assert.Equal(Utils.GetMd5("REVG=="), fp.templateMD5);
            // An unknown PIN answers "10" and creates no person.
            Assert.Equal("10", Run("DATA FP PIN=404\tFID=1\tTMP=QUJD"));
        }

        [Fact]
        public void DelUserRemovesThePersonWithFingerprintsAndMarks()
        {
            var person = AddPerson("5");
            AddPerson("6");
            db.SaveFingerPrint(new FingerPrint { person_id = person.ID, template = "A" });
            db.SaveAttendance(new Attendance { person_id = person.ID, processed = "F" });
            // Deleting a person also removes that person's fingerprints and attendance rows, while
            // the other person stays.
            Assert.Equal("0", Run("DATA DELETE user PIN=5"));
            Assert.Null(db.GetEmployByDeviceUserId("5"));
            Assert.Equal(0, db.GetCount<FingerPrint>());
            Assert.Equal(0, db.GetCount<Attendance>());
            Assert.Equal(1, db.GetCount<Person>());
            // The DEL_USER spelling of the same delete finds nobody the second time and answers
            // "10".
            Assert.Equal("10", Run("DATA DEL_USER PIN=5"));
        }

        [Fact]
        public void QueriesMarkRowsForUploadAgain()
        {
            AddPerson("5");
            AddPerson("6");
            // QUERY USERINFO with a PIN flips only that person's processed flag to "F".
            Assert.Equal("0", Run("DATA QUERY USERINFO PIN=5"));
            Assert.Equal("F", db.GetEmployByDeviceUserId("5").processed);
            Assert.Equal("T", db.GetEmployByDeviceUserId("6").processed);

            db.SaveAttendance(new Attendance { person_id = 1, processed = "T" });
            // Querying the transaction table sets attendance back to unprocessed, and the count of
            // 1 is the row just saved as "T".
            Assert.Equal("0", Run("DATA QUERY tablename=transaction,fielddesc=*"));
            Assert.Equal(1, db.GetNotProcessedAttCount());
            // tablename=user resets every person, so none stays "T".
            Assert.Equal("0", Run("DATA QUERY tablename=user"));
            Assert.Equal(0, db.GetCount<Person>(x => x.processed == "T"));
            // A table name with no handler answers "1".
            Assert.Equal("1", Run("DATA QUERY tablename=workcode"));
        }

        [Fact]
        public void ClearCommandsEmptyTheirTablesButKeepTheDevice()
        {
            db.SaveDevice(device);
            var person = AddPerson("5");
            person.profile_picture = "foto";
            db.UpdatePerson(person);
            db.SaveAttendance(new Attendance { person_id = person.ID, photo = "foto" });
            // CLEAR PHOTO nulls the photo of persons and attendance but keeps the rows.
            Assert.Equal("0", Run("CLEAR PHOTO"));
            Assert.Null(db.GetPerson(person.ID).profile_picture);
            Assert.Null(db.GetAttendance().Single().photo);
            // CLEAR LOG deletes only attendance, and CLEAR DATA then deletes persons while the
            // saved device survives.
            Assert.Equal("0", Run("CLEAR LOG"));
            Assert.Equal(0, db.GetCount<Attendance>());
            Assert.Equal(1, db.GetCount<Person>());
            Assert.Equal("0", Run("CLEAR DATA"));
            Assert.Equal(0, db.GetCount<Person>());
            Assert.Single(db.GetDevices());
        }

        [Fact]
        public void InfoCheckAndRebootAskForTheInfoAgain()
        {
            AddPerson("5");
            // infoSuccess is static, so it is set true first to show that INFO resets it and the
            // device info is asked for again.
            SyncDeviceThread.infoSuccess = true;
            Assert.Equal("0", Run("INFO"));
            Assert.False(SyncDeviceThread.infoSuccess);
            SyncDeviceThread.infoSuccess = true;
            // CHECK resets the same flag and, as the last assert shows, also marks persons "F".
            Assert.Equal("0", Run("CHECK"));
            Assert.False(SyncDeviceThread.infoSuccess);
            Assert.Equal("F", db.GetEmployByDeviceUserId("5").processed);
        }

        [Fact]
        public void SetOptionsStoreEachPairInConfig()
        {
            // OPTIONS takes comma-separated pairs and OPTION takes one pair. A repeated name
            // updates its Config row, so Delay ends at 60 in a single row.
            Assert.Equal("0", Run("SET OPTIONS MinTimeToAccept=3,Delay=30"));
            Assert.Equal("0", Run("SET OPTION Delay=60"));
            Assert.Equal("3", db.GetConfigParemeterValue("MinTimeToAccept", null));
            Assert.Equal("60", db.GetConfigParemeterValue("Delay", null));
            Assert.Equal(1, db.GetCount<Config>(x => x.name_parameter == "Delay"));
        }

        [Fact]
        public void UserAuthorizeAndBioPhotoNeedAKnownPin()
        {
            AddPerson("5");
            // userauthorize stores TZ in timezones, and biophoto stores content as the profile
            // picture. Both answer "10" for an unknown PIN.
            Assert.Equal("0", Run("DATA UPDATE userauthorize PIN=5\tTZ=0001000100000000"));
            Assert.Equal("0", Run("DATA UPDATE biophoto PIN=5\tType=9\tcontent=aGVsbG8="));
            var person = db.GetEmployByDeviceUserId("5");
            Assert.Equal("0001000100000000", person.timezones);
            Assert.Equal("aGVsbG8=", person.profile_picture);
            Assert.Equal("10", Run("DATA UPDATE userauthorize PIN=9\tTZ=1"));
            Assert.Equal("10", Run("DATA UPDATE biophoto PIN=9\tcontent=aGVsbG8="));
        }

        [Fact]
        public void InsertAndDeleteModelClassesFromJson()
        {
            // INSERT turns the JSON content into the named model class, and a second insert with
            // the same ID replaces the row, here renaming it.
            Assert.Equal("0", Run("INSERT CLASS=Menu\tcontent={\"ID\":4,\"name\":\"Almuerzo\",\"pto_id\":1,\"status_id\":1}"));
            Assert.Equal("0", Run("INSERT CLASS=Menu\tcontent={\"ID\":4,\"name\":\"Cena\",\"pto_id\":1,\"status_id\":1}"));
            Assert.Equal("Cena", db.GetMenu(4).name);
            // getDefaultSchedule also sees the replaced menu.
            Assert.Equal("Cena", MenuDBO.getDefaultSchedule().name);
            Assert.Equal("0", Run("INSERT CLASS=MenuService\tcontent={\"service_id\":2,\"menu_id\":4}"));
            // Inserting the same service and menu pair twice still leaves one row.
            Assert.Equal("0", Run("INSERT CLASS=MenuService\tcontent={\"service_id\":2,\"menu_id\":4}"));
            Assert.Equal(1, db.GetCount<MenuService>());
            // DELETE needs only the ID in its content.
            Assert.Equal("0", Run("DELETE CLASS=Menu\tcontent={\"ID\":4}"));
            Assert.Null(db.GetMenu(4));
            // Device is not accepted as an INSERT class and answers "1".
            Assert.Equal("1", Run("INSERT CLASS=Device\tcontent={\"ID\":1}"));
        }

        [Fact]
        public void UnknownCommandsAnswerParameterError()
        {
            // A command word with no handler answers "1".
            Assert.Equal("1", Run("SHELL reboot"));
        }
    }
}
