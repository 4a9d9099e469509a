/*
 * Drives the account page's two forms, the details form at index 0 and the password form at index
 * 1, against a fresh StubServer per test. Open renders the page and waits until the name field is
 * filled, which shows the preferences have loaded. The tests then change fields with ChangeAsync
 * and submit a form by index. Results are checked in the validation list, the navigation URI or
 * the markup, and by reading the server back through IPreferences or a sign-in.
 */
using Bunit;
using CALDAREN.Client.Interfaces;
using CALDAREN.Client.Pages;
using CALDAREN.Tests.Support;
using Microsoft.AspNetCore.Components;
using Xunit;

namespace CALDAREN.Tests.Client;

/// <summary>Job 19: the account details and password forms.</summary>
public class MyAccountTests : IDisposable
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(15);
    /// <summary>
    /// One stub per test, because the tests change the stored email and password and one of them
    /// disposes the server partway through.
    /// </summary>
    private readonly StubServer _server = new();
    public void Dispose() => _server.Dispose();

    private static IRenderedComponent<MyAccount> Open(ClientContext ctx)
    {
        var cut = ctx.Render<MyAccount>();
        // The name field holds the loaded value only after the preferences call returns, so every
        // test starts from a loaded form.
        cut.WaitForAssertion(() => Assert.Equal("Pat Premium", cut.Find("#Name").GetAttribute("value")), Wait);
        return cut;
    }

    [Fact]
    public async Task Details_AreShown_AndAnEmptyNameOrPasswordsThatDifferAreRefusedInTheForm()
    {
        using var ctx = new ClientContext(_server, StubServer.Premium);
        var cut = Open(ctx);
        Assert.Equal("pat.premium@caldaren.example", cut.Find("#Email").GetAttribute("value"));

        // An empty name and two passwords that differ must both fail in the form; the final check
        // shows that the stored name did not change.
        await cut.Find("#Name").ChangeAsync(new ChangeEventArgs { Value = "" });
        await cut.FindAll("form")[0].SubmitAsync();
        await cut.Find("#Password").ChangeAsync(new ChangeEventArgs { Value = "NewPass1!" });
        await cut.Find("#ConfirmPassword").ChangeAsync(new ChangeEventArgs { Value = "Other1!" });
        await cut.FindAll("form")[1].SubmitAsync();

        cut.WaitForAssertion(() =>
        {
            // The messages are matched by the field names they contain, not by exact wording.
            var messages = cut.FindAll(".validation-errors li").Select(li => li.TextContent).ToList();
            Assert.Contains(messages, m => m.Contains("FullName"));
            Assert.Contains(messages, m => m.Contains("ConfirmPassword") && m.Contains("Password"));
        }, Wait);
        Assert.Equal("Pat Premium", ctx.Get<IPreferences>().GetUserPreferences().GetAwaiter().GetResult().FullName);
    }

    [Fact]
    public async Task ServerErrors_AreShownUnderTheForm()
    {
        using var ctx = new ClientContext(_server, StubServer.Premium);
        var cut = Open(ctx);

        // The address already belongs to another user, so the server refuses it and its error
        // shows under the form.
        await cut.Find("#Email").ChangeAsync(new ChangeEventArgs { Value = "sam.standard@caldaren.example" });
        await cut.FindAll("form")[0].SubmitAsync();

        cut.WaitForAssertion(() => Assert.Contains(cut.FindAll(".validation-errors li"), li => li.TextContent.Contains("mail")), Wait);
        // The URI still ends at the root, so the refused change did not sign the user out.
        Assert.EndsWith("/", ctx.Navigation.Uri);
    }

    [Fact]
    public async Task AChangedEmail_SignsTheUserOut()
    {
        using var ctx = new ClientContext(_server, StubServer.Premium);
        var cut = Open(ctx);

        // An unused address is accepted; the page then goes to the logout route, and the server
        // holds the new email.
        await cut.Find("#Email").ChangeAsync(new ChangeEventArgs { Value = "pat.new@caldaren.example" });
        await cut.FindAll("form")[0].SubmitAsync();

        cut.WaitForAssertion(() => Assert.Equal("http://localhost/authentication/logout", ctx.Navigation.Uri), Wait);
        Assert.Equal("pat.new@caldaren.example", ctx.Get<IPreferences>().GetUserPreferences().GetAwaiter().GetResult().Email);
    }

    [Fact]
    public async Task AChangedPassword_IsConfirmed()
    {
        using var ctx = new ClientContext(_server, StubServer.Premium);
        var cut = Open(ctx);

        await cut.Find("#Password").ChangeAsync(new ChangeEventArgs { Value = "NewPass1!" });
        await cut.Find("#ConfirmPassword").ChangeAsync(new ChangeEventArgs { Value = "NewPass1!" });
        await cut.FindAll("form")[1].SubmitAsync();

        cut.WaitForAssertion(() => Assert.Contains("Password updated", cut.Markup), Wait);
        // Signing in with the new password must succeed, which shows the change reached the server
        // and not only the message.
        Assert.NotNull(_server.SignIn(("premium", "NewPass1!")).GetAwaiter().GetResult());
    }

    [Fact]
    public async Task AFailedCall_IsShown_AndBothButtonsCanBePressedAgain()
    {
        using var ctx = new ClientContext(_server, StubServer.Premium);
        // Wrapped in ErrorComponent so that each failed call adds an error title.
        var cut = ctx.Render<CALDAREN.Client.Components.ErrorComponent>(p => p.AddChildContent<MyAccount>());
        cut.WaitForAssertion(() => Assert.Equal("Pat Premium", cut.Find("#Name").GetAttribute("value")), Wait);
        // Disposing the stub after the page has loaded makes every later call fail.
        _server.Dispose();

        await cut.FindAll("form")[0].SubmitAsync();
        await cut.Find("#Password").ChangeAsync(new ChangeEventArgs { Value = "NewPass1!" });
        await cut.Find("#ConfirmPassword").ChangeAsync(new ChangeEventArgs { Value = "NewPass1!" });
        await cut.FindAll("form")[1].SubmitAsync();

        // Two titles, one for each failed submit; no form button may stay disabled, so both forms
        // can be sent again.
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll(".error-component__title").Count), Wait);
        Assert.All(cut.FindAll("form button"), b => Assert.False(b.HasAttribute("disabled")));
    }
}
