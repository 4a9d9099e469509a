/*
 * Tests the search bar, the search page, the fuzzy search call, the alerts page and the mobile
 * events page, each against a fresh StubServer. The search bar tests skip typing and call the
 * BlazoredTypeahead's SearchMethod and ValueChanged directly, then check the suggestions and the
 * navigation that follows a pick. The alerts tests rely on the page marking unread alerts as read,
 * and a model UnreadAlertCount of 0 marks the end of loading. The events test raises the infinite
 * scroll's callback to fetch a second page.
 */
using Bunit;
using Blazored.Typeahead;
using CALDAREN.Client.Components;
using CALDAREN.Client.Interfaces;
using CALDAREN.Client.Pages;
using CALDAREN.Shared.Enums;
using CALDAREN.Shared.Models;
using CALDAREN.Tests.Support;
using Sve.Blazor.InfiniteScroll.Components;
using Xunit;

namespace CALDAREN.Tests.Client;

/// <summary>Jobs 16, 17 and 20: search, alerts and the mobile events page.</summary>
public class SearchAlertsEventsTests : IDisposable
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(15);
    /// <summary>
    /// A stub per test, since the alerts tests change which alerts are read.
    /// </summary>
    private readonly StubServer _server = new();
    public void Dispose() => _server.Dispose();

    [Fact]
    public async Task SearchBar_SuggestsIdeasByNameOrTicker_AndOpensThePickedOne()
    {
        using var ctx = new ClientContext(_server, StubServer.Premium, "Asia", "Eu", "Usa");
        await ctx.LoadSiteAccesses();
        // The suggestions come from this list in the model, so it is filled before rendering.
        ctx.Model.SearchIdeasData = await ctx.Get<ISearch>().GetIdeas(CaldarenSite.Eu);
        var cut = ctx.Render<SearchBar>();
        var typeahead = cut.FindComponent<BlazoredTypeahead<IdeaSearchResult, IdeaSearchResult>>().Instance;

        // A lowercase part of the name must give exactly one idea, and its lowercased ticker must
        // give the same one, so matching ignores case on both the name and the ticker.
        var byName = (await typeahead.SearchMethod("elbe")).ToList();
        var elbe = Assert.Single(byName);
        Assert.Equal(elbe, Assert.Single(await typeahead.SearchMethod(elbe.TickerCode.ToLower())));
        // Raising ValueChanged stands for picking the suggestion; the URL is built from the
        // region, the idea type and the id.
        await cut.InvokeAsync(() => typeahead.ValueChanged.InvokeAsync(elbe));

        Assert.Equal($"http://localhost/Eu/idea/{elbe.IdeaType}/{elbe.Id}", ctx.Navigation.Uri);
    }

    [Fact]
    public async Task SearchBar_SendsAnIdeaOfARegionWithoutAccessToNoAccess()
    {
        using var ctx = new ClientContext(_server, StubServer.Standard, "Eu");
        await ctx.LoadSiteAccesses();
        var cut = ctx.Render<SearchBar>();
        var typeahead = cut.FindComponent<BlazoredTypeahead<IdeaSearchResult, IdeaSearchResult>>().Instance;

        // A pick from Asia by a user with Eu access alone; the model's region still changes to
        // Asia before the page goes to noaccess.
        await cut.InvokeAsync(() => typeahead.ValueChanged.InvokeAsync(new IdeaSearchResult { Id = Guid.NewGuid(), Site = CaldarenSite.Asia, IdeaType = IdeaType.MA }));

        Assert.Equal("http://localhost/noaccess", ctx.Navigation.Uri);
        Assert.Equal(CaldarenSite.Asia, ctx.Model.CaldarenSite);
    }

    [Fact]
    public async Task SearchBar_SearchAllItems_SendsTheWholeTerm()
    {
        using var ctx = new ClientContext(_server, StubServer.Premium, "Asia", "Eu", "Usa");
        await ctx.LoadSiteAccesses();
        var cut = ctx.Render<SearchBar>();
        var typeahead = cut.FindComponent<BlazoredTypeahead<IdeaSearchResult, IdeaSearchResult>>().Instance;

        // The term passes through SearchMethod as typing would, and the submit sends it; parsing
        // the query back must return it whole, so &, # and + have been escaped.
        await cut.InvokeAsync(() => typeahead.SearchMethod("Elbe & Co #1+"));
        await cut.Find(".search-bar__submit").ClickAsync(new());

        var query = Microsoft.AspNetCore.WebUtilities.QueryHelpers.ParseQuery(new Uri(ctx.Navigation.Uri).Query);
        Assert.Equal("Elbe & Co #1+", query["search"].ToString());
    }

    [Fact]
    public void SearchPage_ListsTheCommentariesThatContainTheTerm()
    {
        using var ctx = new ClientContext(_server, StubServer.Premium, "Asia", "Eu", "Usa");
        // The Search page reads its term from the query of the current URI.
        ctx.Navigation.NavigateTo("search?search=Elbe");

        var cut = ctx.Render<Search>();

        cut.WaitForAssertion(() => Assert.NotEmpty(cut.FindComponents<CommentaryCard>()), Wait);
        var cards = cut.FindComponents<CommentaryCard>();
        // The count in the heading must equal the number of cards shown.
        Assert.Contains($"{cards.Count} items found that contain \"Elbe\"", cut.Find("main h4").TextContent);
        // Each card holds the term in its title, content or ticker name, ignoring case.
        Assert.All(cards, c => Assert.Contains("elbe", (c.Instance.commentary.Title + c.Instance.commentary.Content + c.Instance.commentary.TickerFullName).ToLower()));
    }

    [Fact]
    public async Task FuzzySearch_RefusesATermUnderThreeCharacters()
    {
        using var ctx = new ClientContext(_server, StubServer.Premium);

        // A two-letter term gets an error status from the stub, which the service raises as
        // HttpRequestException.
        await Assert.ThrowsAsync<HttpRequestException>(() => ctx.Get<ISearch>().FuzzySearch("El", 1, 10));
    }

    [Fact]
    public void Alerts_ListsUnreadAlerts_MarksThemRead_AndUpdatesTheCount()
    {
        using var ctx = new ClientContext(_server, StubServer.Standard, "Eu");
        // The count starts at 5 and must fall to 0 once the page has listed the unread alerts and
        // marked them read.
        ctx.Model.UnreadAlertCount = 5;

        var cut = ctx.Render<Alerts>();

        cut.WaitForAssertion(() => Assert.Equal(5, cut.FindAll(".alerts__alert-card").Count), Wait);
        cut.WaitForAssertion(() => Assert.Equal(0, ctx.Model.UnreadAlertCount), Wait);
    }

    [Fact]
    public async Task Alerts_ALinkAlertsCard_OpensItsLink()
    {
        using var ctx = new ClientContext(_server, StubServer.Premium, "Asia", "Eu", "Usa");
        await ctx.LoadSiteAccesses();
        var cut = ctx.Render<Alerts>();
        // The href is in place before the first click. The page has done loading once the count is 0.
        cut.WaitForAssertion(() =>
        {
            Assert.Equal("https://filings.example/asia/62", cut.FindAll(".alerts__alert-card a").Single(a => a.TextContent.Contains("Miro: Initiation")).GetAttribute("href"));
            Assert.Equal(0, ctx.Model.UnreadAlertCount);
        }, Wait);
        // A link alert's click must keep the href as it is.
        await cut.InvokeAsync(() => cut.FindAll(".alerts__alert-card a").Single(a => a.TextContent.Contains("Miro: Initiation")).ClickAsync(new()));

        Assert.Equal("https://filings.example/asia/62", cut.FindAll(".alerts__alert-card a").Single(a => a.TextContent.Contains("Miro: Initiation")).GetAttribute("href"));
    }

    [Fact]
    public async Task Alerts_EmptyState_ItsButtonShowsTheReadAlerts()
    {
        using var ctx = new ClientContext(_server, StubServer.Standard, "Eu");
        // Every alert is marked read first, so the page opens on its empty state.
        await ctx.Get<IAlerts>().MarkAllAsReadAsync();

        var cut = ctx.Render<Alerts>();
        cut.WaitForAssertion(() => Assert.Contains("No new alerts", cut.Markup), Wait);
        // The page goes on loading after the empty state shows, so the click is awaited.
        await cut.Find("main button").ClickAsync(new());

        // The button sets ShowReadAlerts, and the page then lists the stub's 8 read alerts.
        Assert.True(ctx.Model.ShowReadAlerts);
        cut.WaitForAssertion(() => Assert.Equal(8, cut.FindAll(".alerts__alert-card").Count), Wait);
    }

    [Fact]
    public async Task MobileEvents_ListsTheSitesEvents_AndAppendsTheNextPage()
    {
        using var ctx = new ClientContext(_server, StubServer.Premium, "Asia", "Eu", "Usa");
        // The region is set to Usa, and every card must then belong to Usa.
        ctx.Model.CaldarenSite = CaldarenSite.Usa;

        var cut = ctx.Render<MobileEvents>();
        // The first page shows 20 cards, and after one more page there are 39, so the second page
        // adds 19.
        cut.WaitForAssertion(() => Assert.Equal(20, cut.FindComponents<EventsMiniCard>().Count), Wait);
        var scroll = cut.FindComponent<InfiniteScroll>();
        // Raising ObservableTargetReached stands for scrolling the target into view, which loads
        // the next page.
        await scroll.InvokeAsync(() => scroll.Instance.ObservableTargetReached.InvokeAsync(true));

        cut.WaitForAssertion(() => Assert.Equal(39, cut.FindComponents<EventsMiniCard>().Count), Wait);
        Assert.All(cut.FindComponents<EventsMiniCard>(), c => Assert.Equal(CaldarenSite.Usa, c.Instance.events.Site));
    }
}
