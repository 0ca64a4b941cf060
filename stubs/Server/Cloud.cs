// Stand-in for the attendance cloud: server lookup, phone registration by SMS code, attendance
// marks, the voice-print-trained report and the phone's remote logs (PROTOCOL.md section A).
using System.Security.Cryptography;

namespace StandIn
{
    internal static class Cloud
    {
        private const string CodeChars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
        private const string UnknownPhone = "El número de celular no está registrado en la empresa";

        public static void Map(WebApplication app, State s)
        {
            app.MapPost("/login/whichserver.php", async (HttpRequest r) =>
            {
                IFormCollection f = await State.Form(r);
                lock (s)
                {
                    if (s.ByPhone(f["cell_phone"]) == null)
                    {
                        return Results.NotFound();
                    }
                    Enterprise d = s.Data;
                    return State.Reply(new { d.server, d.koalaConfiguration, d.koalaEnterpriseId, d.UpdateDB });
                }
            });

            app.MapPost("/login/phone_log.php", async (HttpRequest r) =>
            {
                IFormCollection f = await State.Form(r);
                Console.WriteLine($"Phone log [{f["level"]}]: {f["text"]}");
                return Results.Ok();
            });

            app.MapPost("/login/phone_log_zip.php", async (HttpRequest r) =>
            {
                IFormFile file = (await State.Form(r)).Files["ziplog"];
                if (file == null)
                {
                    return Results.BadRequest();
                }
                Directory.CreateDirectory(s.UploadDir);
                string name = Path.GetFileName(file.FileName ?? "");
                string path = Path.Combine(s.UploadDir, name.Length > 0 ? name : "log.zip");
                using (FileStream fs = File.Create(path))
                {
                    await file.CopyToAsync(fs);
                }
                Console.WriteLine($"Log zip received: {path} ({file.Length} bytes)");
                return Results.Ok();
            });

            // The default cloud (a push device has no enrolment that names the site) has no site prefix.
            foreach (string pattern in new[] { "/site_{server}_ph/iclock/att/{action}", "/iclock/att/{action}" })
            {
                app.MapPost(pattern, async (string action, HttpRequest r) =>
                {
                    if (r.RouteValues.TryGetValue("server", out object server) && (string)server != s.Data.server)
                    {
                        return Results.NotFound();
                    }
                    IFormCollection f = await State.Form(r);
                    lock (s)
                    {
                        switch (action)
                        {
                            case "register":
                                return Register(s, f["phone_number"]);
                            case "registerCode":
                                return RegisterCode(s, f);
                            case "attRecord":
                                return AttRecord(s, f);
                            default:
                                return Results.NotFound();
                        }
                    }
                });
            }

            app.MapPost("/site_{server}_ph/index.php", async (string server, HttpRequest r) =>
            {
                IFormCollection f = await State.Form(r);
                if (server != s.Data.server || f["task"] != "voiceprintTrained")
                {
                    return Results.NotFound();
                }
                lock (s)
                {
                    string pin = f["device_user_id"];
                    s.TrainedReports.Add(pin);
                    Console.WriteLine($"Voice print trained reported for {(object)s.ByPin(pin) ?? "PIN " + pin}");
                    return State.Reply(new { result = "OK" });
                }
            });
        }

        private static IResult Register(State s, string phone)
        {
            Employee e = s.ByPhone(phone);
            if (e == null)
            {
                return State.Reply(new { result = UnknownPhone });
            }
            string code = new string(Enumerable.Range(0, 5).Select(_ => CodeChars[RandomNumberGenerator.GetInt32(CodeChars.Length)]).ToArray());
            s.SentCodes[State.Digits(phone)] = code;
            // The code is only printed to the console here, and no SMS is sent to the phone.
            Console.WriteLine($"SMS to {phone}: code {code}");
            return State.Reply(new { result = "OK" });
        }

        private static IResult RegisterCode(State s, IFormCollection f)
        {
            string phone = f["phone_number"];
            string code = ((string)f["code"] ?? "").Trim();
            Employee e = s.ByPhone(phone);
            if (e == null)
            {
                return State.Reply(new { result = UnknownPhone });
            }
            if (!s.SentCodes.TryGetValue(State.Digits(phone), out string sent) || !string.Equals(sent, code, StringComparison.OrdinalIgnoreCase))
            {
                return State.Reply(new { result = "El código no es válido, solicite uno nuevo" });
            }
            s.RegisteredCodes[e.deviceUserId] = sent;
            Console.WriteLine($"Phone {phone} registered: {e} on device {f["deviceSerialNumber"]} model {f["device_model"]}");
            return State.Reply(new { result = "OK", e.name, e.lastName, e.deviceUserId, e.identification, e.password, e.password_type, e.verify_permissions });
        }

        private static IResult AttRecord(State s, IFormCollection f)
        {
            string pin = f["deviceUserId"];
            string sn = f["deviceSerialNumber"];
            Employee e = s.ByPin(pin);
            bool byCode = e != null && s.RegisteredCodes.TryGetValue(pin, out string code)
                && string.Equals(code, f["code"], StringComparison.OrdinalIgnoreCase);
            bool byDevice = s.LoggedIn(sn) && (e != null || s.Uploads.GetValueOrDefault(sn + "/OPERLOG", new List<string>()).Any(l => l.StartsWith($"USER PIN={pin}\t")));
            if (!byCode && !byDevice)
            {
                return State.Reply(new { result = e == null ? "Empleado no encontrado" : "Código no válido, registre de nuevo el celular" });
            }
            string photo = string.IsNullOrEmpty(f["photo"]) ? "no" : $"{f["photo"].ToString().Length} chars";
            string mark = $"PIN {pin}{(e == null ? "" : " " + e.name + " " + e.lastName)} at {f["datetime"]} verify={f["verify"]} gps={f["gpsPos"]} live={f["live"]} photo={photo} device={sn}";
            s.Marks.Add(mark);
            Console.WriteLine($"Mark {s.Marks.Count}: {mark}");
            return State.Reply(new { result = "OK" });
        }
    }
}
