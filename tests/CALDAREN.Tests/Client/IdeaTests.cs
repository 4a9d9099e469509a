/*
 * Exercises the idea page, the idea navigation table and the favourite star with bUnit, against a
 * StubServer that each test instance creates and disposes. Each test builds a ClientContext for a
 * user tier and a set of regions, usually loads the site accesses, renders a component and then
 * retries its checks until the shared timeout runs out while the data loads. The favourites test
 * changes server state through the star and reads it back through IIdeaService. It first removes
 * every other favourite so that the counts it expects are exact.
 */
using Bunit;
using CALDAREN.Client.Components;
using CALDAREN.Client.Interfaces;
using CALDAREN.Client.Pages;
using CALDAREN.Shared.Enums;
using CALDAREN.Tests.Support;
using Microsoft.AspNetCore.Components;
using Xunit;

namespace CALDAREN.Tests.Client;

/// <summary>Jobs 9 and 10: the idea page and the favourites.</summary>
public class IdeaTests : IDisposable
{
    /// <summary>
    /// Idea guids known to the stub's data: the first is opened in Eu, the second in Asia, and the
    /// third is reached by navigation in Eu.
    /// </summary>
    private const string ElbeRetail = "5d662d71-5226-5dfe-94d9-1f31b24540aa";
    private const string SakuraEnergy = "00910373-38af-512d-a661-6cf3d170e7dd";
    private const string KestrelFoods = "ff8aa4ca-2459-5c58-a325-c8c67e221ed0";
    /// <summary>
    /// Upper bound for every WaitForAssertion here, since the components fill in after HTTP calls
    /// and the checks must be retried until they pass.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(15);
    /// <summary>
    /// xUnit makes one class instance per test, so each test gets its own stub and the favourite
    /// changes cannot reach another test.
    /// </summary>
    private readonly StubServer _server = new();
    public void Dispose() => _server.Dispose();

    /// <summary>
    /// Sets the route parameters directly, always with the MA idea type, instead of going through
    /// navigation.
    /// </summary>
    private static IRenderedComponent<Idea> OpenIdea(ClientContext ctx, string site, string guid) =>
        ctx.Render<Idea>(p => p.Add(i => i.site, site).Add(i => i.ideaType, "MA").Add(i => i.ideaGuid, guid));

    /// <summary>The star saves without waiting, so the count is read until it is as expected or time is up.</summary>
    private static async Task<int> FavouriteCount(ClientContext ctx, int expected)
    {
        // Starting at -1 makes the loop read at least once even when the expected count is 0.
        var count = -1;
        // At most 50 reads, 100 ms apart, so about five seconds; if the count never matches, the
        // last value read is returned and the caller's Assert.Equal reports it.
        for (var tries = 0; tries < 50 && count != expected; tries++)
        {
            await Task.Delay(100);
            // Reads page 1 of size 10 for Eu, which is enough while the user has at most 10
            // favourites.
            count = (await ctx.Get<IIdeaService>().GetFavourites(CaldarenSite.Eu, 1, 10)).Results.Count();
        }
        return count;
    }

    [Fact]
    public async Task IdeaPage_ShowsEverySection_AndLoadsMoreCommentaries()
    {
        // Premium user with all three regions; the accesses are loaded before rendering because an
        // idea in a region without access sends the user to noaccess.
        using var ctx = new ClientContext(_server, StubServer.Premium, "Asia", "Eu", "Usa");
        await ctx.LoadSiteAccesses();

        var cut = OpenIdea(ctx, "Eu", ElbeRetail);

        cut.WaitForAssertion(() => Assert.Contains("Elbe Retail", cut.Find(".idea-hero").TextContent), Wait);
        // The first page shows 10 commentaries, and one LoadMoreBtn click brings the total to 11,
        // so the next page adds exactly one item.
        cut.WaitForAssertion(() => Assert.Equal(10, cut.FindAll(".idea-commentaries__item").Count), Wait);
        // Find throws until the element exists, and WaitForAssertion retries it, so each section
        // anchor is waited for on its own.
        foreach (var section in new[] { "#overview", "#events", "#research", "#conditions", "#companyFilings", "#notes", "#contacts" })
        {
            cut.WaitForAssertion(() => Assert.NotNull(cut.Find(section)), Wait);
        }
        // The events button must be present in the shared model's list of navigation buttons for
        // this idea.
        Assert.Contains(IdeaNavBtns.Events, ctx.Model.IdeaNavBtns);
        Assert.NotEmpty(cut.FindComponents<Disclaimer>());

        // The LoadMoreBtn is looked up inside IdeaCommentaries so that the click reaches the
        // commentaries' button.
        await cut.FindComponent<IdeaCommentaries>().FindComponent<LoadMoreBtn>().Find("button").ClickAsync(new());
        cut.WaitForAssertion(() => Assert.Equal(11, cut.FindAll(".idea-commentaries__item").Count), Wait);
    }

    [Fact]
    public async Task MovingToAnIdeaWithAQuery_LoadsIt_AndAnUnknownIdeaIsShownAsAnError()
    {
        using var ctx = new ClientContext(_server, StubServer.Premium, "Asia", "Eu", "Usa");
        await ctx.LoadSiteAccesses();
        // Wrapped in ErrorComponent so that a failed load appears as that component's error title.
        var cut = ctx.Render<ErrorComponent>(p => p.AddChildContent<Idea>(i => i.Add(x => x.site, "Eu").Add(x => x.ideaType, "MA").Add(x => x.ideaGuid, ElbeRetail)));
        cut.WaitForAssertion(() => Assert.Contains("Elbe Retail", cut.Find(".idea-hero").TextContent), Wait);

        // The page is not rendered again with new parameters, so it has to pick up the new guid
        // from the changed location, and the extra query string must not stop it.
        await cut.InvokeAsync(() => ctx.Navigation.NavigateTo($"/Eu/idea/MA/{KestrelFoods}?event=abc"));
        cut.WaitForAssertion(() => Assert.Contains("Kestrel Foods", cut.Find(".idea-hero").TextContent), Wait);

        // A random guid is unknown to the stub, so the call fails with 404 and the wrapping
        // ErrorComponent shows that code.
        await cut.InvokeAsync(() => ctx.Navigation.NavigateTo($"/Eu/idea/MA/{Guid.NewGuid()}"));
        cut.WaitForAssertion(() => Assert.Contains("404", cut.Find(".error-component__title").TextContent), Wait);
    }

    [Fact]
    public async Task NavTable_AFailingCall_IsShownAsAnError()
    {
        using var ctx = new ClientContext(_server, StubServer.Premium, "Asia", "Eu", "Usa");
        await ctx.LoadSiteAccesses();
        // IdeaNavTable is given no region parameter, so the region is set in the shared model
        // before rendering.
        ctx.Model.CaldarenSite = CaldarenSite.Eu;

        // Pairing this guid with the HC type makes the table's call fail with 404, which the
        // wrapping ErrorComponent shows.
        var cut = ctx.Render<ErrorComponent>(p => p.AddChildContent<IdeaNavTable>(t => t.Add(x => x.IdeaGuid, ElbeRetail).Add(x => x.IdeaType, "HC")));

        cut.WaitForAssertion(() => Assert.Contains("404", cut.Find(".error-component__title").TextContent), Wait);
    }

    [Fact]
    public async Task IdeaOfARegionWithoutAccess_GoesToNoAccess()
    {
        // Standard user with only Eu access; opening an Asia idea navigates during the first
        // render, so the URI is checked without waiting.
        using var ctx = new ClientContext(_server, StubServer.Standard, "Eu");
        await ctx.LoadSiteAccesses();

        OpenIdea(ctx, "Asia", SakuraEnergy);

        Assert.Equal("http://localhost/noaccess", ctx.Navigation.Uri);
    }

    [Fact]
    public async Task TheStar_RemovesAndAddsTheIdea_AndFavouritesListsItsCommentaries_OrTheEmptyState()
    {
        using var ctx = new ClientContext(_server, StubServer.Standard, "Eu");
        await ctx.LoadSiteAccesses();
        // Removes every favourite except the one idea, so the star alone moves the count to 0 and
        // back to 1.
        foreach (var other in (await ctx.Get<IIdeaService>().GetFavourites(CaldarenSite.Eu, 1, 10)).Results.Where(i => i.IdeaGuid != Guid.Parse(ElbeRetail)))
        {
            await ctx.Get<IFavourites>().FavouriteIdea(CaldarenSite.Eu, other.IdeaGuid.ToString(), false);
        }
        var cut = OpenIdea(ctx, "Eu", ElbeRetail);
        // The star's checkbox exists only after the FavoriteBtn renders.
        cut.WaitForAssertion(() => Assert.NotEmpty(cut.FindComponents<FavoriteBtn>()), Wait);

        // Unchecking removes the favourite, but the component does not wait for the save, so
        // FavouriteCount polls until the server shows 0.
        await cut.FindAll("input#favourite-checkbox")[0].ChangeAsync(new ChangeEventArgs { Value = false });
        Assert.Equal(0, await FavouriteCount(ctx, expected: 0));
        // A fresh Favourites page must show its empty state, matched loosely by the word favourite
        // in the main text, and no cards.
        var empty = ctx.Render<Favourites>();
        empty.WaitForAssertion(() => Assert.Contains("favourite", empty.Find("main").TextContent.ToLower()), Wait);
        Assert.Empty(empty.FindComponents<CommentaryCard>());

        await cut.FindAll("input#favourite-checkbox")[0].ChangeAsync(new ChangeEventArgs { Value = true });
        Assert.Equal(1, await FavouriteCount(ctx, expected: 1));
        var list = ctx.Render<Favourites>();
        list.WaitForAssertion(() => Assert.NotEmpty(list.FindComponents<CommentaryCard>()), Wait);
        // Every card must belong to the favourited idea, so no commentary of another idea appears.
        Assert.All(list.FindComponents<CommentaryCard>(), c => Assert.Equal(Guid.Parse(ElbeRetail), c.Instance.commentary.IdeaGuid));
    }
}
