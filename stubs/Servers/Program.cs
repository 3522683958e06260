// Stand-in for the upload server (POST /mimg/, GET /mimg/{name}) and the LRS (xAPI learning
// record store, POST /xapi/statements). Everything received is kept under a store folder.
// Usage: dotnet run --project stubs/Servers -- <storeFolder> --urls http://127.0.0.1:PORT
using System.Text.Json;

Servers.StubServers.Build(args).Run();

namespace Servers
{
    public static class StubServers
    {
        /// <summary>Builds (does not start) the app. The first non-option argument is the store
        /// folder; every other argument (e.g. "--urls", "http://127.0.0.1:0") goes to ASP.NET Core.</summary>
        public static WebApplication Build(string[] args)
        {
            string? store = null;
            var rest = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                string arg = args[i];
                if (arg.StartsWith('-'))
                {
                    rest.Add(arg);
                    if (!arg.Contains('=') && i + 1 < args.Length && !args[i + 1].StartsWith('-')) rest.Add(args[++i]);
                }
                else if (store == null) store = arg;
                else rest.Add(arg);
            }
            if (store == null) throw new ArgumentException("usage: Servers <storeFolder> [--urls http://127.0.0.1:PORT]");
            string imgDir = Directory.CreateDirectory(Path.Combine(Path.GetFullPath(store), "mimg")).FullName;
            string xapiDir = Directory.CreateDirectory(Path.Combine(Path.GetFullPath(store), "xapi")).FullName;

            var app = WebApplication.CreateBuilder(rest.ToArray()).Build();

            app.MapPost("/mimg/", async (HttpRequest req) =>
            {
                if (!req.HasFormContentType) return Results.BadRequest("multipart form expected");
                var form = await req.ReadFormAsync();
                var file = form.Files["myimage"];
                string name = form["name"].ToString();
                if (file == null || !ValidName(name)) return Results.BadRequest("need file 'myimage' and a plain 'name'");
                await using (var fs = File.Create(Path.Combine(imgDir, name))) await file.CopyToAsync(fs);
                return Results.Text("OK");
            }).DisableAntiforgery();

            app.MapGet("/mimg/{name}", (string name) =>
            {
                string path = Path.Combine(imgDir, name);
                if (!ValidName(name) || !File.Exists(path)) return Results.NotFound();
                return Results.Bytes(File.ReadAllBytes(path),
                    name.EndsWith(".png", StringComparison.OrdinalIgnoreCase) ? "image/png" : "application/octet-stream");
            });

            app.MapPost("/xapi/statements", async (HttpRequest req) =>
            {
                // The X-Experience-API-Version header is never checked, whereas a real LRS rejects
                // requests that lack it.
                string body = await new StreamReader(req.Body).ReadToEndAsync();
                string id;
                try
                {
                    using var doc = JsonDocument.Parse(body);
                    // A real LRS also accepts an array of statements; this stub rejects anything
                    // but a single object.
                    if (doc.RootElement.ValueKind != JsonValueKind.Object) return Results.BadRequest("statement object expected");
                    if (!doc.RootElement.TryGetProperty("id", out var idEl)) id = Guid.NewGuid().ToString();
                    else if (idEl.ValueKind == JsonValueKind.String && Guid.TryParse(idEl.GetString(), out var guid)) id = guid.ToString();
                    else return Results.BadRequest("statement id must be a UUID");
                }
                catch (JsonException) { return Results.BadRequest("invalid JSON"); }
                await File.WriteAllTextAsync(Path.Combine(xapiDir, id + ".json"), body);
                return Results.Json(new[] { id });
            });

            return app;
        }

        static bool ValidName(string name) =>
            name.Length > 0 && !name.Contains('/') && !name.Contains('\\') && !name.Contains("..")
            && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
    }
}
