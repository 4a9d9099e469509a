/*
 * Tests the MA, HC, SS and SC tables against the same service lists the tables load, which are
 * fetched first as expected values. Open builds a premium context with every region and Eu as the
 * current region. Rows reads each row's idea guid from the last segment of its first link, in
 * screen order. The sort checks compare that order exactly, while the archive and filter checks
 * sort both guid lists because only the set of rows matters. One StubServer is shared through the
 * class fixture.
 */
using Bunit;
using CALDAREN.Client.Components;
using CALDAREN.Client.Interfaces;
using CALDAREN.Client.Pages;
using CALDAREN.Shared.Enums;
using CALDAREN.Shared.Models;
using CALDAREN.Tests.Support;
using Microsoft.AspNetCore.Components;
using Xunit;

namespace CALDAREN.Tests.Client;

/// <summary>Jobs 13 to 15: the MA, HC, SS and SC tables.</summary>
public class TablesTests : IClassFixture<StubServer>
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(15);
    private readonly StubServer _server;
    public TablesTests(StubServer server) => _server = server;

    /// <summary>
    /// The caller owns the returned context and disposes it with using.
    /// </summary>
    private async Task<ClientContext> Open()
    {
        var ctx = new ClientContext(_server, StubServer.Premium, "Asia", "Eu", "Usa");
        await ctx.LoadSiteAccesses();
        ctx.Model.CaldarenSite = CaldarenSite.Eu;
        return ctx;
    }

    /// <summary>The idea guids of the rows, in their order on screen.</summary>
    private static List<Guid> Rows<T>(IRenderedComponent<T> cut, string rowClass) where T : IComponent =>
        cut.FindAll($"tr.{rowClass}").Select(tr => Guid.Parse(tr.QuerySelector("a")!.GetAttribute("href")!.Split('/').Last())).ToList();

    /// <summary>
    /// Clicks the first header whose text contains the given text, so that text has to pick out the
    /// intended column.
    /// </summary>
    private static Task ClickHeader<T>(IRenderedComponent<T> cut, string text) where T : IComponent =>
        cut.FindAll("th").First(th => th.TextContent.Contains(text)).ClickAsync(new());

    [Fact]
    public async Task MaTable_ShowsRows_SortsByAColumnAndAgainFlips_ShowsArchived_AndFilters()
    {
        using var ctx = await Open();
        var current = await ctx.Get<IMergerArbitrage>().GetMergerArbitrages(CaldarenSite.Eu, false);
        var archived = await ctx.Get<IMergerArbitrage>().GetMergerArbitrages(CaldarenSite.Eu, true);
        var cut = ctx.Render<MaTable>(p => p.Add(t => t.site, "Eu"));
        cut.WaitForAssertion(() => Assert.Equal(current.Count, Rows(cut, "ma-table__line-item").Count), Wait);

        // The first click sorts by gross spread in ascending order.
        await ClickHeader(cut, "Spread");
        Assert.Equal(current.OrderBy(m => m.GrossSpread).Select(m => m.Guid), Rows(cut, "ma-table__line-item"));
        // A second click on the same header reverses the order.
        await ClickHeader(cut, "Spread");
        Assert.Equal(current.OrderByDescending(m => m.GrossSpread).Select(m => m.Guid), Rows(cut, "ma-table__line-item"));

        // Turning the toggle on replaces the current rows with the archived ones.
        await cut.InvokeAsync(() => cut.FindComponent<ToggleSwitch>().Instance.OnChangeCallback.InvokeAsync(true));
        cut.WaitForAssertion(() => Assert.Equal(archived.Select(m => m.Guid).OrderBy(g => g), Rows(cut, "ma-table__line-item").OrderBy(g => g)), Wait);

        // The country comes from an archived row, so the filter keeps at least one row, and the
        // filter must offer that country.
        var country = archived.First().CountryOfListing;
        var filter = cut.FindComponents<TableFilter>().First().Instance;
        Assert.Contains(country, filter.FilterableItems.Countries);
        // Filtering on that one country must leave exactly the archived rows listed there, so the
        // filter works on the archived view.
        await cut.InvokeAsync(() => filter.OnClickCallback.InvokeAsync(new TableFilters { Countries = { country } }));
        Assert.Equal(archived.Where(m => m.CountryOfListing == country).Select(m => m.Guid).OrderBy(g => g), Rows(cut, "ma-table__line-item").OrderBy(g => g));
    }

    [Fact]
    public async Task HcTable_ShowsRows_AndSorts()
    {
        using var ctx = await Open();
        var rows = await ctx.Get<IHoldingCompanies>().GetHoldingCompanies(CaldarenSite.Eu);
        var cut = ctx.Render<HcTable>(p => p.Add(t => t.site, "Eu"));
        cut.WaitForAssertion(() => Assert.Equal(rows!.Count, Rows(cut, "hc-table__line-item").Count), Wait);

        await ClickHeader(cut, "Discount");
        // The discount header sorts by DiscountToNav in ascending order.
        Assert.Equal(rows!.OrderBy(h => h.DiscountToNav).Select(h => h.Guid), Rows(cut, "hc-table__line-item"));
    }

    [Fact]
    public async Task SsTable_ShowsCurrentThenArchivedRows_AndScTableItsRows()
    {
        using var ctx = await Open();
        var current = await ctx.Get<ISsScService>().GetSSIdeas(CaldarenSite.Eu, false);
        var archived = await ctx.Get<ISsScService>().GetSSIdeas(CaldarenSite.Eu, true);
        var shareClasses = await ctx.Get<ISsScService>().GetSCIdeas(CaldarenSite.Eu);

        var ss = ctx.Render<SsTable>(p => p.Add(t => t.site, "Eu"));
        ss.WaitForAssertion(() => Assert.Equal(current.Select(s => s.IdeaGuid).OrderBy(g => g), Rows(ss, "ss-table__line-item").OrderBy(g => g)), Wait);
        // The SS toggle swaps the current ideas for the archived ones.
        await ss.InvokeAsync(() => ss.FindComponent<ToggleSwitch>().Instance.OnChangeCallback.InvokeAsync(true));
        ss.WaitForAssertion(() => Assert.Equal(archived.Select(s => s.IdeaGuid).OrderBy(g => g), Rows(ss, "ss-table__line-item").OrderBy(g => g)), Wait);

        // The SC table has no toggle and lists its share class ideas at once.
        var sc = ctx.Render<ScTable>(p => p.Add(t => t.site, "Eu"));
        sc.WaitForAssertion(() => Assert.Equal(shareClasses.Select(s => s.IdeaGuid).OrderBy(g => g), Rows(sc, "sc-table__line-item").OrderBy(g => g)), Wait);
    }
}
