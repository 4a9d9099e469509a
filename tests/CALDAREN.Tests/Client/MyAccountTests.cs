using Bunit;
using CALDAREN.Client.Interfaces;
using CALDAREN.Client.Pages;
using CALDAREN.Tests.Support;
using Xunit;

namespace CALDAREN.Tests.Client;

/// <summary>Job 19: the account details and password forms.</summary>
public class MyAccountTests : IDisposable
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(15);
    private readonly StubServer _server = new();
    public void Dispose() => _server.Dispose();

    private static IRenderedComponent<MyAccount> Open(ClientContext ctx)
    {
        var cut = ctx.Render<MyAccount>();
        cut.WaitForAssertion(() => Assert.Equal("Pat Premium", cut.Find("#Name").GetAttribute("value")), Wait);
        return cut;
    }

    [Fact]
    public void Details_AreShown_AndAnEmptyNameOrPasswordsThatDifferAreRefusedInTheForm()
    {
        using var ctx = new ClientContext(_server, StubServer.Premium);
        var cut = Open(ctx);
        Assert.Equal("pat.premium@caldaren.example", cut.Find("#Email").GetAttribute("value"));

        cut.Find("#Name").Change("");
        cut.FindAll("form")[0].Submit();
        cut.Find("#Password").Change("NewPass1!");
        cut.Find("#ConfirmPassword").Change("Other1!");
        cut.FindAll("form")[1].Submit();

        cut.WaitForAssertion(() =>
        {
            var messages = cut.FindAll(".validation-errors li").Select(li => li.TextContent).ToList();
            Assert.Contains(messages, m => m.Contains("FullName"));
            Assert.Contains(messages, m => m.Contains("ConfirmPassword") && m.Contains("Password"));
        }, Wait);
        Assert.Equal("Pat Premium", ctx.Get<IPreferences>().GetUserPreferences().GetAwaiter().GetResult().FullName);
    }

    [Fact]
    public void ServerErrors_AreShownUnderTheForm()
    {
        using var ctx = new ClientContext(_server, StubServer.Premium);
        var cut = Open(ctx);

        cut.Find("#Email").Change("sam.standard@caldaren.example");
        cut.FindAll("form")[0].Submit();

        cut.WaitForAssertion(() => Assert.Contains(cut.FindAll(".validation-errors li"), li => li.TextContent.Contains("mail")), Wait);
        Assert.EndsWith("/", ctx.Navigation.Uri);
    }

    [Fact]
    public void AChangedEmail_SignsTheUserOut()
    {
        using var ctx = new ClientContext(_server, StubServer.Premium);
        var cut = Open(ctx);

        cut.Find("#Email").Change("pat.new@caldaren.example");
        cut.FindAll("form")[0].Submit();

        cut.WaitForAssertion(() => Assert.Equal("http://localhost/authentication/logout", ctx.Navigation.Uri), Wait);
        Assert.Equal("pat.new@caldaren.example", ctx.Get<IPreferences>().GetUserPreferences().GetAwaiter().GetResult().Email);
    }

    [Fact]
    public void AChangedPassword_IsConfirmed()
    {
        using var ctx = new ClientContext(_server, StubServer.Premium);
        var cut = Open(ctx);

        cut.Find("#Password").Change("NewPass1!");
        cut.Find("#ConfirmPassword").Change("NewPass1!");
        cut.FindAll("form")[1].Submit();

        cut.WaitForAssertion(() => Assert.Contains("Password updated", cut.Markup), Wait);
        Assert.NotNull(_server.SignIn(("premium", "NewPass1!")).GetAwaiter().GetResult());
    }
}
