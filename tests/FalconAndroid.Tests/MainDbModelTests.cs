/*
 * Checks how MainDbModel.CreateModel opens the database file. The file is encrypted, repeated
 * calls keep the saved data and write each default only once, and the upgrade steps run only when
 * the saved DBVersion is older than the version passed in.
 */
using System.Text;
using Model;
using Xunit;

namespace FalconAndroid.Tests
{
    public class MainDbModelTests
    {
        [Fact]
        public void TheDatabaseFileIsEncryptedAndReopensWithTheSameKey()
        {
            string home = TestDatabase.NewHome();
            MainDbModel.CreateModel(TestDatabase.VERSION);
            MainDbModel.databaseManager.SavePerson(new Person { name = "Ana", device_user_id = "5" });

            // A plain SQLite file begins with the 15 ASCII bytes "SQLite format 3", so a different
            // header shows the file is encrypted.
            byte[] header = File.ReadAllBytes(TestDatabase.FilePath(home)).Take(15).ToArray();
            Assert.NotEqual("SQLite format 3", Encoding.ASCII.GetString(header));

            // A second CreateModel reopens the same file with the same key and reads the saved
            // person back.
            MainDbModel.CreateModel(TestDatabase.VERSION);
            Assert.Equal("Ana", MainDbModel.databaseManager.GetEmployByDeviceUserId("5").name);
        }

        [Fact]
        public void DefaultsAreWrittenOnceAndTheVersionIsKept()
        {
            TestDatabase.Create();
            // After a further CreateModel, each default still has exactly one Config row.
            MainDbModel.CreateModel(TestDatabase.VERSION);
            var db = MainDbModel.databaseManager;
            Assert.Equal(1, db.GetCount<Config>(x => x.name_parameter == "AttManual"));
            Assert.Equal(1, db.GetCount<Config>(x => x.name_parameter == "DBVersion"));
            Assert.Equal("T", db.GetConfigParemeterValue("AttFingerPrint", null));
            Assert.Equal(TestDatabase.VERSION, db.GetConfigParemeterValue("DBVersion", null));
        }

        [Fact]
        public void UpgradeBlocksRunOnlyForAnOlderSavedVersion()
        {
            var db = TestDatabase.Create();
            var person = new Person { name = "Luis", device_user_id = "8" };
            db.SavePerson(person);
            db.SaveFingerPrint(new FingerPrint { person_id = person.ID, fingerid = 1, tmp_type = 0, template = "AAA" });

            MainDbModel.CreateModel(TestDatabase.VERSION);
            // At the current version, the fingerprint's tmp_type of 0 is left as it was.
            Assert.Equal(0, MainDbModel.databaseManager.GetFingerPrint().Single().tmp_type);

            var version = MainDbModel.databaseManager.GetConfigParameter("DBVersion");
            // Lowering the saved version below the current one makes the next CreateModel run the
            // upgrade, which sets tmp_type to FP and format to FORMAT_ZK.
            version.value_parameter = "1.8.4.0";
            MainDbModel.databaseManager.UpdateConfig(version);
            MainDbModel.CreateModel(TestDatabase.VERSION);
            var fp = MainDbModel.databaseManager.GetFingerPrint().Single();
            Assert.Equal(FingerPrint.FP, fp.tmp_type);
            Assert.Equal(FingerPrint.FORMAT_ZK, fp.format);
        }
    }
}
