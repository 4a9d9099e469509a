// Stands in for the product's server: a small OpenID Connect provider (code flow with PKCE) and
// the in-memory tokens that the api/ routes accept.
using System.Collections.Concurrent;
using System.Net;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Options;

namespace CALDAREN.ServerStub;

/// <summary>Keys, codes, sessions and access tokens, all in memory and lost at restart.</summary>
public class AuthStore
{
    public const string ClientId = "CALDAREN.Client";
    public const string Scopes = "CALDAREN.ServerAPI openid profile";
    public const string SessionCookie = "caldaren_stub_session";
    public static readonly TimeSpan TokenLifetime = TimeSpan.FromHours(1);

    public record CodeGrant(string UserId, string RedirectUri, string Challenge, string Nonce, string Scope, DateTime Expires);

    private readonly RSA _key = RSA.Create(2048);
    private readonly string _kid = Base64Url(RandomNumberGenerator.GetBytes(8));
    private readonly ConcurrentDictionary<string, CodeGrant> _codes = new();
    private readonly ConcurrentDictionary<string, (string UserId, DateTime Expires)> _tokens = new();
    private readonly ConcurrentDictionary<string, string> _sessions = new();

    public static string Base64Url(byte[] bytes) => WebEncoders.Base64UrlEncode(bytes);
    private static string NewSecret() => Base64Url(RandomNumberGenerator.GetBytes(32));

    public string NewCode(CodeGrant grant) { var code = NewSecret(); _codes[code] = grant; return code; }

    /// <summary>Codes work once and for five minutes.</summary>
    public CodeGrant TakeCode(string code) =>
        code != null && _codes.TryRemove(code, out var grant) && grant.Expires > DateTime.UtcNow ? grant : null;

    public string NewAccessToken(string userId) { var t = NewSecret(); _tokens[t] = (userId, DateTime.UtcNow + TokenLifetime); return t; }

    /// <summary>The user id behind "Authorization: Bearer &lt;token&gt;", or null.</summary>
    public string UserIdForBearer(HttpRequest request)
    {
        var header = request.Headers.Authorization.ToString();
        if (!header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)) return null;
        return _tokens.TryGetValue(header[7..].Trim(), out var t) && t.Expires > DateTime.UtcNow ? t.UserId : null;
    }

    public void StartSession(HttpContext ctx, string userId)
    {
        var id = NewSecret();
        _sessions[id] = userId;
        ctx.Response.Cookies.Append(SessionCookie, id, new CookieOptions { HttpOnly = true, SameSite = SameSiteMode.Lax, Path = "/" });
    }

    public string SessionUserId(HttpContext ctx) =>
        ctx.Request.Cookies.TryGetValue(SessionCookie, out var id) && _sessions.TryGetValue(id, out var user) ? user : null;

    public void EndSession(HttpContext ctx)
    {
        if (ctx.Request.Cookies.TryGetValue(SessionCookie, out var id)) _sessions.TryRemove(id, out _);
        ctx.Response.Cookies.Delete(SessionCookie, new CookieOptions { Path = "/" });
    }

    /// <summary>Region roles: a single string for one region, an array for several (as IdentityServer sends them).</summary>
    public static Dictionary<string, object> UserClaims(StubUser u)
    {
        var roles = u.Access.Select(a => a.Site.ToString()).ToArray();
        return new Dictionary<string, object>
        {
            ["sub"] = u.Id, ["name"] = u.FullName, ["preferred_username"] = u.UserName, ["email"] = u.Email,
            ["role"] = roles.Length == 1 ? roles[0] : roles
        };
    }

    /// <summary>An RS256 id_token signed with the key published at the jwks endpoint.</summary>
    public string IdToken(string issuer, StubUser user, string nonce)
    {
        var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        var payload = UserClaims(user);
        payload["iss"] = issuer; payload["aud"] = ClientId; payload["iat"] = now; payload["nbf"] = now; payload["auth_time"] = now;
        payload["exp"] = now + (long)TokenLifetime.TotalSeconds;
        if (!string.IsNullOrEmpty(nonce)) payload["nonce"] = nonce;
        var header = new Dictionary<string, object> { ["alg"] = "RS256", ["typ"] = "JWT", ["kid"] = _kid };
        var signed = Base64Url(JsonSerializer.SerializeToUtf8Bytes(header)) + "." + Base64Url(JsonSerializer.SerializeToUtf8Bytes(payload));
        var signature = _key.SignData(Encoding.ASCII.GetBytes(signed), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        return signed + "." + Base64Url(signature);
    }

    public object Jwks()
    {
        var p = _key.ExportParameters(false);
        return new { keys = new[] { new { kty = "RSA", use = "sig", alg = "RS256", kid = _kid, n = Base64Url(p.Modulus), e = Base64Url(p.Exponent) } } };
    }
}

/// <summary>Accepts the in-memory access tokens as "Bearer" authentication for the api/ routes.</summary>
public class BearerHandler(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger, UrlEncoder encoder, AuthStore auth)
    : AuthenticationHandler<AuthenticationSchemeOptions>(options, logger, encoder)
{
    public const string SchemeName = "Bearer";

    protected override Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        var userId = auth.UserIdForBearer(Request);
        if (userId == null) return Task.FromResult(AuthenticateResult.NoResult());
        var identity = new ClaimsIdentity(new[] { new Claim("sub", userId) }, SchemeName, "sub", "role");
        return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(new ClaimsPrincipal(identity), SchemeName)));
    }

    protected override Task HandleChallengeAsync(AuthenticationProperties properties)
    {
        Response.StatusCode = 401;
        Response.Headers.WWWAuthenticate = "Bearer";
        return Task.CompletedTask;
    }
}

public static class OidcEndpoints
{
    private static readonly string[] CarriedFields =
        { "client_id", "redirect_uri", "response_type", "scope", "state", "nonce", "code_challenge", "code_challenge_method", "response_mode" };

    public static string Origin(HttpRequest r) => $"{r.Scheme}://{r.Host}{r.PathBase}";

    public static void MapOidc(this WebApplication app)
    {
        app.MapGet("/_configuration/{clientId}", (string clientId, HttpRequest req) =>
        {
            if (clientId != AuthStore.ClientId) return Results.NotFound();
            var o = Origin(req);
            return Results.Json(new Dictionary<string, string>
            {
                ["authority"] = o, ["client_id"] = AuthStore.ClientId,
                ["redirect_uri"] = o + "/authentication/login-callback",
                ["post_logout_redirect_uri"] = o + "/authentication/logout-callback",
                ["response_type"] = "code", ["scope"] = AuthStore.Scopes
            });
        });

        app.MapGet("/.well-known/openid-configuration", (HttpRequest req) =>
        {
            var o = Origin(req);
            return Results.Json(new Dictionary<string, object>
            {
                ["issuer"] = o,
                ["authorization_endpoint"] = o + "/connect/authorize",
                ["token_endpoint"] = o + "/connect/token",
                ["userinfo_endpoint"] = o + "/connect/userinfo",
                ["end_session_endpoint"] = o + "/connect/endsession",
                ["jwks_uri"] = o + "/.well-known/openid-configuration/jwks",
                ["scopes_supported"] = AuthStore.Scopes.Split(' '),
                ["claims_supported"] = new[] { "sub", "name", "preferred_username", "email", "role" },
                ["response_types_supported"] = new[] { "code" },
                ["response_modes_supported"] = new[] { "query", "fragment" },
                ["grant_types_supported"] = new[] { "authorization_code" },
                ["subject_types_supported"] = new[] { "public" },
                ["id_token_signing_alg_values_supported"] = new[] { "RS256" },
                ["code_challenge_methods_supported"] = new[] { "S256" },
                ["token_endpoint_auth_methods_supported"] = new[] { "none" }
            });
        });

        app.MapGet("/.well-known/openid-configuration/jwks", (AuthStore auth) => Results.Json(auth.Jwks()));
        app.MapGet("/connect/authorize", Authorize);
        app.MapPost("/connect/authorize", Authorize);
        app.MapPost("/connect/token", Token);
        app.MapMethods("/connect/userinfo", new[] { "GET", "POST" }, (HttpRequest req, AuthStore auth, StubStore data) =>
        {
            var user = data.FindUser(auth.UserIdForBearer(req));
            if (user == null)
            {
                req.HttpContext.Response.Headers.WWWAuthenticate = "Bearer error=\"invalid_token\"";
                return Results.Unauthorized();
            }
            lock (data.Gate) return Results.Json(AuthStore.UserClaims(user));
        });

        app.MapGet("/connect/endsession", (HttpContext ctx, AuthStore auth) =>
        {
            auth.EndSession(ctx);
            var back = ctx.Request.Query["post_logout_redirect_uri"].ToString();
            if (Uri.TryCreate(back, UriKind.Absolute, out var uri) && SameOrigin(uri, ctx.Request))
                return Results.Redirect(WithParams(back, "query", ("state", ctx.Request.Query["state"].ToString())));
            return Results.Content("<!DOCTYPE html><p>You are signed out.</p>", "text/html");
        });
    }

    private static bool SameOrigin(Uri uri, HttpRequest req) =>
        string.Equals(uri.Scheme, req.Scheme, StringComparison.OrdinalIgnoreCase) &&
        string.Equals(uri.Authority, req.Host.Value, StringComparison.OrdinalIgnoreCase);

    private static string WithParams(string uri, string mode, params (string Key, string Value)[] values)
    {
        var pairs = string.Join("&", values.Where(v => !string.IsNullOrEmpty(v.Value))
            .Select(v => Uri.EscapeDataString(v.Key) + "=" + Uri.EscapeDataString(v.Value)));
        if (pairs.Length == 0) return uri;
        return mode == "fragment" ? uri + "#" + pairs : uri + (uri.Contains('?') ? "&" : "?") + pairs;
    }

    /// <summary>
    /// GET shows the sign-in form, except with prompt=none, which answers at once from the session
    /// cookie (or with error=login_required). POST checks the form and on success redirects with a code.
    /// </summary>
    private static async Task<IResult> Authorize(HttpContext ctx, AuthStore auth, StubStore data)
    {
        var req = ctx.Request;
        var isPost = HttpMethods.IsPost(req.Method);
        var form = isPost && req.HasFormContentType ? await req.ReadFormAsync() : null;
        string Get(string key) => (form != null ? form[key] : req.Query[key]).ToString() is { Length: > 0 } v ? v : null;

        if (Get("client_id") != AuthStore.ClientId) return Results.BadRequest("Unknown client_id.");
        var redirect = Get("redirect_uri");
        if (!Uri.TryCreate(redirect, UriKind.Absolute, out var redirectUri) || !SameOrigin(redirectUri, req))
            return Results.BadRequest("redirect_uri must be an absolute address on this server.");
        var mode = Get("response_mode") ?? "query";
        var state = Get("state");
        IResult Fail(string error, string description) =>
            Results.Redirect(WithParams(redirect, mode, ("error", error), ("error_description", description), ("state", state)));
        if (Get("response_type") != "code") return Fail("unsupported_response_type", "Only response_type=code is supported.");
        if (Get("code_challenge") == null || Get("code_challenge_method") != "S256") return Fail("invalid_request", "PKCE with S256 is required.");

        string userId = null, message = null;
        if (isPost)
        {
            var user = data.CheckPassword(Get("username"), Get("password"));
            if (user == null) message = "Invalid user name or password.";
            else { userId = user.Id; auth.StartSession(ctx, userId); }
        }
        else if (Get("prompt") == "none")
        {
            userId = auth.SessionUserId(ctx);
            if (data.FindUser(userId) == null) return Fail("login_required", "Not signed in.");
        }
        if (userId == null) return Results.Content(LoginPage(CarriedFields.Select(k => (k, Get(k))), Get("username"), message), "text/html");

        var code = auth.NewCode(new AuthStore.CodeGrant(userId, redirect, Get("code_challenge"), Get("nonce"),
            Get("scope") ?? AuthStore.Scopes, DateTime.UtcNow.AddMinutes(5)));
        return Results.Redirect(WithParams(redirect, mode, ("code", code), ("state", state)));
    }

    private static string LoginPage(IEnumerable<(string Key, string Value)> carried, string userName, string message)
    {
        static string H(string s) => WebUtility.HtmlEncode(s ?? "");
        var sb = new StringBuilder("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>Sign in - CALDAREN (stand-in)</title></head>")
            .Append("<body style=\"font-family:sans-serif;max-width:22rem;margin:4rem auto\"><h2>CALDAREN sign-in</h2>");
        if (message != null) sb.Append($"<p role=\"alert\" style=\"color:#b00020\">{H(message)}</p>");
        sb.Append("<form method=\"post\" action=\"/connect/authorize\">");
        foreach (var (k, v) in carried.Where(c => c.Value != null))
            sb.Append($"<input type=\"hidden\" name=\"{H(k)}\" value=\"{H(v)}\">");
        sb.Append($"<p><label>User name<br><input name=\"username\" value=\"{H(userName)}\" autofocus required></label></p>")
            .Append("<p><label>Password<br><input name=\"password\" type=\"password\" required></label></p>")
            .Append("<p><button type=\"submit\">Sign in</button></p></form></body></html>");
        return sb.ToString();
    }

    private static async Task<IResult> Token(HttpContext ctx, AuthStore auth, StubStore data)
    {
        static IResult Error(string error, string description) =>
            Results.Json(new Dictionary<string, string> { ["error"] = error, ["error_description"] = description }, statusCode: 400);
        if (!ctx.Request.HasFormContentType) return Error("invalid_request", "Send the parameters as a form.");
        var f = await ctx.Request.ReadFormAsync();
        if (f["grant_type"] != "authorization_code") return Error("unsupported_grant_type", "Only authorization_code is supported.");
        var grant = auth.TakeCode(f["code"]);
        if (grant == null) return Error("invalid_grant", "Unknown, used or expired code.");
        if (f.ContainsKey("client_id") && f["client_id"] != AuthStore.ClientId) return Error("invalid_client", "Unknown client_id.");
        if (f["redirect_uri"] != grant.RedirectUri) return Error("invalid_grant", "redirect_uri does not match.");
        var verifier = f["code_verifier"].ToString();
        if (verifier.Length == 0 || AuthStore.Base64Url(SHA256.HashData(Encoding.ASCII.GetBytes(verifier))) != grant.Challenge)
            return Error("invalid_grant", "code_verifier does not match the code_challenge.");
        var user = data.FindUser(grant.UserId);
        if (user == null) return Error("invalid_grant", "Unknown user.");
        ctx.Response.Headers.CacheControl = "no-store";
        string idToken;
        lock (data.Gate) idToken = auth.IdToken(Origin(ctx.Request), user, grant.Nonce);
        return Results.Json(new Dictionary<string, object>
        {
            ["id_token"] = idToken,
            ["access_token"] = auth.NewAccessToken(user.Id),
            ["token_type"] = "Bearer",
            ["expires_in"] = (int)AuthStore.TokenLifetime.TotalSeconds,
            ["scope"] = grant.Scope
        });
    }
}
