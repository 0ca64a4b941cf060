// Stand-in for the voice biometrics service (PROTOCOL.md section B). No voice engine is at hand,
// so a voice "matches" when its WAVE samples equal those of a recording enrolled for the speaker.
using System.Text;

namespace StandIn
{
    internal static class Voice
    {
        private const int Needed = 3;

        public static void Map(WebApplication app, State s)
        {
            app.MapPost("/kivox_{server}/kivoxWeb/rest/authentication/{action}", async (string server, string action, HttpRequest r) =>
            {
                if (server != s.Data.server)
                {
                    return Results.NotFound();
                }
                IFormCollection f = await State.Form(r);
                IFormFile file = f.Files["file"];
                byte[] bytes = new byte[0];
                if (file != null)
                {
                    using MemoryStream ms = new MemoryStream();
                    await file.CopyToAsync(ms);
                    bytes = ms.ToArray();
                }
                lock (s)
                {
                    return State.Reply(Answer(s, action, f, bytes));
                }
            });
        }

        private static object Answer(State s, string action, IFormCollection f, byte[] bytes)
        {
            string session = f["session"];
            string speaker = f["speaker"];
            if (action == "start-session")
            {
                if (s.Data.koalaConfiguration == null || f["configuration"] != s.Data.koalaConfiguration || f["enterpriseId"] != s.Data.koalaEnterpriseId)
                {
                    return new { status = "FAIL" };
                }
                string id = Guid.NewGuid().ToString("N");
                s.VoiceSessions.Add(id);
                return new { session = id };
            }
            if (action == "end-session")
            {
                s.VoiceSessions.Remove(session ?? "");
                return new { status = "SUCCESS" };
            }
            if (session == null || !s.VoiceSessions.Contains(session))
            {
                return action == "is-trained" ? (object)new { status = "FAIL" } : new { status = "FAIL", outcome = "FAIL", errorMsg = "Session not found" };
            }
            List<byte[]> prints = s.VoicePrints.GetValueOrDefault(speaker ?? "") ?? new List<byte[]>();
            string who = s.Data.employees.FirstOrDefault(e => e.identification == speaker)?.ToString() ?? "unknown";
            byte[] samples = Samples(bytes);
            switch (action)
            {
                case "is-trained":
                    return new { status = "SUCCESS", trained = prints.Count >= Needed };
                case "disenroll":
                    s.VoicePrints.Remove(speaker ?? "");
                    Console.WriteLine($"Voice prints dropped: speaker {speaker} {who}");
                    return new { status = "SUCCESS" };
                case "enroll-mf":
                    if (bytes.Length == 0 || samples?.Length == 0)
                    {
                        return new { status = "FAIL", outcome = "NO_VOICE_DATA", bvpValidationOutcome = "NONE" };
                    }
                    if (samples == null)
                    {
                        return new { status = "FAIL", outcome = "INVALID", bvpValidationOutcome = "ERROR" };
                    }
                    prints.Add(samples);
                    s.VoicePrints[speaker ?? ""] = prints;
                    Console.WriteLine($"Voice print enrolled: speaker {speaker} {who}, recording {prints.Count} of {Needed}");
                    return new { status = "SUCCESS", outcome = prints.Count >= Needed ? "TRAINED" : "NOT_READY" };
                case "verify-mf":
                    if (prints.Count == 0)
                    {
                        return new { status = "FAIL", outcome = "FAIL", errorMsg = "BVP Not found" };
                    }
                    if (samples == null || samples.Length == 0)
                    {
                        return new { outcome = "NEW_ATTEMPT_REQUIRED" };
                    }
                    bool match = prints.Any(p => p.AsSpan().SequenceEqual(samples));
                    Console.WriteLine($"Voice verified: speaker {speaker} {who} {(match ? "ACCEPTED" : "REJECTED")}");
                    return match ? (object)new { status = "SUCCESS", outcome = "ACCEPTED" } : new { status = "SUCCESS", outcome = "REJECTED", errorMsg = "No coincide" };
                default:
                    return new { status = "FAIL", outcome = "FAIL", errorMsg = "Unknown call " + action };
            }
        }

        /// <summary>The samples of a RIFF/WAVE file (its data chunk), or null when it is not one.</summary>
        private static byte[] Samples(byte[] f)
        {
            if (f.Length < 12 || Encoding.ASCII.GetString(f, 0, 4) != "RIFF" || Encoding.ASCII.GetString(f, 8, 4) != "WAVE")
            {
                return null;
            }
            for (int p = 12; p + 8 <= f.Length;)
            {
                int size = BitConverter.ToInt32(f, p + 4);
                if (Encoding.ASCII.GetString(f, p, 4) == "data")
                {
                    return f[(p + 8)..(size < 0 || p + 8 + size > f.Length ? f.Length : p + 8 + size)];
                }
                if (size < 0 || (long)p + 8 + size > f.Length)
                {
                    return null;
                }
                p += 8 + size + (size & 1);
            }
            return null;
        }
    }
}
