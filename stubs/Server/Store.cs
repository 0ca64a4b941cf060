// Stand-in for the app store's page of the app on play.google.com, which GPVersionCheck reads for
// the store's "Current Version": the version is enterprise.json's storeVersion.
namespace StandIn
{
    internal static class Store
    {
        private const string App = "com.example.falconandroid";

        public static void Map(WebApplication app, State s)
        {
            app.MapGet("/store/apps/details", (string id) =>
            {
                if (id != App || s.Data.storeVersion == null)
                {
                    return Results.NotFound();
                }
                string page = "<html><body><h1>Falcon Mobile</h1><div class=\"info\"><div class=\"label\">Current Version</div>"
                    + $"<span class=\"value\"><div><span class=\"text\">{s.Data.storeVersion}</span></div></span></div></body></html>";
                return Results.Content(page, "text/html; charset=utf-8");
            }).RequireHost("play.google.com");
        }
    }
}
