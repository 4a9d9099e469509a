/*
 * Covers sign-in completion, the redirect from an authorized page, the start pages, the no-access
 * page, the secured page and the not-found page. Unlike the per-test stubs elsewhere, one
 * StubServer is shared by all these tests through xUnit's class fixture. Some tests render App so
 * that the router and its authorization rules choose the page, and the others render a single page
 * directly.
 */
using Bunit;
using CALDAREN.Client;
using CALDAREN.Client.Pages;
using CALDAREN.Shared.Enums;
using CALDAREN.Tests.Support;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Xunit;

namespace CALDAREN.Tests.Client;

/// <summary>Jobs 1, 2, 21, 22 and 23: the start, sign-in pages, no access, secured and not found.</summary>
public class PagesTests : IClassFixture<StubServer>
{
    private readonly StubServer _server;
    public PagesTests(StubServer server) => _server = server;

    [Fact]
    public async Task SignIn_RefusesAWrongPassword_ThenLoadsDevicePreferencesAndSiteAccesses()
    {
        // A wrong password makes the stub's SignIn return null.
        Assert.Null(await _server.SignIn(("premium", "wrong")));
        using var ctx = new ClientContext(_server, StubServer.Premium, "Asia", "Eu", "Usa");

        // The Authentication page starts in the logged-out state, and the log-in success callback
        // of its RemoteAuthenticatorView is called directly to run the page's post-sign-in
        // loading.
        var cut = ctx.Render<Authentication>(p => p.Add(a => a.Action, RemoteAuthenticationActions.LogOutSucceeded));
        try
        {
            await cut.InvokeAsync(() => cut.FindComponent<RemoteAuthenticatorView>().Instance.OnLogInSucceeded.InvokeAsync(new RemoteAuthenticationState()));
        }
        catch (InvalidOperationException)
        {
            // Each load re-renders from Task.Run, which only the browser's single thread allows;
            // the values are set before that.
        }

        // The markup still shows the logged-out message, because only the callback ran and the
        // Action parameter stayed the same.
        Assert.Contains("You've been successfully logged out", cut.Markup);
        Assert.NotNull(ctx.Model.ActiveUserDevice);
        Assert.Equal("Pat Premium", ctx.Model.UserPreferences.FullName);
        // Sorted before comparing, so the check does not depend on the order the accesses arrive
        // in.
        Assert.Equal(new[] { CaldarenSite.Asia, CaldarenSite.Eu, CaldarenSite.Usa }, ctx.Model.UserSiteAccesses.Select(a => a.Site).OrderBy(s => s));
    }

    [Fact]
    public void SignedOut_AnAuthorizePageGoesToTheSignIn()
    {
        using var ctx = new ClientContext(_server, StubServer.Premium);
        // Setting the start route before rendering App makes the router open favourites as a
        // signed-out user.
        ctx.Auth.SetNotAuthorized();
        ctx.Navigation.NavigateTo("favourites");

        ctx.Render<App>();

        Assert.EndsWith("authentication/login", ctx.Navigation.Uri);
    }

    [Theory]
    [InlineData(typeof(CALDAREN.Client.Pages.Index))]
    [InlineData(typeof(Landingredirect))]
    public void StartPages_ForwardToTheCurrentSitesDashboard(Type page)
    {
        using var ctx = new ClientContext(_server, StubServer.Standard, "Eu");
        ctx.Model.CaldarenSite = CaldarenSite.Eu;

        // The page type comes from the theory data, so it is opened through a RenderFragment
        // instead of Render<T>.
        ctx.Render(builder => { builder.OpenComponent(0, page); builder.CloseComponent(); });

        Assert.Equal("http://localhost/Eu/dashboard", ctx.Navigation.Uri);
    }

    [Fact]
    public async Task NoAccess_ListsOnlyTheRegionsTheUserCanOpen()
    {
        using var ctx = new ClientContext(_server, StubServer.Standard, "Eu");
        await ctx.LoadSiteAccesses();

        var cut = ctx.Render<NoAccess>();

        // Only the Eu dashboard link appears, because the standard user holds Eu access alone.
        Assert.Equal(new[] { "/Eu/dashboard" }, cut.FindAll("main a").Select(a => a.GetAttribute("href")));
    }

    [Fact]
    public void Secured_ShowsTheNameAndEveryRegionRole()
    {
        using var ctx = new ClientContext(_server, StubServer.Premium, "Asia", "Eu", "Usa");

        var cut = ctx.Render<Secured>();

        Assert.Contains("Hello, premium!", cut.Markup);
        Assert.Equal(new[] { "Eu", "Asia", "Usa" }, cut.FindAll("ol li").Select(li => li.TextContent));
        Assert.Contains("Log out", cut.Find("button.nav-link").TextContent);
    }

    [Fact]
    public void UnknownRoute_ShowsTheNotFoundPage()
    {
        using var ctx = new ClientContext(_server, StubServer.Premium, "Asia", "Eu", "Usa");
        // No route matches this path, so the router renders its not-found content.
        ctx.Navigation.NavigateTo("no/such/page");

        var cut = ctx.Render<App>();

        Assert.Contains("PAGE NOT FOUND", cut.Markup);
    }
}
