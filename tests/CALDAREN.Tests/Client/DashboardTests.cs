/*
 * Renders the client's dashboards, navs, global panels and view-state loader with bUnit against an
 * in-process StubServer. There is a new server for each test, because xUnit builds a new class
 * instance per test and Dispose stops it. Each test opens a ClientContext for a premium or
 * standard user and the regions granted, renders a component and waits with WaitForAssertion,
 * since loads finish in the background. Scrolling is simulated by calling an InfiniteScroll's
 * callback directly, and ctx.Model is both set to drive the components and read to check them.
 * Counts such as 9 grid cards after one page and 19 after two follow from the server's sample data
 * and page sizes.
 */
using System.Text.Json;
using Bunit;
using BlazorPro.BlazorSize;
using CALDAREN.Client.Components;
using CALDAREN.Client.Interfaces;
using CALDAREN.Client.Nav;
using CALDAREN.Client.Pages;
using CALDAREN.Client.State;
using CALDAREN.Shared.Enums;
using CALDAREN.Shared.Models;
using CALDAREN.Tests.Support;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Sve.Blazor.InfiniteScroll.Components;
using Xunit;
using ViewToggle = CALDAREN.Shared.Enums.ViewToggle;

namespace CALDAREN.Tests.Client;

/// <summary>Jobs 3 to 8, 18 and 24 to 28: the dashboards, their panels and navs, and the view state.</summary>
public class DashboardTests : IDisposable
{
    /// <summary>
    /// Since the server exists only for one test, a test can dispose it partway through without
    /// affecting the others, as the failed-page test does.
    /// </summary>
    private readonly StubServer _server = new();
    public void Dispose() => _server.Dispose();

    private static readonly string[] AllRegions = { "Asia", "Eu", "Usa" };

    // The first calls to the in-process server take a while.
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(15);

    // The dashboards go on loading in the background, so their clicks are awaited (Click() does not
    // wait for an event that queues behind a render).

    /// <summary>Waits until a dashboard has drawn its first page and every load of its panels is done.</summary>
    private static void WaitUntilLoaded<T>(ClientContext ctx, IRenderedComponent<T> cut) where T : IComponent => cut.WaitForAssertion(() =>
    {
        // All seven checks must hold in one pass: the first page with its hero, three most-read
        // cards, search ideas from every site, 25 global commentaries, some unread alerts, and 25
        // cards in both the events and the research tabs.
        Assert.Single(cut.FindAll("main .hero-commentary-card"));
        Assert.Equal(3, cut.FindAll(".most-read-card").Count);
        Assert.Equal(new[] { CaldarenSite.Asia, CaldarenSite.Eu, CaldarenSite.Usa }, ctx.Model.SearchIdeasData.Select(i => i.Site).Distinct().OrderBy(s => s));
        Assert.Equal(25, ctx.Model.GlobalCommentariesData.Count);
        Assert.True(ctx.Model.UnreadAlertCount > 0);
        Assert.Equal(25, cut.FindAll("#events .global-commentaries__event-card").Count);
        Assert.Equal(25, cut.FindAll("#research .global-commentaries__event-card").Count);
    }, Wait);

    /// <summary>
    /// Calls the component's ObservableTargetReached callback through the renderer's dispatcher
    /// with no JavaScript involved; awaiting it waits for the handler's task.
    /// </summary>
    private static Task ScrollToEnd(IRenderedComponent<InfiniteScroll> scroll) =>
        scroll.InvokeAsync(() => scroll.Instance.ObservableTargetReached.InvokeAsync(true));

    [Fact]
    public async Task Dashboard_ShowsHeroGridMostReadAlertsAndSearchData_ThenTheNextPage()
    {
        using var ctx = new ClientContext(_server, StubServer.Premium, AllRegions);

        var cut = ctx.Render<DashboardEu>();

        WaitUntilLoaded(ctx, cut);
        Assert.Equal(9, cut.FindAll(".dashboard__main-content .commentary-card").Count);
        Assert.True(ctx.Model.UnreadAlertCount > 0);
        Assert.Equal(CaldarenSite.Eu, ctx.Model.CaldarenSite);

        // The dashboard can hold more than one InfiniteScroll, so the main list's one is picked by
        // its target id.
        await ScrollToEnd(cut.FindComponents<InfiniteScroll>().Single(s => s.Instance.ObserverTargetId == "observerTarget"));

        // Nine grid cards from the first page plus ten from the second gives 19.
        cut.WaitForAssertion(() => Assert.Equal(19, cut.FindAll(".dashboard__main-content .commentary-card").Count), Wait);
    }

    [Fact]
    public async Task Dashboard_OnAKeptList_TheNextScrollAsksThePageAfterTheKeptOnes()
    {
        using var ctx = new ClientContext(_server, StubServer.Premium, AllRegions);
        var first = ctx.Render<DashboardEu>();
        WaitUntilLoaded(ctx, first);
        await ScrollToEnd(first.FindComponents<InfiniteScroll>().Single(s => s.Instance.ObserverTargetId == "observerTarget"));
        // CurrentPage reaching 2 shows that the second page is stored in the model before the
        // components are disposed.
        first.WaitForAssertion(() => Assert.Equal(2, ctx.Model.StoredDashboardData.Eu.CurrentPage), Wait);
        await ctx.DisposeComponentsAsync();

        // The new dashboard shows the 19 kept cards from the stored list. Its next scroll must
        // fetch page 3, giving 29, rather than fetching page 2 again.
        var again = ctx.Render<DashboardEu>();
        again.WaitForAssertion(() => Assert.Equal(19, again.FindAll(".dashboard__main-content .commentary-card").Count), Wait);
        await ScrollToEnd(again.FindComponents<InfiniteScroll>().Single(s => s.Instance.ObserverTargetId == "observerTarget"));

        again.WaitForAssertion(() => Assert.Equal(29, again.FindAll(".dashboard__main-content .commentary-card").Count), Wait);
        Assert.Equal(3, ctx.Model.StoredDashboardData.Eu.CurrentPage);
    }

    [Fact]
    public async Task Dashboard_AScrollWhileFewFilteredItemsAskForMore_StoresNoPageTwice()
    {
        using var ctx = new ClientContext(_server, StubServer.Premium, AllRegions);
        // Setting Filters before rendering means only SC commentaries count toward the first
        // pages.
        ctx.Model.Filters = new List<IdeaType> { IdeaType.SC };
        var cut = ctx.Render<DashboardEu>();
        // Fewer than ten SC commentaries show while pages remain, so the next page is on its way.
        IRenderedComponent<InfiniteScroll> scroll = null!;
        cut.WaitForAssertion(() =>
        {
            // This holds only while pages remain, so the scroll below arrives while the automatic
            // fetch is under way.
            Assert.InRange(ctx.Model.StoredDashboardData.Eu.CurrentPage, 1, ctx.Model.StoredDashboardData.Eu.TotalPages - 1);
            scroll = cut.FindComponents<InfiniteScroll>().Single(s => s.Instance.ObserverTargetId == "observerTarget");
        }, Wait);
        await ScrollToEnd(scroll);

        // Once every page is in, no CommentaryGuid may appear twice in the stored list.
        cut.WaitForAssertion(() => Assert.Equal(ctx.Model.StoredDashboardData.Eu.TotalPages, ctx.Model.StoredDashboardData.Eu.CurrentPage), Wait);
        var ids = ctx.Model.StoredDashboardData.Eu.Commentaries.Select(c => c.CommentaryGuid).ToList();
        Assert.Equal(ids.Distinct().Count(), ids.Count);
    }

    [Fact]
    public async Task Dashboard_AFailedPage_IsShown_AndNotAskedForAgainUntilTheNextScroll()
    {
        using var ctx = new ClientContext(_server, StubServer.Premium, AllRegions);
        var cut = ctx.Render<ErrorComponent>(p => p.AddChildContent<DashboardEu>());
        WaitUntilLoaded(ctx, cut);
        // Stopping the server after the first load makes every later request fail.
        _server.Dispose();

        // Fewer than ten SC commentaries show, so the next page is asked for, and fails.
        await cut.InvokeAsync(() => ctx.Model.Filters = new List<IdeaType> { IdeaType.SC });

        cut.WaitForAssertion(() => Assert.Contains(cut.FindAll(".error-component__message"), m => m.TextContent.Contains("GetCommentaryData")), Wait);
        // After a second with no scroll there is still exactly one such message, so the failed
        // page was not requested again.
        await Task.Delay(1000);
        Assert.Single(cut.FindAll(".error-component__message"), m => m.TextContent.Contains("GetCommentaryData"));
    }

    [Fact]
    public void Dashboard_OfARegionWithoutAccess_GoesToNoAccess()
    {
        // The standard user here has only Eu, so the Asia dashboard must navigate to /noaccess and
        // render no main element.
        using var ctx = new ClientContext(_server, StubServer.Standard, "Eu");

        var cut = ctx.Render<DashboardAsia>();

        cut.WaitForAssertion(() => Assert.EndsWith("/noaccess", ctx.Navigation.Uri), Wait);
        Assert.Empty(cut.FindAll("main"));
    }

    [Fact]
    public async Task ViewToggle_List_OnASmallScreen_ShowsTheListView()
    {
        using var ctx = new ClientContext(_server, StubServer.Premium, AllRegions);
        var cut = ctx.Render<DashboardUsa>();
        WaitUntilLoaded(ctx, cut);
        var media = cut.FindComponent<MediaQuery>();
        // Reporting a media match of true puts the dashboard in its small-screen layout.
        await media.InvokeAsync(() => media.Instance.OnMediaChanged(true));

        await cut.FindAll(".view-toggle button").Single(b => b.TextContent == "List").ClickAsync(new MouseEventArgs());

        Assert.Equal(ViewToggle.List, ctx.Model.ViewToggle);
        // In list view the first ten commentaries all show as mini cards, with no hero card.
        cut.WaitForAssertion(() => Assert.Equal(10, cut.FindAll(".dashboard__main-content .mini-commentary-card").Count), Wait);
        Assert.Empty(cut.FindAll(".hero-commentary-card"));
        await cut.FindAll(".view-toggle button").Single(b => b.TextContent == "Box").ClickAsync(new MouseEventArgs());
        Assert.Equal(ViewToggle.Box, ctx.Model.ViewToggle);
    }

    [Fact]
    public async Task Filter_ApplyNarrowsCommentariesAndMostRead_ClearThenApplyShowsAllTypes()
    {
        using var ctx = new ClientContext(_server, StubServer.Premium, AllRegions);
        var cut = ctx.Render<DashboardEu>();
        WaitUntilLoaded(ctx, cut);
        // Gives the distinct type tags on the given cards, ignoring the premium tag.
        string[] Types(string cards) => cut.FindAll(cards + " .tags__tag:not(.tags__tag--premium)").Select(t => t.TextContent).Distinct().ToArray();

        await cut.Find("button.filter").ClickAsync(new MouseEventArgs());
        // The filter modal is drawn after the click, so the test waits for its checkbox.
        await cut.WaitForElement("#SsFilter", Wait).ChangeAsync(new ChangeEventArgs { Value = true });
        await cut.FindAll(".modal button").Single(b => b.TextContent == "Apply").ClickAsync(new MouseEventArgs());

        // The filter button shows how many types are applied.
        Assert.Contains("(1)", cut.Find("button.filter").TextContent);
        // Pages are fetched until ten SS commentaries show: the region has exactly ten.
        cut.WaitForAssertion(() =>
        {
            Assert.Equal(9, cut.FindAll(".dashboard__main-content .commentary-card").Count);
            Assert.Equal(new[] { "SS" }, Types(".dashboard__main-content"));
            Assert.Equal(new[] { "SS" }, Types(".most-read-card"));
        }, Wait);

        // A tick changes nothing until Apply; after Clear, the ticked types are the ones applied.
        await cut.Find("button.filter").ClickAsync(new MouseEventArgs());
        // Ticking HC changes nothing in the model before Apply: Filters is still just SS.
        await cut.Find("#HcFilter").ChangeAsync(new ChangeEventArgs { Value = true });
        Assert.Equal(new[] { IdeaType.SS }, ctx.Model.Filters);
        // Clear also unticks HC, so only SC is applied.
        await cut.FindAll(".modal button").Single(b => b.TextContent == "Clear").ClickAsync(new MouseEventArgs());
        await cut.Find("#ScFilter").ChangeAsync(new ChangeEventArgs { Value = true });
        await cut.FindAll(".modal button").Single(b => b.TextContent == "Apply").ClickAsync(new MouseEventArgs());
        Assert.Equal(new[] { IdeaType.SC }, ctx.Model.Filters);

        // Clear and then Apply with nothing ticked applies all four types and drops the count from
        // the button.
        await cut.Find("button.filter").ClickAsync(new MouseEventArgs());
        await cut.FindAll(".modal button").Single(b => b.TextContent == "Clear").ClickAsync(new MouseEventArgs());
        await cut.FindAll(".modal button").Single(b => b.TextContent == "Apply").ClickAsync(new MouseEventArgs());

        Assert.Equal(4, ctx.Model.Filters.Count);
        Assert.DoesNotContain("(", cut.Find("button.filter").TextContent);
        cut.WaitForAssertion(() => Assert.Equal(4, Types(".dashboard__main-content").Length), Wait);
    }

    [Fact]
    public void SiteNav_OpensARegionTheUserHas_ElseTheAdditionalAccessModal()
    {
        using var ctx = new ClientContext(_server, StubServer.Standard, "Eu");
        // Accesses are loaded first, so SiteNav knows this standard user has only Eu.
        ctx.LoadSiteAccesses().GetAwaiter().GetResult();
        var cut = ctx.Render<SiteNav>();

        // USA is not granted, so the additional-access modal opens and the address stays at the
        // root.
        cut.FindAll("button").Single(b => b.TextContent.Trim() == "USA").Click();
        Assert.Contains("Additional access required", cut.Markup);
        Assert.Equal("http://localhost/", ctx.Navigation.Uri);

        cut.FindAll("button").Single(b => b.TextContent.Trim() == "EU").Click();
        Assert.Equal("http://localhost/Eu/dashboard", ctx.Navigation.Uri);
    }

    [Fact]
    public async Task GlobalPanel_PagesEachTab_AndKeepsEachSitesLists()
    {
        using var ctx = new ClientContext(_server, StubServer.Premium, AllRegions);
        await ctx.LoadSiteAccesses();
        // The panel is rendered alone for Usa, and each of its three tabs starts with 25 cards.
        var cut = ctx.Render<GlobalCommentaries>(p => p.Add(g => g.site, "Usa"));
        cut.WaitForAssertion(() =>
        {
            Assert.Equal(25, cut.FindAll("#events .global-commentaries__event-card").Count);
            Assert.Equal(25, cut.FindAll("#research .global-commentaries__event-card").Count);
            Assert.Equal(25, cut.FindAll("#global .global-commentaries__event-card").Count);
        }, Wait);

        // Every tab's InfiniteScroll is triggered once, so each tab asks for its next page.
        foreach (var scroll in cut.FindComponents<InfiniteScroll>()) await ScrollToEnd(scroll);

        cut.WaitForAssertion(() =>
        {
            Assert.True(ctx.Model.StoredEventsData.Usa.EventsData.Count > 25);
            Assert.True(ctx.Model.StoredResearchData.Usa.ResearchData.Count > 25);
            // Events and research grow past 25, while global commentaries reach exactly 50, two
            // pages of 25.
            Assert.Equal(50, ctx.Model.GlobalCommentariesData.Count);
        }, Wait);
        // Lists are kept per site, so scrolling on Usa leaves Eu's events empty.
        Assert.Empty(ctx.Model.StoredEventsData.Eu.EventsData);
        var kept = ctx.Model.StoredEventsData.Usa.EventsData;

        // A second panel reuses the same list instance and draws all of it on its first render.
        var again = ctx.Render<GlobalCommentaries>(p => p.Add(g => g.site, "Usa"));

        Assert.Same(kept, ctx.Model.StoredEventsData.Usa.EventsData);
        Assert.Equal(kept.Count, again.FindAll("#events .global-commentaries__event-card").Count);
    }

    [Fact]
    public async Task GlobalPage_ShowsGlobalCommentaries_PageByPage()
    {
        using var ctx = new ClientContext(_server, StubServer.Premium, AllRegions);
        var cut = ctx.Render<Global>();
        // The global page first shows 20 cards. After one scroll there must be 40 distinct links,
        // so no card repeats.
        cut.WaitForAssertion(() => Assert.Equal(20, cut.FindAll("main .global-commentary-card").Count), Wait);

        await ScrollToEnd(cut.FindComponent<InfiniteScroll>());

        cut.WaitForAssertion(() =>
        {
            var links = cut.FindAll("main .global-commentary-card a").Select(a => a.GetAttribute("href")).ToList();
            Assert.Equal(40, links.Distinct().Count());
        }, Wait);
    }

    [Fact]
    public void AlertCount_ShowsTheUnreadCount_InTheSiteNavAndTheBottomNav()
    {
        using var ctx = new ClientContext(_server, StubServer.Premium, AllRegions);
        var siteNav = ctx.Render<SiteNav>();
        var bottomNav = ctx.Render<BottomNav>();
        // Before any count is set, the bottom nav shows no badge.
        Assert.Empty(bottomNav.FindAll(".alert-count"));

        // The count is set on the dispatcher, and both navs must redraw with it, since each
        // follows the shared model.
        siteNav.InvokeAsync(() => ctx.Model.UnreadAlertCount = 7);

        siteNav.WaitForAssertion(() => Assert.Equal("7", siteNav.Find(".alert-count").TextContent), Wait);
        bottomNav.WaitForAssertion(() => Assert.Equal("7", bottomNav.Find(".alert-count").TextContent), Wait);
    }

    [Fact]
    public void StoredViewState_BringsBackSiteViewAndCaches_ResetsFiltersAndArchivedToggles()
    {
        using var ctx = new ClientContext(_server, StubServer.Premium, AllRegions);
        // The stored state has a Usa site, list view, the MA archived toggle on, a single MA
        // filter and one cached commentary.
        var stored = new AppViewState { CaldarenSite = CaldarenSite.Usa, ViewToggle = ViewToggle.List, ShowMAArchived = true, Filters = new() { IdeaType.MA } };
        stored.StoredDashboardData.Usa.Commentaries.Add(new Commentary { Title = "Kept across the reload" });
        // bUnit's JS interop returns this JSON for the load call made with the key AppViewState.
        ctx.JSInterop.Setup<string>("stateManager.load", "AppViewState").SetResult(JsonSerializer.Serialize(stored));

        var cut = ctx.Render<StorageHelper>(p => p.AddChildContent("<p>app</p>"));

        cut.WaitForAssertion(() => Assert.Contains("app", cut.Markup), Wait);
        Assert.Equal(CaldarenSite.Usa, ctx.Model.CaldarenSite);
        Assert.Equal(ViewToggle.List, ctx.Model.ViewToggle);
        Assert.Equal("Kept across the reload", ctx.Model.StoredDashboardData.Usa.Commentaries.Single().Title);
        // Site, view and cached commentaries come back, but Filters returns to all four types and
        // the MA archived toggle to false.
        Assert.Equal(4, ctx.Model.Filters.Count);
        Assert.False(ctx.Model.ShowMAArchived);

        // Changing the view saves the state: the second argument of the last stateManager.save
        // call is JSON holding Box.
        cut.InvokeAsync(() => ctx.Model.ViewToggle = ViewToggle.Box);
        var saved = ctx.JSInterop.Invocations["stateManager.save"].Last().Arguments[1] as string;
        Assert.Equal(ViewToggle.Box, JsonSerializer.Deserialize<AppViewState>(saved).ViewToggle);
    }

    [Fact]
    public async Task SigningInOnASecondBrowser_SignsTheFirstOutAtItsNextDataLoad()
    {
        using var first = new ClientContext(_server, StubServer.Premium, AllRegions);
        using var second = new ClientContext(_server, StubServer.Premium, AllRegions);
        // Both contexts sign in as the same premium user; the second call to SetActiveUserDevice
        // makes the first device stale.
        first.Model.ActiveUserDevice = await first.Get<ISecurity>().SetActiveUserDevice();
        await first.LoadSiteAccesses();
        second.Model.ActiveUserDevice = await second.Get<ISecurity>().SetActiveUserDevice();

        // The first browser's next data load sends it to logout, while the second still loads its
        // dashboard.
        first.Render<DashboardEu>().WaitForAssertion(() => Assert.EndsWith("/authentication/logout", first.Navigation.Uri), Wait);

        var stillIn = second.Render<DashboardEu>();
        stillIn.WaitForAssertion(() => Assert.Single(stillIn.FindAll(".hero-commentary-card")), Wait);
    }

    [Fact]
    public void AFailingServiceCall_ShowsItsMessageInTheErrorComponent()
    {
        // A standard user with only Eu gets a 403 for the Asia panel, shown in the error title.
        using var ctx = new ClientContext(_server, StubServer.Standard, "Eu");

        var cut = ctx.Render<ErrorComponent>(p => p.AddChildContent<GlobalCommentaries>(g => g.Add(c => c.site, "Asia")));

        cut.WaitForAssertion(() => Assert.Contains(cut.FindAll(".error-component__title"), t => t.TextContent.Contains("403")), Wait);
    }

    [Fact]
    public void BottomNav_LinksTheIdeasModalAndTheMoreModal()
    {
        using var ctx = new ClientContext(_server, StubServer.Premium, AllRegions);
        ctx.Model.CaldarenSite = CaldarenSite.Eu;
        var cut = ctx.Render<BottomNav>();
        // The bottom nav links follow the site in ctx.Model, which is Eu here.
        Assert.Equal(new[] { "/Eu/dashboard", "/favourites", "/global" }, cut.FindAll("nav > a").Select(a => a.GetAttribute("href")));

        cut.FindAll("nav button").Single(b => b.TextContent.Contains("Ideas")).Click();
        // The ideas modal has six links, two each for MA and SS. Picking archived Special
        // Situations sets ShowSSArchived and closes the modal.
        Assert.Equal(new[] { "/Eu/ma", "/Eu/ma", "/Eu/hc", "/Eu/ss", "/Eu/ss", "/Eu/sc" }, cut.FindAll(".modal a").Select(a => a.GetAttribute("href")));
        cut.FindAll(".modal a").Single(a => a.TextContent.EndsWith("Special Situations (Archived)")).Click();
        Assert.True(ctx.Model.ShowSSArchived);
        Assert.Empty(cut.FindAll(".modal"));

        cut.FindAll("nav button").Single(b => b.TextContent.Contains("More")).Click();
        Assert.Equal(new[] { "/alerts", "/myaccount", "https://region-two.example/layoutimages/EU_Disclaimer.pdf" }, cut.FindAll(".modal a").Select(a => a.GetAttribute("href")));
        // Sign out in the More modal navigates to the logout page.
        cut.FindAll(".modal button").Single(b => b.TextContent == "Sign out").Click();
        cut.WaitForAssertion(() => Assert.EndsWith("/authentication/logout", ctx.Navigation.Uri), Wait);
    }

    [Fact]
    public void Disclaimer_LinksTheRegionsPdf()
    {
        using var ctx = new ClientContext(_server, StubServer.Premium, AllRegions);

        var cut = ctx.Render<Disclaimer>(p => p.Add(d => d.site, "Asia"));

        Assert.Equal("https://site-one.example/layoutimages/Asia_Disclaimer.pdf", cut.Find("a").GetAttribute("href"));
        // Re-rendering with a new site parameter switches the link to that region's PDF.
        cut.Render(p => p.Add(d => d.site, "Usa"));
        Assert.EndsWith("US_Disclaimer.pdf", cut.Find("a").GetAttribute("href"));
    }
}
