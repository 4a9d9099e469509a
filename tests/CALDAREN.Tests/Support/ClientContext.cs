using Bunit;
using Bunit.TestDoubles;
using CALDAREN.Shared.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace CALDAREN.Tests.Support;

/// <summary>
/// A bUnit context with the client's services registered by Program.ConfigureServices, talking to
/// the in-process server stand-in as the signed-in user. Only what a browser host supplies is
/// replaced: the access token, the HTTP transport and the settings file.
/// </summary>
public class ClientContext : BunitContext
{
    public StubServer Server { get; }
    public BunitAuthorizationContext Auth { get; }
    public IAppViewState Model => Services.GetRequiredService<IAppViewState>();
    public NavigationManager Navigation => Services.GetRequiredService<NavigationManager>();

    public ClientContext(StubServer server, (string Name, string Password) user, params string[] roles)
    {
        Server = server;
        JSInterop.Mode = JSRuntimeMode.Loose;
        var token = server.SignIn(user).GetAwaiter().GetResult();

        CALDAREN.Client.Program.ConfigureServices(Services, StubServer.Origin + "/");
        Services.AddHttpClient("CALDAREN.ServerAPI").ConfigurePrimaryHttpMessageHandler(() => server.Factory.Server.CreateHandler());
        Services.AddSingleton<IAccessTokenProvider>(new TokenProvider(token));
        Services.AddSingleton<IConfiguration>(new ConfigurationBuilder()
            .AddJsonFile(Path.Combine(AppContext.BaseDirectory, "client-appsettings.json")).Build());

        Services.AddSingleton<IRemoteAuthenticationService<RemoteAuthenticationState>>(new BrowserSignInDouble());
        Auth = AddAuthorization();
        Auth.SetAuthorized(user.Name);
        Auth.SetRoles(roles);
    }

    /// <summary>Gets a client service as the program registers it.</summary>
    public T Get<T>() where T : notnull => Services.GetRequiredService<T>();

    /// <summary>Loads the user's site accesses into the shared state, as the sign-in does.</summary>
    public async Task LoadSiteAccesses() =>
        Model.UserSiteAccesses = await Get<CALDAREN.Client.Interfaces.ISecurity>().GetUserSiteAccesses();

    /// <summary>
    /// The browser's sign-in script, which only a browser runs: signing in leaves for the sign-in
    /// page (a redirect), every other step succeeds.
    /// </summary>
    private sealed class BrowserSignInDouble : IRemoteAuthenticationService<RemoteAuthenticationState>
    {
        private static Task<RemoteAuthenticationResult<RemoteAuthenticationState>> Success() =>
            Task.FromResult(new RemoteAuthenticationResult<RemoteAuthenticationState> { Status = RemoteAuthenticationStatus.Success });

        public Task<RemoteAuthenticationResult<RemoteAuthenticationState>> SignInAsync(RemoteAuthenticationContext<RemoteAuthenticationState> context) =>
            Task.FromResult(new RemoteAuthenticationResult<RemoteAuthenticationState> { Status = RemoteAuthenticationStatus.Redirect });
        public Task<RemoteAuthenticationResult<RemoteAuthenticationState>> CompleteSignInAsync(RemoteAuthenticationContext<RemoteAuthenticationState> context) => Success();
        public Task<RemoteAuthenticationResult<RemoteAuthenticationState>> SignOutAsync(RemoteAuthenticationContext<RemoteAuthenticationState> context) => Success();
        public Task<RemoteAuthenticationResult<RemoteAuthenticationState>> CompleteSignOutAsync(RemoteAuthenticationContext<RemoteAuthenticationState> context) => Success();
    }

    private sealed class TokenProvider(string token) : IAccessTokenProvider
    {
        public ValueTask<AccessTokenResult> RequestAccessToken() =>
            new(new AccessTokenResult(AccessTokenResultStatus.Success,
                new AccessToken { Value = token, Expires = DateTimeOffset.Now.AddHours(1), GrantedScopes = ["CALDAREN.ServerAPI"] }, null, null));

        public ValueTask<AccessTokenResult> RequestAccessToken(AccessTokenRequestOptions options) => RequestAccessToken();
    }
}
