/*
 * Shows an idea's timetable of events, loaded page by page from the events service, with a
 * load-more button while more events remain. The first page is fetched during initialization,
 * where the component also records on the shared Model that an Events navigation button applies.
 * Later pages are appended to _events through LoadMore, and totalCount from the first response
 * decides when the button goes away. Nothing is rendered until at least one event has loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using CALDAREN.Client.Interfaces;
using CALDAREN.Client.State;
using CALDAREN.Shared.Enums;
using CALDAREN.Shared.Models;

namespace CALDAREN.Client.Components;

public class Events : ViewModelBase
{
    [Parameter]
    public string IdeaGuid { get; set; }
    [Parameter]
    public int NoOfEvents { get; set; }
    [Parameter]
    public string EventGuid { get; set; }

    [Inject]
    private IJSRuntime jsRuntime { get; set; }

    [Inject]
    private IEvents _eventsService { get; set; }

    [CascadingParameter(Name = "ErrorComponent")]
    protected IErrorComponent ErrorComponent { get; set; }

    /// <summary>
    /// Passed to LoadMoreBtn as IsLoading, and true only while LoadMore's request runs.
    /// </summary>
    public bool IsEventsLoading = false;
    /// <summary>
    /// Number of the page last requested, counting from 1; LoadMore moves it forward.
    /// </summary>
    private int pageCount = 1;
    /// <summary>
    /// Page size. It is replaced by NoOfEvents when that is positive and is used for every later
    /// page as well.
    /// </summary>
    private int numberOfEvents = 35;
    /// <summary>
    /// Taken from the first response only; later pages do not refresh it.
    /// </summary>
    private int totalCount;
    private PagedResult<IdeaEvent> events { get; set; }
    /// <summary>
    /// Every event loaded so far, in page order. The events property holds just the last response.
    /// </summary>
    private List<IdeaEvent> _events { get; set; }
    private List<IdeaNavBtns> _ideaNavBtns;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (_events == null || _events.Count == 0)
        {
            return;
        }

        builder.AddContent(0, "  ");
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "events");
        builder.AddMarkupContent(3, "\r\n    \r\n\r\n    ");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "events__panel caldaren-summary-row-block");
        builder.AddMarkupContent(6, "\r\n            ");
        builder.AddMarkupContent(7, "<h4 id=\"events\">Timetable</h4>\r\n");
        foreach (var ideaEvent in _events)
        {
            builder.AddContent(8, "        ");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "id", ideaEvent.IdeaEventGuid);
            builder.AddAttribute(11, "class", "caldaren-summary-row row events-row ");
            builder.AddMarkupContent(12, "\r\n          ");
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", " col events__title truncate-overflow-3-lines");
            builder.AddContent(15, ideaEvent.Title);
            builder.CloseElement();
            builder.AddMarkupContent(16, "\r\n          ");
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "col events__date-remaining");
            // Formatted with the current culture as a two-digit day, an abbreviated month name and
            // a four-digit year.
            builder.AddContent(19, ideaEvent.Date.ToString("dd MMM yyyy"));
            builder.CloseElement();
            builder.AddMarkupContent(20, "\r\n        ");
            builder.CloseElement();
            builder.AddMarkupContent(21, "\r\n");
        }
        builder.AddMarkupContent(22, "\r\n");
        // Example: with 80 events and a page size of 35, the list holds 35, then 70, then 80
        // events. The button goes away after the third page.
        if (_events.Count < totalCount)
        {
            builder.AddContent(23, "        ");
            builder.OpenComponent<LoadMoreBtn>(24);
            // LoadMore is async void, so this callback finishes at LoadMore's first await. The
            // re-render that follows shows the loading state, and LoadMore calls StateHasChanged
            // itself once the page arrives.
            builder.AddAttribute(25, "OnClickCallback", EventCallback.Factory.Create(this, LoadMore));
            builder.AddAttribute(26, "IsLoading", IsEventsLoading);
            builder.CloseComponent();
            builder.AddMarkupContent(27, "\r\n");
        }
        builder.AddMarkupContent(28, "\r\n    ");
        builder.CloseElement();
        builder.AddMarkupContent(29, "\r\n  ");
        builder.CloseElement();
        builder.AddMarkupContent(30, "\r\n");
    }

    protected override async Task OnInitializedAsync()
    {
        // Events is added to this list, and the last line merges it back into Model with Union,
        // which drops duplicates.
        _ideaNavBtns = Model.IdeaNavBtns;
        pageCount = 1;
        try
        {
            if (NoOfEvents > 0)
            {
                numberOfEvents = NoOfEvents;
            }
            // Always asks for page 1 with the chosen page size, whatever pageCount held before.
            events = await _eventsService.GetEventsForIdeaPaged(Model.CaldarenSite, IdeaGuid, 1, numberOfEvents);
            _events = events.Results.ToList();
            totalCount = events.TotalCount;
            if (_events != null && _events.Count > 0)
            {
                _ideaNavBtns.Add(IdeaNavBtns.Events);
            }
            if (NoOfEvents > 0)
            {
                // A positive NoOfEvents also means the page was opened for one event, so the view
                // scrolls to EventGuid, once the rows are rendered. The call is not awaited.
                StateHasChanged();
                _ = jsRuntime.InvokeVoidAsync("scrollPageToId", EventGuid);
            }
        }
        catch (Exception ex)
        {
            ErrorComponent.ShowError(ex.Message, ex.StackTrace);
        }
        // Sits outside the try, so it runs after a failure too.
        Model.IdeaNavBtns = Model.IdeaNavBtns.Union(_ideaNavBtns.ToList()).ToList();
    }
    private async void LoadMore()
    {
        // The page number advances before the request and is rolled back on failure, so the next
        // click asks for the failed page again.
        pageCount += 1;
        IsEventsLoading = true;
        try
        {
            events = await _eventsService.GetEventsForIdeaPaged(Model.CaldarenSite, IdeaGuid, pageCount, numberOfEvents);
            // New results are appended after those already shown.
            _events.AddRange(events.Results.ToList());
        }
        catch (Exception ex)
        {
            pageCount -= 1;
            ErrorComponent.ShowError(ex.Message, ex.StackTrace);
        }
        IsEventsLoading = false;
        StateHasChanged();
    }
    private string EventDate(IdeaEvent ideEvent)
    {
        string eventDate = "";
        if (string.IsNullOrEmpty(ideEvent.EventContext) || ideEvent.EventContext == "Date")
        {
            eventDate = ideEvent.Date.ToString("dd MMM yyyy");
        }
        else
        {
            eventDate = ideEvent.EventContext + " " + ideEvent.Date.ToString("MMM yyyy");
        }
        return eventDate;
    }

    private string DaysRemaining(DateTime date)
    {
        var dateNow = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
        string remaining = "days";
        double days = 0;
        try
        {
            days = (date - DateTime.Now).TotalDays;
            if (days >= 0 && days <= 1)
            {
                days = 1;
            }
            if (days == 1 || days == -1)
            {
                remaining = "day";
            }
            days = Math.Ceiling(days);
            if (date == dateNow)
            {
                remaining = "today";
            }
            else
            {
                remaining = days.ToString() + " " + remaining;
            }
        }
        catch
        {
            remaining = "";
        }
        return remaining;
    }
}
