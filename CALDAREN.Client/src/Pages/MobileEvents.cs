/*
 * Shows a site's events as an infinitely scrolling list of cards, fetched a page at a time from
 * the events service. OnInitializedAsync loads page 1. LoadMoreEvents then loads each later page
 * when the scroll sentinel is reached. Both append into the shared _events list and record the
 * latest result in _eventsPaged. While _eventsPaged is still null, BuildRenderTree draws skeleton
 * placeholders instead of cards.
 */
namespace CALDAREN.Client.Pages
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Threading.Tasks;
  using Microsoft.AspNetCore.Authorization;
  using Microsoft.AspNetCore.Components;
  using Microsoft.AspNetCore.Components.Rendering;
  using Microsoft.AspNetCore.Components.Web;
  using Sve.Blazor.InfiniteScroll.Components;
  using CALDAREN.Client.Components;
  using CALDAREN.Client.Interfaces;
  using CALDAREN.Client.Nav;
  using CALDAREN.Client.State;
  using CALDAREN.Shared.Models;

  [Authorize]
  [Route("/mobileevents")]
  public class MobileEvents : ViewModelBase
  {
    [CascadingParameter(Name = "ErrorComponent")]
    protected IErrorComponent ErrorComponent { get; set; }

    [Inject]
    private IEvents _eventsService { get; set; }

    /// <summary>
    /// Page size for every request; before the first page arrives it also sets how many skeletons
    /// are drawn (20).
    /// </summary>
    private int ITEMS_PER_PAGE = 20;
    /// <summary>
    /// Latest page result, null until a fetch succeeds; becoming non-null is what swaps the
    /// skeletons for real cards.
    /// </summary>
    private PagedResult<IdeaEvent> _eventsPaged;

    private List<IdeaEvent> _events = new List<IdeaEvent>();
    /// <summary>
    /// Number of the last page requested. It starts at 1 because OnInitializedAsync fetches page 1,
    /// so the first scroll asks for page 2.
    /// </summary>
    private int pageCount = 1;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
      builder.OpenComponent<Header>(0);
      builder.AddAttribute(1, "ChildContent", (RenderFragment)(headerBuilder =>
      {
        headerBuilder.OpenComponent<PageNav>(2);
        headerBuilder.AddAttribute(3, "isMobileEventsPage", true);
        headerBuilder.AddAttribute(4, "showFilter", false);
        headerBuilder.AddAttribute(5, "showViewToggle", false);
        headerBuilder.AddAttribute(6, "NavTitle", (RenderFragment)(titleBuilder =>
          titleBuilder.AddMarkupContent(7, "<span class=\"d-lg-none ml-1\">Events</span>")));
        headerBuilder.AddAttribute(8, "Icon", (RenderFragment)(iconBuilder =>
          iconBuilder.AddMarkupContent(9,
            "<svg class=\"d-lg-none\" style=\"width: 22px; height: 22px; margin: 0 1rem;\">" +
            "<use xlink:href=\"Assets/calendar.svg#calendar\"></use></svg>")));
        headerBuilder.CloseComponent();
      }));
      builder.CloseComponent();

      builder.AddMarkupContent(10, "<div class=\"mobile-events__nav-margin\"></div>");

      builder.OpenElement(11, "main");
      builder.AddAttribute(12, "class", "events");
      // Desktop heading, visible only from the lg breakpoint up, mirroring the nav title and icon
      // that show only below it.
      builder.AddMarkupContent(13,
        "<div><svg class=\"d-none d-lg-inline-block\" style=\"width: 22px; height: 22px; margin: 0 1rem 7px 1.5rem;\">" +
        "<use xlink:href=\"Assets/calendar.svg#calendar\"></use></svg>" +
        "<h4 class=\"d-none d-lg-inline-block\">Events</h4></div>");

      builder.OpenComponent<InfiniteScroll>(14);
      builder.AddAttribute(15, "ObserverTargetId", "observerTarget");
      // The bool the scroll component passes is dropped, since LoadMoreEvents takes no arguments.
      builder.AddAttribute(16, "ObservableTargetReached",
        EventCallback.Factory.Create<bool>(this, LoadMoreEvents));
      builder.AddAttribute(17, "ChildContent", (RenderFragment)(contentBuilder =>
      {
        contentBuilder.OpenElement(18, "div");
        contentBuilder.AddAttribute(19, "class", "dashboard__main-content row m-0 p-0");

        // Placeholders only until a page has arrived; a site without events shows none.
        if (_eventsPaged == null)
        {
          // The loop reuses sequence numbers 20–22 for every placeholder, as the renderer expects
          // fixed numbers per source position.
          for (int index = 0; index < ITEMS_PER_PAGE; index++)
          {
            contentBuilder.OpenElement(20, "div");
            contentBuilder.AddAttribute(21, "class", "col-12 m-0 p-0");
            contentBuilder.OpenComponent<MiniCommentaryCardSkeleton>(22);
            contentBuilder.CloseComponent();
            contentBuilder.CloseElement();
          }
        }
        else
        {
          foreach (var ideaEvent in _events)
          {
            contentBuilder.OpenElement(23, "div");
            contentBuilder.AddAttribute(24, "class", "col-12 m-0 p-0");
            contentBuilder.OpenComponent<EventsMiniCard>(25);
            contentBuilder.AddAttribute(26, "events", ideaEvent);
            contentBuilder.AddAttribute(27, "site", ideaEvent.Site.ToString());
            contentBuilder.CloseComponent();
            contentBuilder.CloseElement();
          }
        }

        // Sentinel kept after the last card; its id matches ObserverTargetId, so scrolling it into
        // view triggers LoadMoreEvents.
        contentBuilder.AddMarkupContent(28, "<div id=\"observerTarget\"></div>");
        contentBuilder.CloseElement();
      }));
      builder.CloseComponent();

      builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
      try
      {
        _eventsPaged = await _eventsService.GetDashboardEventsPaged(
          Model.CaldarenSite,
          1,
          this.ITEMS_PER_PAGE);

        // Inserted ahead of any page that a scroll has already added.
        _events.InsertRange(0, _eventsPaged.Results);
      }
      catch (System.Exception e)
      {
        // On failure _eventsPaged stays null, so the skeletons remain until a later scroll
        // succeeds.
        ErrorComponent.ShowError(e.Message, e.StackTrace);
      }
    }

    protected async Task LoadMoreEvents()
    {
      // Incremented before the request, so the call asks for the next page: after page 1, this
      // requests page 2.
      this.pageCount++;

      try
      {
        _eventsPaged = await _eventsService.GetDashboardEventsPaged(
          Model.CaldarenSite,
          pageCount,
          ITEMS_PER_PAGE);

        _events.AddRange(_eventsPaged.Results.ToList());
      }
      catch (System.Exception e)
      {
        // Rolled back so the next trigger retries the same page: a failed page 3 returns pageCount
        // to 2, and the next scroll asks for 3 again.
        pageCount--;
        ErrorComponent.ShowError(e.Message, e.StackTrace);
      }
    }
  }
}
