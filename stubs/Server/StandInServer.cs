// Stand-in for the servers the attendance app talks to: the attendance cloud (Cloud.cs), the voice
// biometrics service (Voice.cs), the iclock push server (IClock.cs) and the app's store page
// (Store.cs), all on one HTTPS port.
// Every answer is computed from enterprise.json and from what the app has sent; each event a
// person wants to follow is printed as one console line.
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Http.Features;

namespace StandIn
{
    public static class StandInServer
    {
        /// <summary>`dotnet run --project stubs/Server [-- --port N] [--data FILE]`</summary>
        public static async Task Main(string[] args)
        {
            int port = Array.IndexOf(args, "--port");
            int data = Array.IndexOf(args, "--data");
            WebApplication app = await StartAsync(port >= 0 ? int.Parse(args[port + 1]) : 443, data >= 0 ? args[data + 1] : null);
            await app.WaitForShutdownAsync();
        }

        /// <summary>
        /// Starts the server on https://localhost:{port} with the data file (default: the
        /// enterprise.json shipped beside this assembly) and returns it running; stop it with
        /// StopAsync or DisposeAsync. What it is sent is kept in the state file (default: state.json
        /// beside the uploads folder), read at start and written after each change.
        /// </summary>
        public static async Task<WebApplication> StartAsync(int port = 443, string dataFile = null, string stateFile = null)
        {
            string home = AppContext.BaseDirectory;
            dataFile = Path.GetFullPath(dataFile ?? Path.Combine(home, "enterprise.json"));
            string folder = ProjectDir() ?? Path.GetDirectoryName(dataFile);
            State state = new State(dataFile, Path.Combine(folder, "uploads"), Path.GetFullPath(stateFile ?? Path.Combine(folder, "state.json")));

            X509Certificate2 pem = X509Certificate2.CreateFromPemFile(Path.Combine(home, "cert.pem"), Path.Combine(home, "key.pem"));
            X509Certificate2 cert = X509CertificateLoader.LoadPkcs12(pem.Export(X509ContentType.Pkcs12), null);

            WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = home, Args = Array.Empty<string>() });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Services.Configure<FormOptions>(o => o.ValueLengthLimit = int.MaxValue);
            builder.WebHost.ConfigureKestrel(k => k.ListenLocalhost(port, l => l.UseHttps(cert)));
            WebApplication app = builder.Build();
            app.Use(async (context, next) =>
            {
                await next();
                lock (state)
                {
                    state.Save();
                }
            });
            Cloud.Map(app, state);
            Voice.Map(app, state);
            IClock.Map(app, state);
            Store.Map(app, state);
            await app.StartAsync();
            Console.WriteLine($"Stand-in server '{state.Data.server}' on https://localhost:{port} (data {dataFile}, state {state.StateFile})");
            return app;
        }

        /// <summary>stubs/Server when running from its own build output, else null.</summary>
        private static string ProjectDir()
        {
            DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
            for (int i = 0; i < 5 && dir != null; i++, dir = dir.Parent)
            {
                if (File.Exists(Path.Combine(dir.FullName, "Server.csproj")))
                {
                    return dir.FullName;
                }
            }
            return null;
        }
    }

    /// <summary>The enterprise as enterprise.json describes it.</summary>
    internal class Enterprise
    {
        public string server { get; set; }
        public string koalaConfiguration { get; set; }
        public string koalaEnterpriseId { get; set; }
        public string UpdateDB { get; set; }
        public string storeVersion { get; set; }
        public Dictionary<string, string> deviceOptions { get; set; } = new Dictionary<string, string>();
        public List<DeviceUser> deviceUsers { get; set; } = new List<DeviceUser>();
        public List<Employee> employees { get; set; } = new List<Employee>();
    }

    internal class DeviceUser
    {
        public string username { get; set; }
        public string password { get; set; }
    }

    internal class Employee
    {
        public string phone { get; set; }
        public string name { get; set; }
        public string lastName { get; set; }
        public string identification { get; set; }
        public string deviceUserId { get; set; }
        public string password { get; set; }
        public int password_type { get; set; }
        public int verify_permissions { get; set; }

        public override string ToString()
        {
            return $"{name} {lastName} (PIN {deviceUserId})";
        }
    }

    /// <summary>
    /// Everything the server has been sent: its public fields but Data and the paths, kept in the
    /// state file across restarts. Lock it while using it.
    /// </summary>
    internal class State
    {
        public static readonly JsonSerializerOptions Json = new JsonSerializerOptions
        {
            PropertyNamingPolicy = null,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        private static readonly JsonSerializerOptions Kept = new JsonSerializerOptions(Json) { IncludeFields = true, WriteIndented = true };

        [JsonIgnore] public readonly Enterprise Data;
        [JsonIgnore] public readonly string UploadDir;
        [JsonIgnore] public readonly string StateFile;
        private string saved;

        public readonly Dictionary<string, string> SentCodes = new Dictionary<string, string>();          // phone -> code sent by SMS
        public readonly Dictionary<string, string> RegisteredCodes = new Dictionary<string, string>();    // PIN -> code registered with
        public readonly List<string> Marks = new List<string>();
        public readonly HashSet<string> TrainedReports = new HashSet<string>();
        public readonly HashSet<string> VoiceSessions = new HashSet<string>();
        public readonly Dictionary<string, List<byte[]>> VoicePrints = new Dictionary<string, List<byte[]>>();
        public readonly Dictionary<string, string> DeviceSessions = new Dictionary<string, string>();    // cookie -> SN
        public readonly Dictionary<string, List<(int Id, string Command)>> Pending = new Dictionary<string, List<(int, string)>>();
        public readonly Dictionary<int, string> Sent = new Dictionary<int, string>();                    // ID -> command
        public readonly Dictionary<string, List<string>> Uploads = new Dictionary<string, List<string>>(); // "SN/TABLE" -> lines
        public int NextId = 1;

        public State(string dataFile, string uploadDir, string stateFile)
        {
            JsonSerializerOptions read = new JsonSerializerOptions { ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
            Data = JsonSerializer.Deserialize<Enterprise>(File.ReadAllText(dataFile), read);
            UploadDir = uploadDir;
            StateFile = stateFile;
            if (File.Exists(StateFile))
            {
                saved = File.ReadAllText(StateFile);
                JsonElement root = JsonDocument.Parse(saved).RootElement;
                foreach (FieldInfo field in typeof(State).GetFields().Where(f => !f.IsStatic && f.GetCustomAttribute<JsonIgnoreAttribute>() == null))
                {
                    if (root.TryGetProperty(field.Name, out JsonElement value))
                    {
                        field.SetValue(this, value.Deserialize(field.FieldType, Kept));
                    }
                }
            }
        }

        /// <summary>Writes the state file when anything has changed since it was last written or read.</summary>
        public void Save()
        {
            string json = JsonSerializer.Serialize(this, Kept);
            if (json != saved)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(StateFile));
                File.WriteAllText(StateFile + ".new", json);
                File.Move(StateFile + ".new", StateFile, true);
                saved = json;
            }
        }

        public static string Digits(string phone)
        {
            return new string((phone ?? "").Where(char.IsDigit).ToArray());
        }

        public Employee ByPhone(string phone)
        {
            string digits = Digits(phone);
            return digits.Length == 0 ? null : Data.employees.FirstOrDefault(e => Digits(e.phone) == digits);
        }

        public Employee ByPin(string pin)
        {
            return Data.employees.FirstOrDefault(e => e.deviceUserId == pin);
        }

        public bool LoggedIn(string sn)
        {
            return !string.IsNullOrEmpty(sn) && DeviceSessions.ContainsValue(sn);
        }

        public static async Task<IFormCollection> Form(HttpRequest request)
        {
            return request.HasFormContentType ? await request.ReadFormAsync() : FormCollection.Empty;
        }

        public static IResult Reply(object body)
        {
            return Results.Json(body, Json);
        }
    }
}
