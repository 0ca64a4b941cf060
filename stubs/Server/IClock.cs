// Stand-in for the iclock push server (PROTOCOL.md section C): device login with a cookie session,
// options, the command queue with its results, and the OPERLOG/ATTLOG uploads; plus
// POST /admin/command?SN=... for a person or a test to queue a command for a device.
namespace StandIn
{
    internal static class IClock
    {
        private const string Cookie = "ICLOCKSESSION";

        private static readonly Dictionary<string, string> ResultNames = new Dictionary<string, string>
        {
            ["0"] = "SUCCESS", ["1"] = "PARAMETER_ERROR", ["3"] = "ACCESS_ERROR", ["6"] = "DEREGISTRATION",
            ["10"] = "USER_NOT_EXISTS", ["15"] = "CONFIGURATION_ERROR", ["16"] = "TASK_ERROR"
        };

        public static void Map(WebApplication app, State s)
        {
            app.MapPost("/iclock/login", async (HttpContext c) =>
            {
                string sn = c.Request.Query["SN"];
                string[] parts = (await Body(c)).Trim().Split('\t');
                Dictionary<string, string> kv = Pairs(parts.Skip(1));
                if (string.IsNullOrEmpty(sn) || parts[0] != "LOGIN")
                {
                    return Text("1");
                }
                string user = kv.GetValueOrDefault("USERNAME");
                lock (s)
                {
                    if (!s.Data.deviceUsers.Any(u => u.username == user && string.Equals(u.password, kv.GetValueOrDefault("PASSWORD"), StringComparison.OrdinalIgnoreCase)))
                    {
                        Console.WriteLine($"Device login refused: {sn} user {user}");
                        return Text("3");
                    }
                    foreach (string old in s.DeviceSessions.Where(p => p.Value == sn).Select(p => p.Key).ToList())
                    {
                        s.DeviceSessions.Remove(old);
                    }
                    string id = Guid.NewGuid().ToString("N");
                    s.DeviceSessions[id] = sn;
                    c.Response.Cookies.Append(Cookie, id, new CookieOptions { Path = "/", HttpOnly = true });
                    Console.WriteLine($"Device login: {sn} user {user}");
                    foreach (Employee e in s.Data.employees)
                    {
                        Queue(s, sn, $"DATA UPDATE user PIN={e.deviceUserId}\tName={e.name}\tPri=0\tPasswd={e.password}\tCard=\tGrp=1\tTZ=1"
                            + $"\tlast_name={e.lastName}\tidentification={e.identification}\tverify_permissions={e.verify_permissions}", true);
                    }
                    return Text("0");
                }
            });

            app.MapGet("/iclock/cdata", (HttpContext c) =>
            {
                lock (s)
                {
                    if (!Session(s, c, out string sn))
                    {
                        return Text("3");
                    }
                    List<string> lines = new List<string> { "GET OPTION FROM: " + sn };
                    foreach (string table in new[] { "ATTLOG", "OPERLOG", "ATTPHOTO" })
                    {
                        lines.Add($"{table}Stamp={s.Uploads.GetValueOrDefault(sn + "/" + table)?.Count ?? 0}");
                    }
                    lines.AddRange(s.Data.deviceOptions.Select(p => p.Key + "=" + p.Value));
                    return Text(string.Join("\n", lines));
                }
            });

            app.MapGet("/iclock/getrequest", (HttpContext c) =>
            {
                lock (s)
                {
                    if (!Session(s, c, out string sn))
                    {
                        return Text("3");
                    }
                    List<(int Id, string Command)> pending = s.Pending.GetValueOrDefault(sn);
                    if (pending == null || pending.Count == 0)
                    {
                        return Text("OK");
                    }
                    s.Pending.Remove(sn);
                    foreach ((int id, string command) in pending)
                    {
                        s.Sent[id] = command;
                    }
                    return Text(string.Join("\n", pending.Select(p => $"C:{p.Id}:{p.Command}")));
                }
            });

            app.MapPost("/iclock/devicecmd", async (HttpContext c) =>
            {
                string body = await Body(c);
                lock (s)
                {
                    if (!Session(s, c, out string sn))
                    {
                        return Text("3");
                    }
                    foreach (string line in Lines(body))
                    {
                        Dictionary<string, string> kv = Pairs(line.Split('&'));
                        string id = kv.GetValueOrDefault("ID") ?? "";
                        string ret = kv.GetValueOrDefault("Return") ?? "";
                        string command = int.TryParse(id, out int n) && s.Sent.Remove(n, out string sent) ? sent : "(unknown command)";
                        Console.WriteLine($"Result from {sn}: command {id} returned {ret} {ResultNames.GetValueOrDefault(ret, "")}: {Show(command)}");
                    }
                    return Text("OK");
                }
            });

            app.MapPost("/iclock/cdata", async (HttpContext c) =>
            {
                string table = c.Request.Query["table"];
                string body = await Body(c);
                lock (s)
                {
                    if (!Session(s, c, out string sn))
                    {
                        return Text("3");
                    }
                    if (table != "OPERLOG" && table != "ATTLOG")
                    {
                        return Text("1");
                    }
                    List<string> rows = Lines(body);
                    string key = sn + "/" + table;
                    s.Uploads[key] = s.Uploads.GetValueOrDefault(key) ?? new List<string>();
                    foreach (string row in rows)
                    {
                        s.Uploads[key].Add(row);
                        Console.WriteLine($"Upload {table} from {sn}: {Show(row)}");
                    }
                    return Text("OK: " + rows.Count);
                }
            });

            app.MapPost("/admin/command", async (HttpContext c) =>
            {
                string sn = c.Request.Query["SN"];
                string command = (await Body(c)).TrimEnd('\r', '\n');
                if (string.IsNullOrEmpty(sn) || command.Length == 0 || command.Contains('\n'))
                {
                    return Results.Text("POST /admin/command?SN={SN} with one command line as the body", statusCode: 400);
                }
                lock (s)
                {
                    return Text(Queue(s, sn, command, false).ToString());
                }
            });
        }

        /// <summary>Queues the command for the device (unless `once` and it is already waiting) and returns its ID.</summary>
        private static int Queue(State s, string sn, string command, bool once)
        {
            List<(int Id, string Command)> pending = s.Pending.GetValueOrDefault(sn) ?? new List<(int, string)>();
            s.Pending[sn] = pending;
            if (once && pending.Any(p => p.Command == command))
            {
                return pending.First(p => p.Command == command).Id;
            }
            int id = s.NextId++;
            pending.Add((id, command));
            Console.WriteLine($"Command {id} queued for {sn}: {Show(command)}");
            return id;
        }

        /// <summary>True when the request carries the session cookie of a login made by its SN.</summary>
        private static bool Session(State s, HttpContext c, out string sn)
        {
            sn = c.Request.Query["SN"];
            string id = c.Request.Cookies[Cookie];
            return !string.IsNullOrEmpty(sn) && id != null && s.DeviceSessions.TryGetValue(id, out string owner) && owner == sn;
        }

        private static async Task<string> Body(HttpContext c)
        {
            using StreamReader reader = new StreamReader(c.Request.Body);
            return await reader.ReadToEndAsync();
        }

        private static List<string> Lines(string body)
        {
            return body.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Trim().Length > 0).ToList();
        }

        private static Dictionary<string, string> Pairs(IEnumerable<string> fields)
        {
            Dictionary<string, string> kv = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string field in fields.Where(f => f.Contains('=')))
            {
                kv[field.Substring(0, field.IndexOf('='))] = field.Substring(field.IndexOf('=') + 1);
            }
            return kv;
        }

        /// <summary>One console line: tabs as spaces, long values (templates, pictures) cut.</summary>
        private static string Show(string text)
        {
            return string.Join(" ", text.Split('\t').Select(f => f.Length > 64 ? f.Substring(0, 61) + "..." : f));
        }

        private static IResult Text(string text)
        {
            return Results.Text(text, "text/plain; charset=utf-8");
        }
    }
}
