// Stand-in for the Channel Portal's back end, which can't be had: hosts the WebAssembly client on the same
// origin and serves its API (/api/...) from an in-memory store seeded at start.
using Evberel.ChannelPortal.Server;
using Evberel.ChannelPortal.ViewModel.Shared.Exceptions;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddSingleton<Store>();
builder.Services.AddSingleton<Tokens>();
builder.Services.Configure<RouteHandlerOptions>(o => o.ThrowOnBadRequest = true);
// The client reads with JsonSerializerDefaults.Web (camelCase, case-insensitive, enums as numbers): the same as these defaults.
builder.Services.ConfigureHttpJsonOptions(_ => { });

var app = builder.Build();
var store = app.Services.GetRequiredService<Store>();
var tokens = app.Services.GetRequiredService<Tokens>();

// A request the endpoints cannot read or act on gets 400 with the ErrorResponse body the client expects.
app.Use(async (http, next) =>
{
    try { await next(); }
    catch (Exception e) when (!http.Response.HasStarted)
    {
        app.Logger.LogWarning(e, "Bad request {Method} {Path}", http.Request.Method, http.Request.Path);
        http.Response.StatusCode = StatusCodes.Status400BadRequest;
        await http.Response.WriteAsJsonAsync(new ErrorResponse
        {
            Message = "The request could not be processed.", StatusCode = 400,
            Errors = new() { new ErrorMessage { Name = e.GetType().Name, Message = e.Message } }
        });
    }
});
app.UseBlazorFrameworkFiles();
app.UseStaticFiles();

// One request at a time works on the store; the bearer token names the caller (401 only when it is missing or expired).
var api = app.MapGroup("/api").AddEndpointFilter(async (ctx, next) =>
{
    await store.Gate.WaitAsync();
    try
    {
        store.Sweep();
        store.Me = tokens.Read(ctx.HttpContext, store);
        if (store.Me == null && ctx.HttpContext.GetEndpoint()?.Metadata.GetMetadata<Anonymous>() == null) return Results.Unauthorized();
        return await next(ctx);
    }
    finally { store.Gate.Release(); }
});
Endpoints.MapAccount(api, store, tokens);
Endpoints.MapBookings(api, store);
Endpoints.MapReservations(api, store);
Endpoints.MapAdmin(api, store);

app.MapFallbackToFile("index.html");
app.Run();

public partial class Program { }
