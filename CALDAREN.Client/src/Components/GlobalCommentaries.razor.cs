/*
 * Renders a three-tab panel of global commentaries, events and research for the site named by the
 * site parameter. Each tab is an infinitely scrolling list of cards that shows placeholder
 * skeletons until its list has items. Lists and their last-updated times live on Model. On
 * initialisation each feed either reuses a list younger than ten minutes, resuming paging from the
 * stored count, or fetches page one. Scrolling a list's bottom marker into view calls the matching
 * fetch method, which requests the next page of 25, stores it on Model and reassigns the Model
 * property so the pane re-renders. Global cards go through an access check that opens a modal
 * instead of navigating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CALDAREN.Client.Interfaces;
using CALDAREN.Client.State;
using System.Net.Http.Json;
using CALDAREN.Shared.Enums;
using CALDAREN.Shared.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Sve.Blazor.InfiniteScroll.Components;

namespace CALDAREN.Client.Components
{
    /// <summary>
    /// Reads and writes the lists it shows, their timestamps and the active site through Model,
    /// inherited from ViewModelBase, so a later instance of this component can pick up where an
    /// earlier one stopped.
    /// </summary>
    public class GlobalCommentaries : ViewModelBase
    {
        /// <summary>
        /// _ideaService supplies research, _commentaryService global commentaries and
        /// _eventsService events; navManager is used only when a global commentary is clicked.
        /// </summary>
        [Inject] private IIdeaService _ideaService { get; set; }
        [Inject] private NavigationManager navManager { get; set; }
        [Inject] private ICommentary _commentaryService { get; set; }
        [Inject] private IEvents _eventsService { get; set; }

        /// <summary>
        /// Page size for all three feeds; ContinueAfter divides stored counts by it, so it must
        /// match the size the stored pages were fetched with.
        /// </summary>
        readonly int ITEMS_PER_PAGE = 25;

        /// <summary>
        /// Paging state for the global feed: the page to request next, a flag that turns away a
        /// second request while one is in flight, and whether unread pages remain. It starts at
        /// page one with more assumed available.
        /// </summary>
        int globalCommentariesPageCount = 1;
        bool isGlobalCommentaryDataLoading;
        bool isMoreGlobalDataAvailable = true;

        /// <summary>
        /// Same three-part paging state for the events feed of currentSite.
        /// </summary>
        int eventsPageCount = 1;
        bool isEventsDataLoading;
        bool isMoreEventsDataAvailable = true;

        /// <summary>
        /// Same three-part paging state for the research feed of currentSite.
        /// </summary>
        int researchPageCount = 1;
        bool isResearchDataLoading;
        bool isMoreResearchDataAvailable = true;

        /// <summary>
        /// Holds the most recent global page; on page one this list object becomes
        /// Model.GlobalCommentariesData itself, and later pages are appended from it.
        /// </summary>
        List<GlobalCommentary> _globalCommentaries = new List<GlobalCommentary>();
        /// <summary>
        /// Must be the exact name of a CaldarenSite member: it is parsed with Enum.Parse and
        /// compared against the member names when rendering.
        /// </summary>
        [Parameter] public string site { get; set; }

        /// <summary>
        /// Parsed from site once in OnInitializedAsync and used by every fetch, while the render
        /// branches compare the site string itself.
        /// </summary>
        CaldarenSite currentSite;

        /// <summary>
        /// Filled by the component reference capture in BuildRenderTree, so it is usable only after
        /// a render, which is when the global cards that open it exist.
        /// </summary>
        Modal noAccessModal { get; set; }
        /// <summary>
        /// Last paged responses from each service; their CurrentPage and TotalPages set the next
        /// page number and the more-available flags.
        /// </summary>
        PagedResult<IdeaEvent>? _eventsPaged;
        List<IdeaEvent> _events;
        PagedResult<GlobalCommentary>? _globalCommentariesPaged;
        PagedResult<IdeaResource>? _researchPaged;
        List<IdeaResource>? _research;

        /// <summary>
        /// The three fetch methods report caught exceptions here with message and stack trace
        /// instead of letting them escape.
        /// </summary>
        [CascadingParameter(Name = "ErrorComponent")]
        protected IErrorComponent ErrorComponent { get; set; }

        /// <summary>
        /// Static Bootstrap tab strip. The anchors' href values must match the pane ids global,
        /// events and research, and the active Events tab here pairs with the show active classes
        /// on the Events pane.
        /// </summary>
        private const string TabsMarkup =
            "<ul class=\"nav nav-tabs nav-fill\" id=\"myTab\" role=\"tablist\">\r\n" +
            "    <li class=\"nav-item\">\r\n" +
            "      <a class=\"nav-link\" id=\"global-tab\" data-toggle=\"tab\" href=\"#global\" role=\"tab\" aria-controls=\"global\" aria-selected=\"false\">Global</a>\r\n" +
            "    </li>\r\n" +
            "    <li class=\"nav-item\">\r\n" +
            "      <a class=\"nav-link active\" id=\"events-tab\" data-toggle=\"tab\" href=\"#events\" role=\"tab\" aria-controls=\"events\" aria-selected=\"true\">Events</a>\r\n" +
            "    </li>\r\n" +
            "    <li class=\"nav-item\">\r\n" +
            "      <a class=\"nav-link\" id=\"research-tab\" data-toggle=\"tab\" href=\"#research\" role=\"tab\" aria-controls=\"research\" aria-selected=\"false\">Research</a>\r\n" +
            "    </li>\r\n" +
            "  </ul>";

        private const string ArrowMarkup =
            "<img class=\"float-right ml-2 mt-2\" src=\"Assets/small_arrow_right_green.svg\" alt=\"small arrow svg\">";

        /// <summary>
        /// Shown under a list while its more-available flag is set, just above the bottom marker.
        /// </summary>
        private const string LoadingMarkup =
            "<div class=\"text-center align-self-center\">\r\n" +
            "  <img class src=\"Assets/loading_bars_white.gif\" alt=\"loading\">\r\n" +
            "</div>";

        /// <summary>
        /// Sequence numbers are fixed per source position so Blazor's diff can match elements
        /// between renders. Each helper receives one number and opens a region, which lets it
        /// restart its own numbering at zero.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // Bootstrap's d-none d-lg-block hides the whole panel below the large breakpoint.
            builder.AddAttribute(1, "class", "global-commentaries d-none d-lg-block");
            builder.AddMarkupContent(2, TabsMarkup);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "global-commentaries__panes tab-content");
            builder.AddAttribute(5, "id", "myTabContent");

            // Global pane
            builder.OpenElement(6, "div");
            // All three panes are rendered every time; switching between them is done in the
            // browser by the Bootstrap tab script, not by component state.
            builder.AddAttribute(7, "class", "global-commentaries__global-pane tab-pane fade");
            builder.AddAttribute(8, "id", "global");
            builder.AddAttribute(9, "role", "tabpanel");
            builder.AddAttribute(10, "aria-labelledby", "global-tab");
            // The global list does not depend on site, so it needs no branch.
            AddGlobalPane(builder, 11);
            builder.CloseElement();

            // Events pane
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "global-commentaries__events-pane tab-pane fade show active");
            builder.AddAttribute(14, "id", "events");
            builder.AddAttribute(15, "role", "tabpanel");
            builder.AddAttribute(16, "aria-labelledby", "events-tab");
            // Compares the raw site string with each member name; any other value leaves the pane
            // empty. Each branch has its own sequence number, so changing branch replaces the
            // subtree instead of diffing one site's list against another's.
            if (site == CaldarenSite.Asia.ToString())
            {
                // Asia's bottom marker has its own id, while Eu and Usa share one; only one branch
                // renders, so the id stays unique in the page.
                AddEventsPane(builder, 17, () => Model.StoredEventsData.Asia, "bottomOfAsiaEventsList");
            }
            else if (site == CaldarenSite.Eu.ToString())
            {
                AddEventsPane(builder, 18, () => Model.StoredEventsData.Eu, "bottomOfEventsList");
            }
            else if (site == CaldarenSite.Usa.ToString())
            {
                AddEventsPane(builder, 19, () => Model.StoredEventsData.Usa, "bottomOfEventsList");
            }
            builder.CloseElement();

            // Research pane
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "global-commentaries__research-pane tab-pane fade");
            builder.AddAttribute(22, "id", "research");
            builder.AddAttribute(23, "role", "tabpanel");
            builder.AddAttribute(24, "aria-labelledby", "research-tab");
            if (site == CaldarenSite.Asia.ToString())
            {
                // Research panes take no marker id; AddResearchPane uses a fixed one for every
                // site.
                AddResearchPane(builder, 25, () => Model.StoredResearchData.Asia);
            }
            else if (site == CaldarenSite.Eu.ToString())
            {
                AddResearchPane(builder, 26, () => Model.StoredResearchData.Eu);
            }
            else if (site == CaldarenSite.Usa.ToString())
            {
                AddResearchPane(builder, 27, () => Model.StoredResearchData.Usa);
            }
            builder.CloseElement();

            // Closes the panes container and then the outer panel div.
            builder.CloseElement();
            builder.CloseElement();

            // No access modal
            builder.OpenComponent<Modal>(28);
            // The no-access modal is added after the outer div closes, so it is not inside the
            // panel's d-none wrapper.
            builder.AddAttribute(29, "Title", (RenderFragment)(title =>
            {
                title.AddMarkupContent(0, "<h3 class=\"modal-title\">Additional access</h3>");
            }));
            builder.AddAttribute(30, "Body", (RenderFragment)(body =>
            {
                body.AddMarkupContent(0, "<p>Your account doesn't have access to this region.</p>");
                body.AddMarkupContent(1, "<p>\r\n      Please speak to your account manager who can help\r\n      provide access to our other regional services\r\n    </p>");
            }));
            builder.AddAttribute(31, "Footer", (RenderFragment)(footer =>
            {
                footer.OpenElement(0, "button");
                footer.AddAttribute(1, "type", "button");
                footer.AddAttribute(2, "class", "no-access-modal__close btn btn-block text-white remove-btn-outline");
                footer.AddAttribute(3, "data-dismiss", "modal");
                footer.AddAttribute(4, "aria-label", "Close");
                // Calls CloseModal on the captured Modal, alongside the data-dismiss attribute
                // read by the Bootstrap script.
                footer.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => noAccessModal.CloseModal()));
                footer.AddContent(6, "Close");
                footer.CloseElement();
            }));
            // Stores the rendered Modal instance into noAccessModal after each render.
            builder.AddComponentReferenceCapture(32, value => noAccessModal = (Modal)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Reads Model.GlobalCommentariesData directly on each render, so the list shown grows as
        /// GetGlobalData appends pages.
        /// </summary>
        private void AddGlobalPane(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);

            // An empty list shows 20 skeleton cards, and no InfiniteScroll exists yet to ask for
            // more, so the first page has to come from initialisation.
            if (Model.GlobalCommentariesData.Count() == 0)
            {
                AddSkeletonCards(builder, 0);
            }
            else
            {
                // InfiniteScroll wraps the cards and calls back when the element with
                // ObserverTargetId comes into view.
                builder.OpenComponent<InfiniteScroll>(1);
                builder.AddAttribute(2, "ObserverTargetId", "bottomOfGlobalList");
                // Reaching the marker calls GetGlobalData, whose guard drops calls while a request
                // runs or after the last page; the bool argument is ignored.
                builder.AddAttribute(3, "ObservableTargetReached", EventCallback.Factory.Create<bool>(this, e => GetGlobalData()));
                builder.AddAttribute(4, "ChildContent", (RenderFragment)(content =>
                {
                    foreach (var item in Model.GlobalCommentariesData)
                    {
                        content.OpenElement(0, "button");
                        content.AddAttribute(1, "class", "btn global-commentaries__event-card");
                        // Each card's lambda captures its own foreach item, so a click opens the
                        // commentary that card was drawn for.
                        content.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GoToGlobalCommentary(item)));
                        content.AddMarkupContent(3, ArrowMarkup);
                        content.OpenComponent<Ticker>(4);
                        content.AddAttribute(5, "TickerCode", item.TickerCode);
                        content.AddAttribute(6, "TickerFullName", item.TickerFullName);
                        content.CloseComponent();
                        content.OpenElement(7, "div");
                        content.AddContent(8, item.Title);
                        content.CloseElement();
                        content.OpenElement(9, "span");
                        content.AddAttribute(10, "class", "float-right");
                        // Shows the commentary's site member name upper-cased, e.g. Eu shows as
                        // EU.
                        content.AddContent(11, item.Site.ToString().ToUpper());
                        content.CloseElement();
                        content.OpenElement(12, "div");
                        content.AddAttribute(13, "class", "global-commentaries__event-card__date");
                        // Formatted as two-digit day, abbreviated month name and four-digit year
                        // in the current culture.
                        content.AddContent(14, item.DateCreated.ToString("dd MMM yyyy"));
                        content.CloseElement();
                        content.CloseElement();
                    }

                    // While the flag is set a loading image sits above the marker; after the last
                    // page it is dropped.
                    if (isMoreGlobalDataAvailable)
                    {
                        content.AddMarkupContent(15, LoadingMarkup);
                    }
                    // Bottom marker whose id matches ObserverTargetId; InfiniteScroll watches it,
                    // so it must come after all the cards.
                    content.AddMarkupContent(16, "<div id=\"bottomOfGlobalList\">&nbsp</div>");
                }));
                builder.CloseComponent();
            }

            builder.CloseRegion();
        }

        /// <summary>
        /// storedData is a delegate rather than a list so the empty check and the ChildContent
        /// fragment both read the site's current EventsData when they run, including after
        /// GetEventsData has replaced the list object on page one.
        /// </summary>
        private void AddEventsPane(RenderTreeBuilder builder, int sequence, Func<StoredEventsSiteData> storedData, string bottomId)
        {
            builder.OpenRegion(sequence);

            if (storedData().EventsData.Count() == 0)
            {
                AddSkeletonCards(builder, 0);
            }
            else
            {
                builder.OpenComponent<InfiniteScroll>(1);
                builder.AddAttribute(2, "ObserverTargetId", bottomId);
                builder.AddAttribute(3, "ObservableTargetReached", EventCallback.Factory.Create<bool>(this, e => GetEventsData()));
                builder.AddAttribute(4, "ChildContent", (RenderFragment)(content =>
                {
                    foreach (var e in storedData().EventsData)
                    {
                        content.OpenElement(0, "a");
                        content.AddAttribute(1, "class", "global-commentaries__event-card");
                        // Events link straight to the idea page with the event guid in the query,
                        // for example /Asia/idea/{IdeaType}/{IdeaGuid}?event={IdeaEventGuid}, with
                        // no access check, unlike global cards.
                        content.AddAttribute(2, "href", "/" + e.Site + "/idea/" + e.IdeaType + "/" + e.IdeaGuid + "?event=" + e.IdeaEventGuid);
                        content.AddMarkupContent(3, ArrowMarkup);
                        content.OpenComponent<Ticker>(4);
                        content.AddAttribute(5, "TickerCode", e.Ticker.TickerCode);
                        content.AddAttribute(6, "TickerFullName", e.Ticker.TickerFullName);
                        content.CloseComponent();
                        content.OpenElement(7, "div");
                        content.AddContent(8, e.Title);
                        content.CloseElement();
                        content.OpenElement(9, "div");
                        content.AddAttribute(10, "class", "global-commentaries__event-card__date");
                        content.AddContent(11, e.Date.ToString("dd MMM yyyy"));
                        content.CloseElement();
                        content.CloseElement();
                    }

                    if (isMoreEventsDataAvailable)
                    {
                        content.AddMarkupContent(12, LoadingMarkup);
                    }
                    // The marker id comes from the caller, so it matches the ObserverTargetId set
                    // above.
                    content.AddMarkupContent(13, "<div id=\"" + bottomId + "\">&nbsp</div>");
                }));
                builder.CloseComponent();
            }

            builder.CloseRegion();
        }

        /// <summary>
        /// Same pattern as the events pane, but every site's research list uses the fixed marker id
        /// bottomOfResearchList.
        /// </summary>
        private void AddResearchPane(RenderTreeBuilder builder, int sequence, Func<StoredResearchSiteData> storedData)
        {
            builder.OpenRegion(sequence);

            if (storedData().ResearchData.Count() == 0)
            {
                AddSkeletonCards(builder, 0);
            }
            else
            {
                builder.OpenComponent<InfiniteScroll>(1);
                builder.AddAttribute(2, "ObserverTargetId", "bottomOfResearchList");
                builder.AddAttribute(3, "ObservableTargetReached", EventCallback.Factory.Create<bool>(this, e => GetResearchData()));
                builder.AddAttribute(4, "ChildContent", (RenderFragment)(content =>
                {
                    foreach (var item in storedData().ResearchData)
                    {
                        content.OpenElement(0, "div");
                        content.AddAttribute(1, "class", "global-commentaries__event-card");
                        // The card's content is passed into DownloadBtn along with the resource,
                        // so ticker, title and date all sit inside that component.
                        content.OpenComponent<DownloadBtn>(2);
                        content.AddAttribute(3, "IdeaResource", item);
                        content.AddAttribute(4, "ChildContent", (RenderFragment)(card =>
                        {
                            // Research without a ticker shows only title and date.
                            if (item.Ticker != null)
                            {
                                card.OpenComponent<Ticker>(0);
                                card.AddAttribute(1, "TickerCode", item.Ticker.TickerCode);
                                card.AddAttribute(2, "TickerFullName", item.Ticker.TickerFullName);
                                card.CloseComponent();
                            }
                            card.OpenElement(3, "div");
                            // The title is clipped by CSS class to three lines.
                            card.AddAttribute(4, "class", "truncate-overflow-3-lines");
                            card.AddContent(5, item.Title);
                            card.CloseElement();
                            card.OpenElement(6, "div");
                            card.AddAttribute(7, "class", "global-commentaries__event-card__date");
                            card.AddContent(8, item.Date.ToString("dd MMM yyyy"));
                            card.CloseElement();
                        }));
                        content.CloseComponent();
                        content.CloseElement();
                    }

                    if (isMoreResearchDataAvailable)
                    {
                        content.AddMarkupContent(5, LoadingMarkup);
                    }
                    content.AddMarkupContent(6, "<div id=\"bottomOfResearchList\">&nbsp</div>");
                }));
                builder.CloseComponent();
            }

            builder.CloseRegion();
        }

        /// <summary>
        /// Draws 20 placeholder cards. Each has a float-right 10px square and three bars 182, 170
        /// and 80px wide and 12, 12 and 9px high.
        /// </summary>
        private static void AddSkeletonCards(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);

            for (int card = 0; card < 20; card++)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "event-card-skeleton");
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "float-right");
                // AddRedact opens its own region, so its inner numbers 0 to 3 do not clash with
                // numbers 4 to 7 here.
                AddRedact(builder, 4, "10px", "10px");
                builder.CloseElement();
                AddRedact(builder, 5, "182px", "12px");
                AddRedact(builder, 6, "170px", "12px");
                AddRedact(builder, 7, "80px", "9px");
                builder.CloseElement();
            }

            builder.CloseRegion();
        }

        /// <summary>
        /// One Redact placeholder of the given size with a fixed vertical margin of .5rem.
        /// </summary>
        private static void AddRedact(RenderTreeBuilder builder, int sequence, string width, string height)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<Redact>(0);
            builder.AddAttribute(1, "width", width);
            builder.AddAttribute(2, "height", height);
            builder.AddAttribute(3, "margin", ".5rem 0");
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Parses the site first because every fetch reads currentSite. The events and research
        /// fetches start first and the global feed last. Only a global fetch, when one is needed,
        /// is awaited before initialisation ends.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Enum.Parse throws ArgumentException for a name that is not a CaldarenSite member and
            // ArgumentNullException when site is null, so initialisation stops there.
            currentSite = Enum.Parse<CaldarenSite>(site);
            await GetEventsPageData();
            await GetResearchPageData();
            await GetGlobalCommentariesData();
        }

        /// <summary>
        /// Fetches page one when the stored global list is empty, was never stamped, or was stamped
        /// more than ten minutes ago; otherwise it keeps the stored list and resumes paging after
        /// it.
        /// </summary>
        private async Task GetGlobalCommentariesData()
        {
            // DateTime.MinValue marks a list never stamped by GetGlobalData.
            if (Model.GlobalCommentariesData.Count() == 0 ||
                Model.GlobalLastUpdated == DateTime.MinValue ||
                Model.GlobalLastUpdated < DateTime.Now.AddMinutes(-10))
            {
                await GetGlobalData();
            }
            else
            {
                // Without this, paging would restart at page one, and the first marker hit would
                // replace the stored list, because the page-one branch of GetGlobalData assigns
                // rather than appends.
                ContinueAfter(Model.GlobalCommentariesData.Count, out globalCommentariesPageCount, out isMoreGlobalDataAvailable);
            }
        }

        /// <summary>
        /// A list kept from before (another visit, or a reload) goes on from the page after the ones
        /// it holds; a short last page means there is nothing more.
        /// </summary>
        private void ContinueAfter(int count, out int nextPage, out bool isMoreAvailable)
        {
            // Integer division counts whole pages held: 60 items give 60 / 25 + 1 = 3, so page 3
            // is requested next.
            nextPage = count / ITEMS_PER_PAGE + 1;
            // A remainder means the last stored page was short and therefore the end: 60 % 25 = 10
            // gives false. An exact multiple such as 75 gives true, and the next response's
            // CurrentPage and TotalPages settle whether page 4 exists.
            isMoreAvailable = count % ITEMS_PER_PAGE == 0;
        }
        /// <summary>
        /// Requests page globalCommentariesPageCount; page one replaces
        /// Model.GlobalCommentariesData and later pages are appended. The next page number is the
        /// response's CurrentPage plus one, not the local counter plus one. The list is stamped
        /// with local time for the ten-minute freshness check.
        /// </summary>
        private async Task GetGlobalData()
        {
            // this is here to prevent the on reached observer from firing twice
            if (isGlobalCommentaryDataLoading || !isMoreGlobalDataAvailable)
            {
                return;
            }

            // Set before the first await, so a second marker hit arriving during the request
            // returns at the guard.
            isGlobalCommentaryDataLoading = true;

            try
            {
                _globalCommentariesPaged = await _commentaryService.GetGlobalCommentariesPaged(globalCommentariesPageCount, ITEMS_PER_PAGE);
                // ToList builds a separate list from the page results, which page one then hands
                // to Model unchanged.
                _globalCommentaries = _globalCommentariesPaged.Results.ToList();

                // if we already have results, append
                if (globalCommentariesPageCount > 1)
                {
                    // pagination: Append to list because this is not the first page requested;
                    // assigning the list again saves the view state.
                    Model.GlobalCommentariesData.AddRange(_globalCommentaries);
                    Model.GlobalCommentariesData = Model.GlobalCommentariesData;
                }
                // else, set list
                else
                {
                    // pagination: Set list because this is the first page requested
                    Model.GlobalCommentariesData = _globalCommentaries;
                }

                // pagination: Are there any results left to get
                if (_globalCommentariesPaged.CurrentPage >= _globalCommentariesPaged.TotalPages)
                {
                    // Once the server's current page reaches its page count, further marker hits
                    // return at the guard and the loading image disappears on the next render.
                    isMoreGlobalDataAvailable = false;
                }

                // pagination: get ready to get next page
                globalCommentariesPageCount = _globalCommentariesPaged.CurrentPage + 1;

                // save results to model
                Model.GlobalLastUpdated = DateTime.Now;
            }
            catch (Exception e)
            {
                // On failure neither the page number nor the freshness stamp moves, so the next
                // marker hit asks for the same page again.
                ErrorComponent.ShowError(e.Message, e.StackTrace);
            }
            // Cleared outside the try, so a failed request does not leave the guard shut.
            isGlobalCommentaryDataLoading = false;
        }

        /// <summary>
        /// Works like GetGlobalData but writes into the Model.StoredEventsData entry for
        /// currentSite. The three site branches are identical apart from the entry they touch.
        /// </summary>
        private async Task GetEventsData()
        {
            // this is here to prevent the on reached observer from firing twice
            if (isEventsDataLoading || !isMoreEventsDataAvailable)
            {
                return;
            }

            isEventsDataLoading = true;

            try
            {
                // The request is scoped to currentSite, and its result goes only into that site's
                // entry below.
                _eventsPaged = await _eventsService.GetDashboardEventsPaged(currentSite, eventsPageCount, ITEMS_PER_PAGE);

                // Asia
                if (currentSite == CaldarenSite.Asia)
                {
                    // if we already have results, append
                    if (eventsPageCount > 1)
                    {
                        // pagination: Append to list because this is not the first page requested
                        Model.StoredEventsData.Asia.EventsData.AddRange(_eventsPaged.Results.ToList());
                    }
                    // else, set list
                    else
                    {
                        // pagination: Set list because this is the first page requested
                        Model.StoredEventsData.Asia.EventsData = _eventsPaged.Results.ToList();
                    }

                    // pagination: Are there any results left to get
                    if (_eventsPaged.CurrentPage >= _eventsPaged.TotalPages)
                    {
                        // The same end-of-feed rule as the global list, applied per site branch.
                        isMoreEventsDataAvailable = false;
                    }

                    // pagination: get ready to get next page
                    eventsPageCount = _eventsPaged.CurrentPage + 1;

                    // save results to model
                    Model.StoredEventsData.Asia.EventsLastUpdated = DateTime.Now;
                }

                // EU
                else if (currentSite == CaldarenSite.Eu)
                {
                    // if we already have results, append
                    if (eventsPageCount > 1)
                    {
                        // pagination: Append to list because this is not the first page requested
                        Model.StoredEventsData.Eu.EventsData.AddRange(_eventsPaged.Results.ToList());
                    }
                    // else, set list
                    else
                    {
                        // pagination: Set list because this is the first page requested
                        Model.StoredEventsData.Eu.EventsData = _eventsPaged.Results.ToList();
                    }

                    // pagination: Are there any results left to get
                    if (_eventsPaged.CurrentPage >= _eventsPaged.TotalPages)
                    {
                        isMoreEventsDataAvailable = false;
                    }

                    // pagination: get ready to get next page
                    eventsPageCount = _eventsPaged.CurrentPage + 1;

                    // save results to model
                    Model.StoredEventsData.Eu.EventsLastUpdated = DateTime.Now;
                }

                // USA
                else if (currentSite == CaldarenSite.Usa)
                {
                    // if we already have results, append
                    if (eventsPageCount > 1)
                    {
                        // pagination: Append to list because this is not the first page requested
                        Model.StoredEventsData.Usa.EventsData.AddRange(_eventsPaged.Results.ToList());
                    }
                    // else, set list
                    else
                    {
                        // pagination: Set list because this is the first page requested
                        Model.StoredEventsData.Usa.EventsData = _eventsPaged.Results.ToList();
                    }

                    // pagination: Are there any results left to get
                    if (_eventsPaged.CurrentPage >= _eventsPaged.TotalPages)
                    {
                        isMoreEventsDataAvailable = false;
                    }

                    // pagination: get ready to get next page
                    eventsPageCount = _eventsPaged.CurrentPage + 1;

                    // save results to model
                    Model.StoredEventsData.Usa.EventsLastUpdated = DateTime.Now;
                }
                // The site's list changed in place; assigning the container again saves the view
                // state and re-renders the pane (this also runs from initialisation, not only from
                // an event callback).
                Model.StoredEventsData = Model.StoredEventsData;
            }
            catch (Exception e)
            {
                // A failure leaves eventsPageCount and the site's EventsLastUpdated as they were,
                // so a later call retries the same page.
                ErrorComponent.ShowError(e.Message, e.StackTrace);
            }

            // Cleared after the catch, whether or not the request succeeded.
            isEventsDataLoading = false;
        }

        /// <summary>
        /// Mirrors GetEventsData for research, reading from _ideaService and writing the
        /// currentSite entry of Model.StoredResearchData.
        /// </summary>
        private async Task GetResearchData()
        {
            // this is here to prevent the on reached observer from firing twice
            if (isResearchDataLoading || !isMoreResearchDataAvailable)
            {
                return;
            }

            isResearchDataLoading = true;
            try
            {
                _researchPaged = await _ideaService.GetResearchForSitePaged(currentSite, researchPageCount, ITEMS_PER_PAGE);

                // Asia
                if (currentSite == CaldarenSite.Asia)
                {
                    // if we already have results, append
                    if (researchPageCount > 1)
                    {
                        // pagination: Append to list because this is not the first page requested
                        Model.StoredResearchData.Asia.ResearchData.AddRange(_researchPaged.Results.ToList());
                    }
                    // else, set list
                    else
                    {
                        // pagination: Set list because this is the first page requested
                        Model.StoredResearchData.Asia.ResearchData = _researchPaged.Results.ToList();
                    }

                    // pagination: Are there any results left to get
                    if (_researchPaged.CurrentPage >= _researchPaged.TotalPages)
                    {
                        isMoreResearchDataAvailable = false;
                    }

                    // pagination: get ready to get next page
                    researchPageCount = _researchPaged.CurrentPage + 1;

                    // save results to model
                    Model.StoredResearchData.Asia.ResearchLastUpdated = DateTime.Now;
                }

                // EU
                else if (currentSite == CaldarenSite.Eu)
                {
                    // if we already have results, append
                    if (researchPageCount > 1)
                    {
                        // pagination: Append to list because this is not the first page requested
                        Model.StoredResearchData.Eu.ResearchData.AddRange(_researchPaged.Results.ToList());
                    }
                    // else, set list
                    else
                    {
                        // pagination: Set list because this is the first page requested
                        Model.StoredResearchData.Eu.ResearchData = _researchPaged.Results.ToList();
                    }

                    // pagination: Are there any results left to get
                    if (_researchPaged.CurrentPage >= _researchPaged.TotalPages)
                    {
                        isMoreResearchDataAvailable = false;
                    }

                    // pagination: get ready to get next page
                    researchPageCount = _researchPaged.CurrentPage + 1;

                    // save results to model
                    Model.StoredResearchData.Eu.ResearchLastUpdated = DateTime.Now;
                }

                // USA
                else if (currentSite == CaldarenSite.Usa)
                {
                    // if we already have results, append
                    if (researchPageCount > 1)
                    {
                        // pagination: Append to list because this is not the first page requested
                        Model.StoredResearchData.Usa.ResearchData.AddRange(_researchPaged.Results.ToList());
                    }
                    // else, set list
                    else
                    {
                        // pagination: Set list because this is the first page requested
                        Model.StoredResearchData.Usa.ResearchData = _researchPaged.Results.ToList();
                    }

                    // pagination: Are there any results left to get
                    if (_researchPaged.CurrentPage >= _researchPaged.TotalPages)
                    {
                        isMoreResearchDataAvailable = false;
                    }

                    // pagination: get ready to get next page
                    researchPageCount = _researchPaged.CurrentPage + 1;

                    // save results to model
                    Model.StoredResearchData.Usa.ResearchLastUpdated = DateTime.Now;
                }
                // Saves the view state and re-renders, so the skeletons give way to the cards.
                Model.StoredResearchData = Model.StoredResearchData;
            }
            catch (Exception e)
            {
                // As with events, a failure keeps researchPageCount and ResearchLastUpdated
                // unchanged, so the same page is retried.
                ErrorComponent.ShowError(e.Message, e.StackTrace);
            }

            // Cleared after the catch, so the guard reopens after success or failure.
            isResearchDataLoading = false;
        }

        /// <summary>
        /// Stale means empty or last updated more than ten minutes ago; either case makes
        /// initialisation fetch page one instead of reusing the stored list.
        /// </summary>
        private bool IsEventsDataStale(StoredEventsSiteData StoredData)
        {
            const int STALE_AFTER_MINUTES = 10;

            if (StoredData.EventsData.Count() == 0)
            {
                return true;
            }

            // Example: updated at 09:00 and checked at 09:11, the cutoff is 09:01, so the list is
            // stale; checked at 09:08, the cutoff is 08:58 and the list is reused.
            if(StoredData.EventsLastUpdated < DateTime.Now.AddMinutes(-STALE_AFTER_MINUTES))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Same ten-minute rule as IsEventsDataStale, applied to a site's research list and its
        /// ResearchLastUpdated.
        /// </summary>
        private bool IsResearchDataStale(StoredResearchSiteData StoredData)
        {
            const int STALE_AFTER_MINUTES = 10;

            if (StoredData.ResearchData.Count() == 0)
            {
                return true;
            }

            if (StoredData.ResearchLastUpdated < DateTime.Now.AddMinutes(-STALE_AFTER_MINUTES))
            {
                return true;
            }

            return false;
        }

        // Called by OnInit lifecycle method
        private async Task GetEventsPageData()
        {
            // Asia
            if (currentSite == CaldarenSite.Asia)
            {
                // if data is stored, use it, else hit
                if(IsEventsDataStale(Model.StoredEventsData.Asia))
                {
                    // The fetch is started but not awaited. GetEventsData runs up to its service
                    // call, having set its loading flag, and then initialisation moves on. Its own
                    // try and catch report errors, and its reassignment of Model.StoredEventsData
                    // makes the pane show the new cards.
                    GetEventsData();
                }
                else
                {
                    // A fresh list is kept, and paging resumes from the page after the stored
                    // items, as ContinueAfter computes.
                    ContinueAfter(Model.StoredEventsData.Asia.EventsData.Count, out eventsPageCount, out isMoreEventsDataAvailable);
                }
            }

            // Eu
            else if (currentSite == CaldarenSite.Eu)
            {
                // if data is stored, use it, else hit
                if (IsEventsDataStale(Model.StoredEventsData.Eu))
                {
                    GetEventsData();
                }
                else
                {
                    ContinueAfter(Model.StoredEventsData.Eu.EventsData.Count, out eventsPageCount, out isMoreEventsDataAvailable);
                }
            }

            // Usa
            else if (currentSite == CaldarenSite.Usa)
            {
                // if data is stored, use it, else hit
                if (IsEventsDataStale(Model.StoredEventsData.Usa))
                {
                    GetEventsData();
                }
                else
                {
                    ContinueAfter(Model.StoredEventsData.Usa.EventsData.Count, out eventsPageCount, out isMoreEventsDataAvailable);
                }
            }
        } 
        
        // Called by OnInit lifecycle method
        private async Task GetResearchPageData()
        {
            // Asia
            if (currentSite == CaldarenSite.Asia)
            {
                // if data is stored, use it, else hit
                if (IsResearchDataStale(Model.StoredResearchData.Asia))
                {
                    // Started without awaiting, as with events; GetResearchData sets its loading
                    // flag before its first await.
                    GetResearchData();
                }
                else
                {
                    ContinueAfter(Model.StoredResearchData.Asia.ResearchData.Count, out researchPageCount, out isMoreResearchDataAvailable);
                }
            }

            // Eu
            else if (currentSite == CaldarenSite.Eu)
            {
                // if data is stored, use it, else hit
                if (IsResearchDataStale(Model.StoredResearchData.Eu))
                {
                    GetResearchData();
                }
                else
                {
                    ContinueAfter(Model.StoredResearchData.Eu.ResearchData.Count, out researchPageCount, out isMoreResearchDataAvailable);
                }
            }

            // Usa
            else if (currentSite == CaldarenSite.Usa)
            {
                // if data is stored, use it, else hit
                if (IsResearchDataStale(Model.StoredResearchData.Usa))
                {
                    GetResearchData();
                }
                else
                {
                    ContinueAfter(Model.StoredResearchData.Usa.ResearchData.Count, out researchPageCount, out isMoreResearchDataAvailable);
                }
            }
        }
        /// <summary>
        /// The access check comes first, so a commentary from a region the user cannot see never
        /// changes Model.CaldarenSite and never navigates.
        /// </summary>
        public void GoToGlobalCommentary(GlobalCommentary commentaryItem)
        {
            // If they don't have access to this region, show no access modal
            if (!Model.UserHasSiteAccess(commentaryItem.Site))
            {
                // noAccessModal is set by the reference capture during render, and the card that
                // calls this exists only after a render.
                noAccessModal.OpenModal();
                return;
            }

            // update region if needed
            if (commentaryItem.Site != Model.CaldarenSite)
            {
                // Done before navigating, so by the time NavigateTo runs Model already holds the
                // commentary's site.
                Model.CaldarenSite = commentaryItem.Site;
            }

            // Built from the site's member name, for example /Usa/idea/{IdeaType}/{IdeaGuid};
            // unlike event links it carries no event query.
            string url = @"/" + commentaryItem.Site + "/idea/" + commentaryItem.IdeaType + "/" + commentaryItem.IdeaGuid;
            // forceLoad false keeps navigation inside the running Blazor app instead of reloading
            // the page.
            navManager.NavigateTo(url, false);
        }

    }

}
