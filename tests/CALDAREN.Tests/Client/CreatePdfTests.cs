/*
 * Checks CreatePdf against one StubServer shared by both tests. Each test signs in the premium
 * user with all three regions, loads the first ten commentaries of one Eu idea through
 * ICommentary, renders CreatePdf with them and ticks checkboxes by commentary GUID. One test reads
 * the generated document back from the server; the other passes "Europe" as the site, so the
 * request fails.
 */
using Bunit;
using CALDAREN.Client.Components;
using CALDAREN.Client.Interfaces;
using CALDAREN.Shared.Enums;
using CALDAREN.Tests.Support;
using Microsoft.AspNetCore.Components;
using Xunit;

namespace CALDAREN.Tests.Client;

/// <summary>Job 11: a PDF of the commentaries ticked on an idea page.</summary>
public class CreatePdfTests : IClassFixture<StubServer>
{
    /// <summary>
    /// The tests index three of this idea's commentaries, so it needs at least three on Eu.
    /// </summary>
    private const string ElbeRetail = "5d662d71-5226-5dfe-94d9-1f31b24540aa";
    private readonly StubServer _server;
    public CreatePdfTests(StubServer server) => _server = server;

    [Fact]
    public async Task NothingTickedSendsNothing_TickedItemsGiveADownloadOfThemInOrder()
    {
        using var ctx = new ClientContext(_server, StubServer.Premium, "Asia", "Eu", "Usa");
        await ctx.LoadSiteAccesses();
        var commentaries = (await ctx.Get<ICommentary>().GetCommentariesForIdeaPaged(CaldarenSite.Eu, ElbeRetail, 1, 10)).Results.ToList();
        var cut = ctx.Render<CreatePdf>(p => p.Add(c => c.Commentaries, commentaries).Add(c => c.IdeaGuid, ElbeRetail).Add(c => c.Site, "Eu"));
        await cut.Find("button.create-pdf").ClickAsync(new());

        // With nothing ticked, Apply gives no download anchor.
        await cut.Find("button.create-pdf__modal__apply-btn").ClickAsync(new());
        Assert.Empty(cut.FindAll("a.create-pdf__modal__apply-btn"));

        // The third commentary is ticked before the first. The document must show the third's
        // title ahead of the first's and leave out the unticked second.
        await cut.Find($"input[id='{commentaries[2].CommentaryGuid}']").ChangeAsync(new ChangeEventArgs { Value = true });
        await cut.Find($"input[id='{commentaries[0].CommentaryGuid}']").ChangeAsync(new ChangeEventArgs { Value = true });
        await cut.Find("button.create-pdf__modal__apply-btn").ClickAsync(new());

        var link = cut.WaitForElement("a.create-pdf__modal__apply-btn", TimeSpan.FromSeconds(15)).GetAttribute("href");
        var document = await _server.Factory.CreateClient().GetStringAsync(link);
        Assert.True(document.IndexOf(commentaries[2].Title!) < document.IndexOf(commentaries[0].Title!));
        Assert.DoesNotContain(commentaries[1].Title!, document);
    }

    [Fact]
    public async Task AFailedRequest_IsShown_AndGenerateCanBePressedAgain()
    {
        using var ctx = new ClientContext(_server, StubServer.Premium, "Asia", "Eu", "Usa");
        await ctx.LoadSiteAccesses();
        var commentaries = (await ctx.Get<ICommentary>().GetCommentariesForIdeaPaged(CaldarenSite.Eu, ElbeRetail, 1, 10)).Results.ToList();
        // ErrorComponent around CreatePdf shows the failure. The apply button must then still be
        // there to press again.
        var cut = ctx.Render<ErrorComponent>(p => p.AddChildContent<CreatePdf>(c => c.Add(x => x.Commentaries, commentaries).Add(x => x.IdeaGuid, ElbeRetail).Add(x => x.Site, "Europe")));
        await cut.Find("button.create-pdf").ClickAsync(new());

        await cut.Find($"input[id='{commentaries[0].CommentaryGuid}']").ChangeAsync(new ChangeEventArgs { Value = true });
        await cut.Find("button.create-pdf__modal__apply-btn").ClickAsync(new());

        cut.WaitForAssertion(() => Assert.Single(cut.FindAll(".error-component__title")), TimeSpan.FromSeconds(15));
        Assert.Single(cut.FindAll("button.create-pdf__modal__apply-btn"));
    }
}
