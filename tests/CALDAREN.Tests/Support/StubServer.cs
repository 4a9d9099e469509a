/*
 * Signs a user in to the in-process application the way a browser does, using the
 * authorization-code flow with PKCE. SignIn posts the credentials to the authorize endpoint, takes
 * the one-time code from the redirect, and exchanges that code with its verifier for an access
 * token. The WebApplicationFactory is shared by every SignIn call and by any client built from it,
 * and is released by Dispose.
 */
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.WebUtilities;

namespace CALDAREN.Tests.Support;

/// <summary>
/// The server stand-in run in-process, with the sign-in a browser makes: the authorize form, then
/// the code exchanged for tokens.
/// </summary>
public sealed class StubServer : IDisposable
{
    /// <summary>
    /// This is the test host's default base address, so redirect URIs built from it point back to
    /// the same host.
    /// </summary>
    public const string Origin = "http://localhost";
    public static readonly (string Name, string Password) Premium = ("premium", "Premium1!");
    public static readonly (string Name, string Password) Standard = ("standard", "Standard1!");

    public WebApplicationFactory<global::Program> Factory { get; } = new();

    /// <summary>Signs in through the authorize form; null when the form refuses the user.</summary>
    public async Task<string> SignIn((string Name, string Password) user)
    {
        // With automatic redirects off, the authorize endpoint's 302 response is kept and its
        // Location header can be read.
        var http = Factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });
        // 32 random bytes encode to a 43-character base64url verifier.
        var verifier = WebEncoders.Base64UrlEncode(RandomNumberGenerator.GetBytes(32));
        // The S256 challenge is the base64url SHA-256 hash of the verifier's ASCII bytes; the
        // token request must send the matching verifier.
        var challenge = WebEncoders.Base64UrlEncode(SHA256.HashData(Encoding.ASCII.GetBytes(verifier)));
        var redirect = Origin + "/authentication/login-callback";

        var form = await http.PostAsync("connect/authorize", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["client_id"] = "CALDAREN.Client", ["redirect_uri"] = redirect, ["response_type"] = "code",
            ["scope"] = "CALDAREN.ServerAPI openid profile", ["state"] = "s", ["nonce"] = "n",
            ["code_challenge"] = challenge, ["code_challenge_method"] = "S256",
            ["username"] = user.Name, ["password"] = user.Password
        }));
        // Any response other than a redirect counts as a refused sign-in.
        if (form.StatusCode != HttpStatusCode.Redirect) return null;

        var code = QueryHelpers.ParseQuery(form.Headers.Location!.Query)["code"].ToString();
        var tokens = await http.PostAsync("connect/token", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["grant_type"] = "authorization_code", ["code"] = code, ["redirect_uri"] = redirect, ["code_verifier"] = verifier
        }));
        // A failed token exchange throws, unlike a refused form, which returns null.
        tokens.EnsureSuccessStatusCode();
        using var json = JsonDocument.Parse(await tokens.Content.ReadAsStringAsync());
        return json.RootElement.GetProperty("access_token").GetString();
    }

    /// <summary>
    /// Disposing the factory stops the in-process host along with every client built from it.
    /// </summary>
    public void Dispose() => Factory.Dispose();
}
