// Stands in for the product's server: hosts the Blazor client, a small sign-in provider and the
// api/ routes, all from data.json held in memory. Start: dotnet run --project stubs/CALDAREN.ServerStub
using Microsoft.AspNetCore.Authentication;
using CALDAREN.ServerStub;

var builder = WebApplication.CreateBuilder(args);

builder.Services.AddSingleton(sp =>
{
    // "DataFile" may name another file; otherwise data.json beside the project, or beside the build output.
    var path = builder.Configuration["DataFile"];
    if (string.IsNullOrEmpty(path)) path = Path.Combine(sp.GetRequiredService<IWebHostEnvironment>().ContentRootPath, "data.json");
    if (!File.Exists(path)) path = Path.Combine(AppContext.BaseDirectory, "data.json");
    return StubStore.Load(path);
});
builder.Services.AddSingleton<AuthStore>();
builder.Services.Configure<RouteOptions>(o => o.ConstraintMap["notapi"] = typeof(NotApiConstraint));
builder.Services.AddAuthentication(BearerHandler.SchemeName)
    .AddScheme<AuthenticationSchemeOptions, BearerHandler>(BearerHandler.SchemeName, null);

var app = builder.Build();
app.Services.GetRequiredService<StubStore>();

app.UseBlazorFrameworkFiles();
app.UseStaticFiles();
app.MapStaticAssets();
app.UseAuthentication();
// Every api/ path needs a valid access token, whatever else is wrong with the request.
app.Use(async (ctx, next) =>
{
    if (ctx.Request.Path.StartsWithSegments("/api") && ctx.User.Identity?.IsAuthenticated != true)
    {
        await ctx.ChallengeAsync();
        return;
    }
    await next();
});
app.UseRouting();

app.MapOidc();
app.MapApi();
// The client's page for every other path that is not a file; api/ paths never get it (404 instead).
app.MapFallbackToFile("{*path:notapi:nonfile}", "index.html");

app.Run();

/// <summary>Route values that do not start with "api/" (an empty value passes).</summary>
public class NotApiConstraint : IRouteConstraint
{
    public bool Match(HttpContext httpContext, IRouter route, string routeKey, RouteValueDictionary values, RouteDirection routeDirection) =>
        !(values.TryGetValue(routeKey, out var v) && v?.ToString() is { } s && (s.Equals("api", StringComparison.OrdinalIgnoreCase) || s.StartsWith("api/", StringComparison.OrdinalIgnoreCase)));
}

/// <summary>Lets WebApplicationFactory&lt;Program&gt; host the stand-in in tests.</summary>
public partial class Program { }
