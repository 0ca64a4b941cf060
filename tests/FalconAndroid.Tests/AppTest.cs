using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using ComunicationProtocol;
using Microsoft.AspNetCore.Builder;
using Model;
using StandIn;
using Xunit;

namespace FalconAndroid.Tests
{
    /// <summary>
    /// The server stand-in on port 443 for the whole run, with a state file of its own; what it
    /// prints is kept.
    /// </summary>
    public class ServerFixture : IAsyncLifetime
    {
        private static readonly StringBuilder printed = new StringBuilder();
        private static readonly string stateFile = Path.Combine(Path.GetTempPath(), "falcon-server-" + Guid.NewGuid().ToString("N") + ".json");
        private static WebApplication server;

        public Task InitializeAsync()
        {
            var console = Console.Out;
            Console.SetOut(new TeeWriter(console, printed));
            Restart();
            return Task.CompletedTask;
        }

        public async Task DisposeAsync()
        {
            await server.DisposeAsync();
        }

        /// <summary>Stops the server if it runs, then starts it on the same state file (and the given enterprise file).</summary>
        public static void Restart(string dataFile = null)
        {
            server?.DisposeAsync().AsTask().Wait();
            server = StandInServer.StartAsync(443, dataFile, stateFile).Result;
        }

        public static string Printed
        {
            get { lock (printed) { return printed.ToString(); } }
        }

        private class TeeWriter : StringWriter
        {
            private readonly TextWriter console;
            private readonly StringBuilder copy;

            public TeeWriter(TextWriter console, StringBuilder copy)
            {
                this.console = console;
                this.copy = copy;
            }

            public override void WriteLine(string value)
            {
                lock (copy) { copy.AppendLine(value); }
                console.WriteLine(value);
            }
        }
    }

    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<ServerFixture>
    {
    }

    /// <summary>
    /// A new phone with the app on it, driven through the launcher's Shell as a person does.
    /// </summary>
    [Collection("app")]
    public abstract class AppTest
    {
        protected readonly Shell phone;

        protected AppTest()
        {
            // A new phone gets a new app process: the facade's cached settings and session go.
            typeof(FalconFacade).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            SyncDeviceThread.infoSuccess = false;
            FalconMobile.webConnection.WebConnectionBase.CLOUDTIME = "https://attendance-cloud.example";
            phone = new Shell(Path.Combine(Path.GetTempPath(), "falcon-app-" + Guid.NewGuid().ToString("N")));
        }

        protected static Database Db => MainDbModel.databaseManager;

        protected string Run(params string[] commands)
        {
            return string.Concat(commands.Select(phone.Run));
        }

        /// <summary>Starts the app and answers the setup dialog and the terms.</summary>
        protected string SetUp(string initials = "demo", string login = null, string password = null)
        {
            phone.Start();
            Run("type txtEnterpriseInitials " + initials);
            if (login != null)
            {
                Run("type txtLogin " + login, "type txtPassword " + password);
            }
            return Run("tap btnDialogContinue", "tap btn_accept");
        }

        /// <summary>Registers the employee of that phone with the SMS code the server sent.</summary>
        protected string Enrol(string cellPhone)
        {
            Run("tap btnEnroll", "type etNumber " + cellPhone, "tap btnCheck");
            return Run("type etCode " + SmsCode(cellPhone), "tap btnCode");
        }

        protected static string SmsCode(string cellPhone)
        {
            return Regex.Matches(ServerFixture.Printed, "SMS to " + cellPhone + ": code (\\w+)").Last().Groups[1].Value;
        }

        protected static void WaitUntil(Func<bool> condition, int milliseconds = 20000)
        {
            var end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(100);
            }
        }
    }
}
