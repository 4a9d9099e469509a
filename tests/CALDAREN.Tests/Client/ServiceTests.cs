/*
 * Calls client services from the context's container with no component rendered, and checks each
 * result by reading the server back. Each test gets its own StubServer, since preferences and the
 * active device change server state. The ReplaceSecureUrls test rewrites an HTML fragment and
 * inspects the query of the rewritten links.
 */
using System.Web;
using CALDAREN.Client.Interfaces;
using CALDAREN.ServerStub;
using CALDAREN.Shared.Enums;
using CALDAREN.Tests.Support;
using Xunit;

namespace CALDAREN.Tests.Client;

/// <summary>Job 31: service calls no screen makes, each against the server stand-in.</summary>
public class ServiceTests : IDisposable
{
    private readonly StubServer _server = new();
    public void Dispose() => _server.Dispose();

    [Fact]
    public async Task UpdateDateFormat_IsReadBackWithThePreferences()
    {
        using var ctx = new ClientContext(_server, StubServer.Premium);
        var preferences = ctx.Get<IPreferences>();

        await preferences.UpdateDateFormat("yyyy-MM-dd");

        Assert.Equal("yyyy-MM-dd", (await preferences.GetUserPreferences()).DisplayDateFormat);
    }

    [Fact]
    public async Task GetFavourites_ListsTheUsersFavouriteIdeasOfTheSite()
    {
        using var ctx = new ClientContext(_server, StubServer.Standard);

        var favourites = await ctx.Get<IIdeaService>().GetFavourites(CaldarenSite.Eu, 1, 10);

        Assert.Contains(favourites.Results, i => i.IdeaName == "Elbe Retail");
        // The list must include a known idea, and every entry must belong to the Eu region.
        Assert.All(favourites.Results, i => Assert.Equal(CaldarenSite.Eu, i.Site));
    }

    [Fact]
    public async Task RemoveActiveUserDevice_LeavesNoActiveDevice_SoAnyDeviceIsAvailableAgain()
    {
        // Two contexts for the same user act as two devices, and registering the second makes the
        // first unavailable.
        using var first = new ClientContext(_server, StubServer.Premium);
        using var second = new ClientContext(_server, StubServer.Premium);
        var oldDevice = await first.Get<ISecurity>().SetActiveUserDevice();
        var newDevice = await second.Get<ISecurity>().SetActiveUserDevice();
        Assert.False(await first.Get<ISecurity>().IsActiveUserDeviceAvailable(oldDevice));

        // Removing the second device leaves no device active, so the first one counts as available
        // again.
        await second.Get<ISecurity>().RemoveActiveUserDevice(newDevice);

        Assert.True(await first.Get<ISecurity>().IsActiveUserDeviceAvailable(oldDevice));
    }

    [Fact]
    public async Task ReplaceSecureUrls_SwapsEachFileViewerLinkForASecureUrlWithAnEncryptedExpiry()
    {
        using var ctx = new ClientContext(_server, StubServer.Premium);
        await ctx.LoadSiteAccesses();
        // Three anchors: a file viewer link in double quotes, an unrelated link, and a file viewer
        // link with an uppercase HREF in single quotes; only the file viewer links may change.
        const string html = "<a href=\"https://eu.research-portal.example/resources/fileviewer/abc\">a</a> <a href=\"https://other.example/page\">b</a>"
            + " <a HREF='https://eu.research-portal.example/resources/fileviewer/def'>c</a>";

        var result = ctx.Get<ISecurity>().ReplaceSecureUrls(CaldarenSite.Eu, html);

        // The first double-quoted href containing fileviewerapi is the rewritten first anchor,
        // whose id is its last path segment, abc.
        var url = new Uri(System.Text.RegularExpressions.Regex.Match(result, "href=\"([^\"]*fileviewerapi[^\"]*)\"").Groups[1].Value);
        var query = HttpUtility.ParseQueryString(url.Query);
        Assert.Equal("abc", query["id"]);
        Assert.Equal(ctx.Get<ISecurity>().GetUserIdForSite(CaldarenSite.Eu), query["userId"]);
        var expiry = DateTime.Parse(ExpiryCode.Decrypt(query["code"], "caldaren-stand-in-expiry-key")!).ToUniversalTime();
        // These links expire about thirty minutes ahead, unlike the ten minutes of the download
        // button.
        Assert.InRange(expiry, DateTime.UtcNow.AddMinutes(29), DateTime.UtcNow.AddMinutes(31));
        Assert.Contains("https://other.example/page", result);
        // The single-quoted anchor keeps its quoting and its uppercase attribute and carries id
        // def first in its query; the $ ties it to the end of the text.
        Assert.Matches("<a HREF='https://[^']*/resources/fileviewerapi\\?id=def&[^']*'>c</a>$", result);
    }
}
