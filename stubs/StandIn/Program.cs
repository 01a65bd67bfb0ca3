// A stand-in for the project's servers (central service, update service, game server), not the
// real thing: one plain process that keeps everything in memory, so the launcher, the client and
// Central's calls can run on this machine. Start it with, for example,
//   dotnet run --project stubs/StandIn -- --user ann:secret --game <folder> --version 1.0
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using StandIn;

var set = Settings.Parse(args, out var wrong);
if (set == null)
{
    Console.Error.WriteLine(wrong);
    Console.Error.WriteLine(Settings.Usage);
    return 2;
}

var routes = new Routes(set);
var play = new Play(set, routes);

var web = WebApplication.CreateSlimBuilder();
web.Logging.ClearProviders();
web.WebHost.ConfigureKestrel(k => k.Listen(set.Host, set.Port));
var app = web.Build();
app.UseWebSockets();
app.Run(async ctx =>
{
    if (ctx.Request.Path == "/ws")
    {
        await play.Web(ctx);
        return;
    }
    var auth = ctx.Request.Headers.Authorization.ToString();
    var body = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
    // The path goes on escaped, as it comes tunnelled on the wire, so both sides read it alike.
    var answer = routes.Handle(ctx.Request.Method, ctx.Request.Path.ToUriComponent(),
        auth.StartsWith("Bearer ") ? auth[7..] : null, body, ctx.Connection.RemoteIpAddress?.ToString() ?? "");
    ctx.Response.StatusCode = answer.Status;
    if (answer.File != null)
        await ctx.Response.SendFileAsync(answer.File);
    else
    {
        ctx.Response.ContentType = "application/json";
        await ctx.Response.Body.WriteAsync(answer.Body);
    }
});

await app.StartAsync();
play.Listen();
Console.WriteLine($"listening on http://{new IPEndPoint(set.Host, set.Port)} and tcp://{new IPEndPoint(set.Host, set.GamePort)}");
await app.WaitForShutdownAsync();
return 0;
