/*
 * Checks DownloadBtn on the resources of one Eu idea, which Resources collects from the research,
 * notes and company filings lists. For a premium user no resource is locked: a link resource
 * points straight at its link, and a file resource points at the file viewer API with its id and
 * an encrypted expiry code. For a standard user a premium resource is locked, gets no href and
 * asks JavaScript to show the premium modal. One StubServer is shared through the class fixture.
 */
using Bunit;
using CALDAREN.Client.Components;
using CALDAREN.Client.Interfaces;
using CALDAREN.ServerStub;
using CALDAREN.Shared.Enums;
using CALDAREN.Shared.Models;
using CALDAREN.Tests.Support;
using Microsoft.AspNetCore.Components;
using Xunit;

namespace CALDAREN.Tests.Client;

/// <summary>Job 12: downloading a resource of an idea, by the user's access type.</summary>
public class ResourceTests : IClassFixture<StubServer>
{
    private const string ElbeRetail = "5d662d71-5226-5dfe-94d9-1f31b24540aa";
    private readonly StubServer _server;
    public ResourceTests(StubServer server) => _server = server;

    private static async Task<List<IdeaResource>> Resources(ClientContext ctx)
    {
        var ideas = ctx.Get<IIdeaService>();
        var all = new List<IdeaResource>();
        // Takes one page of up to 50 items from each of the three lists.
        all.AddRange((await ideas.GetResearchForIdeaPaged(CaldarenSite.Eu, ElbeRetail, 1, 50)).Results);
        all.AddRange((await ideas.GetNotesForIdeaPaged(CaldarenSite.Eu, ElbeRetail, 1, 50)).Results);
        all.AddRange((await ideas.GetCompanyFilingsForIdeaPaged(CaldarenSite.Eu, ElbeRetail, 1, 50)).Results);
        return all;
    }

    [Fact]
    public async Task ALinkOpensItsLink_AFileGetsASecureUrlWithTheEncryptedExpiry()
    {
        using var ctx = new ClientContext(_server, StubServer.Premium, "Asia", "Eu", "Usa");
        await ctx.LoadSiteAccesses();
        var resources = await Resources(ctx);
        Assert.DoesNotContain(resources, r => r.IsLocked);

        // First throws if the lists hold no resource with a link, or none without one, so both
        // kinds must exist in the stub data.
        var link = resources.First(r => !string.IsNullOrEmpty(r.Link));
        var linkBtn = ctx.Render<DownloadBtn>(p => p.Add(b => b.IdeaResource, link));
        Assert.Equal(link.Link, linkBtn.Find("a").GetAttribute("href"));

        var file = resources.First(r => string.IsNullOrEmpty(r.Link));
        var fileBtn = ctx.Render<DownloadBtn>(p => p.Add(b => b.IdeaResource, file));

        // The first click must find the URL in place.
        var url = new Uri(fileBtn.Find("a").GetAttribute("href")!);
        Assert.Equal("/resources/fileviewerapi", url.AbsolutePath);
        var query = System.Web.HttpUtility.ParseQueryString(url.Query);
        Assert.Equal(file.IdeaResourceGuid.ToString(), query["id"]);
        // The code decrypts with the stub's key to date text, which must fall 9 to 11 minutes
        // ahead, so the expiry is about ten minutes from rendering.
        var expiry = DateTime.Parse(ExpiryCode.Decrypt(query["code"], "caldaren-stand-in-expiry-key")!).ToUniversalTime();
        Assert.InRange(expiry, DateTime.UtcNow.AddMinutes(9), DateTime.UtcNow.AddMinutes(11));
        // After the click the href must still point at the same resource.
        await fileBtn.Find("a").ClickAsync(new());
        Assert.Contains("fileviewerapi?id=" + file.IdeaResourceGuid, fileBtn.Find("a").GetAttribute("href"));
    }

    [Fact]
    public async Task APremiumResource_IsLockedForAStandardUser_AndOpensThePremiumNotice()
    {
        using var ctx = new ClientContext(_server, StubServer.Standard, "Eu");
        await ctx.LoadSiteAccesses();
        // The server marks premium resources as locked for a standard user.
        var locked = (await Resources(ctx)).First(r => r.IsPremium);
        Assert.True(locked.IsLocked);

        var cut = ctx.Render<DownloadBtn>(p => p.Add(b => b.IdeaResource, locked));
        await cut.Find("a").ClickAsync(new());

        // A locked resource has no href, so the click opens nothing by itself.
        Assert.Null(cut.Find("a").GetAttribute("href"));
        // VerifyInvoke fails unless the modal call was made, and its first argument names the
        // modal to open.
        Assert.Equal("PremiumLockedModal", ctx.JSInterop.VerifyInvoke("bootstrapInteropt.showModal").Arguments[0]);
    }
}
