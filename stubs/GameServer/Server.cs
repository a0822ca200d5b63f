// Stands in for the game's web server: serves the files under www/ by URL path, for whatever host was
// asked (the game reaches it through HTTP_PROXY), and appends each /stat.php query to a stats log.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

public static class Server
{
    public static WebApplication Create(string url, string statsLog)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
        builder.WebHost.UseUrls(url);
        builder.Logging.ClearProviders();
        var app = builder.Build();
        var www = Path.Combine(AppContext.BaseDirectory, "www");

        app.MapGet("/stat.php", (HttpRequest request) =>
        {
            File.AppendAllText(statsLog, request.QueryString.Value.TrimStart('?') + Environment.NewLine);
            return "OK";
        });
        app.MapGet("/{**path}", (string path) =>
        {
            var file = Path.GetFullPath(Path.Combine(www, path ?? ""));
            return file.StartsWith(www) && File.Exists(file) ? Results.File(file, "application/octet-stream") : Results.NotFound();
        });
        return app;
    }

    public static void Main(string[] args)
    {
        string Arg(string name, string fallback) => args.SkipWhile(a => a != name).Skip(1).FirstOrDefault() ?? fallback;
        Create(Arg("--urls", "http://127.0.0.1:5080"), Arg("--stats", "stats.log")).Run();
    }
}
