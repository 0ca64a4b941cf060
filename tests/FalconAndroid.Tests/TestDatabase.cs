using Model;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace FalconAndroid.Tests
{
    /// <summary>
    /// Opens the app's database in a new HOME, as the app does on a new phone.
    /// </summary>
    public static class TestDatabase
    {
        public const string VERSION = "1.8.5.0";

        public static string NewHome()
        {
            string home = Path.Combine(Path.GetTempPath(), "falcon-test-" + Guid.NewGuid().ToString("N"), "files");
            Directory.CreateDirectory(home);
            // .NET reads the app's Personal folder from XDG_DOCUMENTS_DIR, Xamarin from HOME.
            Environment.SetEnvironmentVariable("HOME", home);
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", home);
            return home;
        }

        public static Database Create()
        {
            NewHome();
            MainDbModel.CreateModel(VERSION);
            return MainDbModel.databaseManager;
        }

        public static string FilePath(string home)
        {
            return Path.Combine(home, "..", "Library", "EmployDB.db3");
        }
    }
}
