/*
 * Renders one region's dashboard: a top row with a most-read column and a hero card, then a grid
 * of commentary cards, or a list on narrow screens in list mode, that loads more pages as the user
 * scrolls to an observer element. OnInitializedAsync fills missing device, preference and access
 * data on the shared Model and turns away users without access to Site. It then checks the device,
 * and only after that sets hasSiteAccess so BuildRenderTree draws anything. Commentaries live in
 * the StoredDashboardSiteData passed in by the parent and are copied into _displayCommentaries
 * after filtering by Model.Filters. GetCommentaryData and AddFilteredDataToDisplay call each other
 * until ten shown items pass the filter or the pages run out, and a Filters change on Model clears
 * both lists and reloads them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using CALDAREN.Client.Components;
using CALDAREN.Client.Interfaces;
using CALDAREN.Client.State;
using CALDAREN.Shared.Enums;
using CALDAREN.Shared.Models;
using BlazorPro.BlazorSize;
using Sve.Blazor.InfiniteScroll.Components;
namespace CALDAREN.Client.Pages
{
    /// <summary>
    /// Implements IDisposable to unhook Model_PropertyChanged from the shared Model when the page
    /// goes away.
    /// </summary>
    public class Dashboard : ViewModelBase, IDisposable
    {
	/// <summary>
	/// Region whose commentaries and most-read ideas are requested; it is also checked against
	/// Model's site accesses and copied to Model.CaldarenSite.
	/// </summary>
	[Parameter]
	public CaldarenSite Site { get; set; }

	[Inject] private IPreferences _preferences { get; set; }
    [Inject] private ISearch _searchService { get; set; }
    [Inject] private IAlerts _alertsService { get; set; }
	[Inject] private NavigationManager navManager { get; set; }
	[Inject] private ISecurity _security { get; set; }
	[Inject] private ICommentary _commentaryService { get; set; }
	[Inject] private SignOutSessionStateManager SignOutManager { get; set; }

	/// <summary>
	/// Per-region cache held on Model by the parent page; this component reads and writes it in
	/// place, so its list, page counters and time stamp survive leaving and returning to the page.
	/// </summary>
	[Parameter] public StoredDashboardSiteData StoredDashboardSiteData { get; set; }
	/// <summary>
	/// A null MostRead means not yet loaded and draws skeleton cards; Model_PropertyChanged sets it
	/// back to null to force a new request.
	/// </summary>
	[Parameter] public StoredMostReadSiteData StoredMostReadSiteData { get; set; }

	/// <summary>
	/// Set by the MediaQuery component at the end of the render tree; together with
	/// Model.ViewToggle it picks the list layout.
	/// </summary>
	private bool IsMediumOrSmaller;
	/// <summary>
	/// Page the next GetCommentariesPaged call asks for, starting at 1; once it exceeds
	/// StoredDashboardSiteData.TotalPages no more pages are requested and the loading image is
	/// hidden.
	/// </summary>
	private int nextPageNumber = 1;
	/// <summary>
	/// Page size, and also the threshold: with fewer than this many filtered items shown, another
	/// page is fetched.
	/// </summary>
	private int ITEMS_PER_PAGE = 10;
	/// <summary>
	/// Number of most-read ideas requested and number of skeleton cards shown while they load.
	/// </summary>
	private int NUMBER_OF_MOST_READ_ITEMS = 3;

	/// <summary>
	/// Keeps HandleTargetReached from starting a second fetch while a page is in flight; it starts
	/// true so no scroll loads anything before DisplayStoredDashboardData clears it.
	/// </summary>
	private bool isGetCommentariesLoading = true;

	// Nothing is drawn until the user's access to Site and the device are confirmed, so a region
	// without access, or a replaced device, asks the server for nothing more.
	private bool hasSiteAccess;
	private bool isDisposed;

	/// <summary>
	/// Last page response; its CurrentPage and TotalPages update the stored data.
	/// </summary>
	private PagedResult<Commentary> _commentariesPaged;
	private List<CALDAREN.Shared.Models.Idea> _mostRead;
	private PagedResult<CALDAREN.Shared.Models.Idea> _mostReadPaged;
	/// <summary>
	/// Filtered view of the cached commentaries: null draws skeletons and empty draws
	/// NoCommentariesMarkup.
	/// </summary>
	private List<Commentary> _displayCommentaries;

	/// <summary>
	/// Every failing service call reports its message and stack trace here.
	/// </summary>
	[CascadingParameter(Name = "ErrorComponent")] protected IErrorComponent ErrorComponent { get; set; }

	private const string NoCommentariesMarkup = "<div class=\"mx-auto py-5 text-center\">There are no commentaries <br> of the selected type in this region</div>";
	private const string LoadingImageMarkup = "<img class src=\"Assets/button_loading.gif\" alt=\"loading\">";

	/// <summary>
	/// Sequence numbers are fixed per source position, so the same number repeats inside loops and
	/// across the two InfiniteScroll branches.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		// Empty output until OnInitializedAsync sets the flag; Blazor renders again once that
		// method completes.
		if (!hasSiteAccess)
		{
			return;
		}
		// List layout needs both a narrow screen and the List toggle; a wide screen always shows
		// the grid with the top row, whatever the toggle.
		bool showListView = IsMediumOrSmaller && Model.ViewToggle == ViewToggle.List;

		builder.OpenComponent<GlobalCommentaries>(0);
		builder.AddAttribute(1, "site", Site.ToString());
		builder.CloseComponent();

		builder.OpenElement(2, "main");
		builder.AddAttribute(3, "class", "dashboard");

		if (!showListView)
		{
			builder.OpenElement(4, "div");
			builder.AddAttribute(5, "class", "dashboard__top-row row m-0 p-0");

			builder.OpenElement(6, "div");
			// The Bootstrap classes hide the most-read column below the large breakpoint even in
			// the grid layout.
			builder.AddAttribute(7, "class", "d-none d-lg-inline col-4 m-0 p-0");
			builder.AddMarkupContent(8, "<h4 class=\"m-3\">Most read (7 days)</h4>");

			if (StoredMostReadSiteData.MostRead != null)
			{
				// Drops null entries before counting, so a list holding only nulls shows the empty
				// message; the filtered list is written back to the shared stored data.
				StoredMostReadSiteData.MostRead = StoredMostReadSiteData.MostRead.Where(x => x != null).ToList();
			}

			if (StoredMostReadSiteData.MostRead == null)
			{
				for (int i = 0; i < NUMBER_OF_MOST_READ_ITEMS; i++)
				{
					builder.OpenComponent<MiniCommentaryCardSkeleton>(9);
					builder.CloseComponent();
				}
			}
			else if (StoredMostReadSiteData.MostRead.Count() == 0)
			{
				builder.AddMarkupContent(10, NoCommentariesMarkup);
			}
			else
			{
				foreach (var idea in StoredMostReadSiteData.MostRead)
				{
					builder.OpenComponent<MostReadCard>(11);
					builder.AddAttribute(12, "idea", idea);
					builder.AddAttribute(13, "site", Site);
					builder.CloseComponent();
				}
			}
			builder.CloseElement();

			builder.OpenElement(14, "div");
			builder.AddAttribute(15, "class", "col col-lg-8 m-0 p-0");
			builder.AddMarkupContent(16, "<h4 class=\"d-none d-lg-block m-3\">Latest</h4>");

			if (_displayCommentaries == null)
			{
				builder.OpenComponent<CommentaryCardSkeleton>(17);
				builder.CloseComponent();
			}
			else if (_displayCommentaries.Count() == 0)
			{
				builder.AddMarkupContent(18, NoCommentariesMarkup);
			}
			else
			{
				// Only the first commentary becomes the hero card; the grid below starts after it.
				foreach (var commentary in _displayCommentaries.Take(1))
				{
					builder.OpenComponent<HeroCommentaryCard>(19);
					builder.AddAttribute(20, "Commentary", commentary);
					builder.CloseComponent();
				}
			}
			builder.CloseElement();

			builder.CloseElement();
		}

		builder.OpenElement(21, "div");
		builder.AddAttribute(22, "class", "dashboard__main-content row m-0 p-0");

		if (showListView)
		{
			if (_displayCommentaries == null)
			{
				// Ten placeholder rows while the first page is loading.
				for (int i = 0; i < 10; i++)
				{
					builder.OpenElement(23, "div");
					builder.AddAttribute(24, "class", "col-12 m-0 p-0");
					builder.OpenComponent<MiniCommentaryCardSkeleton>(25);
					builder.CloseComponent();
					builder.CloseElement();
				}
			}
			else if (_displayCommentaries.Count() == 0)
			{
				builder.AddMarkupContent(26, NoCommentariesMarkup);
			}
			else
			{
				// InfiniteScroll watches the element with id observerTarget, placed last in the
				// content, and calls HandleTargetReached when it comes into view.
				builder.OpenComponent<InfiniteScroll>(27);
				builder.AddAttribute(28, "ObserverTargetId", "observerTarget");
				builder.AddAttribute(29, "ObservableTargetReached", EventCallback.Factory.Create<bool>(this, _ => HandleTargetReached()));
				builder.AddAttribute(30, "ChildContent", (RenderFragment)(content =>
				{
					foreach (var commentary in _displayCommentaries)
					{
						content.OpenElement(31, "div");
						content.AddAttribute(32, "class", "col-12 m-0 p-0");
						content.OpenComponent<MiniCommentaryCard>(33);
						content.AddAttribute(34, "Commentary", commentary);
						content.CloseComponent();
						content.CloseElement();
					}
					// Shown while pages remain: with TotalPages 3 and nextPageNumber 3 it appears,
					// and after page 3 loads nextPageNumber becomes 4 and it goes away.
					if (nextPageNumber <= StoredDashboardSiteData.TotalPages)
					{
						content.AddMarkupContent(35, "<div class=\"col-12 m-0 p-0 text-center align-self-center\">" + LoadingImageMarkup + "</div>");
					}
					content.AddMarkupContent(36, "<div id=\"observerTarget\"></div>");
				}));
				builder.CloseComponent();
			}
		}
		else if (_displayCommentaries == null)
		{
			// Twelve placeholder cards in the grid while the first page is loading.
			for (int i = 0; i < 12; i++)
			{
				builder.OpenElement(37, "div");
				builder.AddAttribute(38, "class", "col-6 col-xl-4 m-0 p-0");
				builder.OpenComponent<CommentaryCardSkeleton>(39);
				builder.CloseComponent();
				builder.CloseElement();
			}
		}
		else
		{
			builder.OpenComponent<InfiniteScroll>(40);
			builder.AddAttribute(41, "ObserverTargetId", "observerTarget");
			builder.AddAttribute(42, "ObservableTargetReached", EventCallback.Factory.Create<bool>(this, _ => HandleTargetReached()));
			builder.AddAttribute(43, "ChildContent", (RenderFragment)(content =>
			{
				// With a single commentary the grid holds only the loading image, if any, and the
				// observer target.
				foreach (var commentary in _displayCommentaries.Skip(1))
				{
					content.OpenElement(44, "div");
					content.AddAttribute(45, "class", "col-6 col-xl-4 m-0 p-0");
					content.OpenComponent<CommentaryCard>(46);
					content.AddAttribute(47, "Commentary", commentary);
					content.CloseComponent();
					content.CloseElement();
				}
				if (nextPageNumber <= StoredDashboardSiteData.TotalPages)
				{
					content.AddMarkupContent(48, "<div class=\"col-6 col-xl-4 m-0 p-0 text-center align-self-center\">" + LoadingImageMarkup + "</div>");
				}
				content.AddMarkupContent(49, "<div id=\"observerTarget\"></div>");
			}));
			builder.CloseComponent();
		}

		builder.CloseElement();

		builder.OpenComponent<PremiumLockedModal>(50);
		builder.CloseComponent();

		// Closes main; the MediaQuery below sits outside it.
		builder.CloseElement();

		// Reports whether the viewport is at most 991.98px wide; the EventCallback stores the
		// value and rerenders this component, switching layouts.
		builder.OpenComponent<MediaQuery>(51);
		builder.AddAttribute(52, "Media", "(max-width: 991.98px)");
		builder.AddAttribute(53, "Matches", IsMediumOrSmaller);
		builder.AddAttribute(54, "MatchesChanged", EventCallback.Factory.Create<bool>(this, value => IsMediumOrSmaller = value));
		builder.CloseComponent();
	}

	/// <summary>
	/// Order matters: the access and device checks must pass before hasSiteAccess is set and any
	/// data call starts. Only UpdatedDashboardData is awaited, and the alert count, most-read and
	/// search loads continue after this method returns.
	/// </summary>
	protected override async Task OnInitializedAsync()
	{
	    // Device, preferences and site accesses live on the shared Model; only the missing ones are
	    // fetched (preferences are not kept across a reload, the device and accesses are), so a
	    // reload keeps the device it signed in with.
	    try
	    {
		    if (Model.ActiveUserDevice == null)
		    {
			    Model.ActiveUserDevice = await _security.SetActiveUserDevice();
		    }
		    if (Model.UserPreferences == null)
		    {
			    Model.UserPreferences = await _preferences.GetUserPreferences();
		    }
		    // An empty access list counts as missing and is fetched again.
		    if (Model.UserSiteAccesses == null || Model.UserSiteAccesses.Count == 0)
		    {
			    Model.UserSiteAccesses = await _security.GetUserSiteAccesses();
		    }
	    }
	    catch (Exception e)
	    {
		    // Returning here leaves hasSiteAccess false, so the page stays blank apart from the
		    // error.
		    this.ErrorComponent.ShowError(e.Message, e.StackTrace);
		    return;
	    }

	    if (!Model.UserHasSiteAccess(Site))
	    {
		    navManager.NavigateTo("noaccess");
		    return;
	    }
	    // Recorded on Model only after the access check passes.
	    Model.CaldarenSite = this.Site;

	    // A device that another browser has replaced signs out here, before any data is loaded.
	    if (!await CheckActiveUserDeviceIsAvailable())
	    {
		    return;
	    }
	    hasSiteAccess = true;

		// Shows cached commentaries at once, before UpdatedDashboardData decides whether to
		// refresh them.
		DisplayStoredDashboardData();
	    GetUnreadAlertCount();
	    await UpdatedDashboardData();
		GetMostReadData();
		GetSearchData();

	    // A page left while the loads above ran is already disposed and must not be held by Model.
	    if (!isDisposed)
	    {
		    Model.PropertyChanged += Model_PropertyChanged;
	    }
	}

    /// <summary>
    /// With an empty cache _displayCommentaries keeps its value, null at first, so skeletons remain
    /// until a page arrives; otherwise it is rebuilt with only filter-matching types and no
    /// repeated entries.
    /// </summary>
    private void DisplayStoredDashboardData()
	{
		if (StoredDashboardSiteData.Commentaries.Count != 0)
		{
			_displayCommentaries = new List<Commentary>();
			foreach (var c in StoredDashboardSiteData.Commentaries)
			{
				if (Model.Filters.Contains(c.IdeaType) && !_displayCommentaries.Contains(c))
				{
					_displayCommentaries.Add(c);
				}
			}
		}
		isGetCommentariesLoading = false;
	}
	
	/// <summary>
	/// On failure the error is shown and Model keeps its previous count.
	/// </summary>
	private async Task GetUnreadAlertCount()
	{
		try
		{
			Model.UnreadAlertCount = await _alertsService.GetUnreadCount();
		}
		catch (Exception e)
		{
			this.ErrorComponent.ShowError(e.Message, e.StackTrace);
		}
		
	}

	/// <summary>
	/// Search data for every accessible region is kept on Model for 30 minutes; data stored at
	/// 10:00 is reused until 10:30.
	/// </summary>
	private async Task GetSearchData()
    {
        //If there is no data we want to get it
        if(Model.SearchIdeasData.Count() == 0 || Model.SearchIdeasLastUpdated == DateTime.MinValue || Model.SearchIdeasLastUpdated < DateTime.Now.AddMinutes(-30))
        {
            try
            {
                //This will look for data from all accesible regions
                List<IdeaSearchResult> _searchData = new List<IdeaSearchResult>();
                // Regions are fetched one after another; if any call throws, Model keeps its old
                // data, because the collected list is stored only after every call has returned.
                foreach(var item in Model.UserSiteAccesses)
                {
                    _searchData.AddRange(await _searchService.GetIdeas(item.Site));
                }
                
                Model.SearchIdeasData = _searchData;
                Model.SearchIdeasLastUpdated = DateTime.Now;
            }
            catch (Exception e)
            {
                this.ErrorComponent.ShowError(e.Message, e.StackTrace);
            }
            
        }
    }

	/// <summary>
	/// Both lists are cleared so skeletons show, the filtered list is rebuilt from the cache
	/// (fetching more pages if fewer than ten match), and most-read is requested again because its
	/// null list bypasses the cache.
	/// </summary>
	private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		if (e.PropertyName == "Filters")
		{
			_displayCommentaries = null;
			StoredMostReadSiteData.MostRead = null;
			AddFilteredDataToDisplay();
			GetMostReadData();
		}
	}

	/// <summary>
	/// Sends users without access to Site to the noaccess page.
	/// </summary>
	private async Task CheckUserAccess()
	{
		if (!Model.UserHasSiteAccess(Site))
		{
			navManager.NavigateTo("noaccess");
			return;
		}
	}
	
	/// <summary>
	/// Time of the last successful device check; it stays MinValue until the first, so the first
	/// call always asks the server.
	/// </summary>
	private DateTime lastCheck;

	/// <summary>
	/// False when another browser has become the user's active device; the sign-out is then
	/// started and the caller loads nothing more.
	/// </summary>
	private async Task<bool> CheckActiveUserDeviceIsAvailable()
	{
		//Checking every minute to see if activedevice is still the active device;
		if (lastCheck == DateTime.MinValue || lastCheck < DateTime.Now.AddMinutes(-1))
		{
			// Within a minute of the last successful check the server is not asked and true is
			// returned; checked at 10:00:00, a call at 10:00:40 skips it.
			try
			{
				if (!await _security.IsActiveUserDeviceAvailable(Model.ActiveUserDevice))
				{
					await SignOutManager.SetSignOutState();
					navManager.NavigateTo("authentication/logout");
					return false;
				}
				lastCheck = DateTime.Now;
			}
			catch (Exception e)
			{
				this.ErrorComponent.ShowError(e.Message, e.StackTrace);
				// A failed check also stops the caller, but lastCheck is unchanged so the next
				// call asks again.
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Adds cached commentaries of the selected types that are not yet shown, then redraws; if page
	/// 1 gives 10 items and 4 match, page 2 is requested and its matches are added in turn.
	/// </summary>
	private async Task AddFilteredDataToDisplay()
	{
		if (_displayCommentaries == null)
		{
			_displayCommentaries = new List<Commentary>();
		}
		foreach (var c in StoredDashboardSiteData.Commentaries)
		{
			if (Model.Filters.Contains(c.IdeaType) && !_displayCommentaries.Contains(c))
			{
				_displayCommentaries.Add(c);
			}
		}

		StateHasChanged();

		if (_displayCommentaries.Count < ITEMS_PER_PAGE)
		{
			GetMoreCommentaryData();
		}
	}

	/// <summary>
	/// Stops when TotalPages is 0, meaning no response yet or nothing on the server, or when every
	/// page has been read.
	/// </summary>
	private void GetMoreCommentaryData()
	{
		if (StoredDashboardSiteData.TotalPages > 0 && nextPageNumber <= StoredDashboardSiteData.TotalPages)
		{
			GetCommentaryData();
		}
	}

	/// <summary>
	/// Called by InfiniteScroll when the observer target comes into view.
	/// </summary>
	private void HandleTargetReached()
	{
		if(isGetCommentariesLoading == false){
			GetMoreCommentaryData();
		}
	}

	/// <summary>
	/// Requests all four idea types rather than the filters, so the cache holds every type and a
	/// filter change can be served from it.
	/// </summary>
	private async Task GetCommentaryData()
	{
		isGetCommentariesLoading = true;
		if (!await CheckActiveUserDeviceIsAvailable())
		{
			isGetCommentariesLoading = false;
			return;
		}
		List<IdeaType> types = new List<IdeaType>() { IdeaType.MA, IdeaType.HC, IdeaType.SS, IdeaType.SC };
		try
		{
			_commentariesPaged =
				await _commentaryService.GetCommentariesPaged(Site, nextPageNumber, ITEMS_PER_PAGE, types);

			StoredDashboardSiteData.CurrentPage = _commentariesPaged.CurrentPage;
			// Later pages append; page 1 replaces the cache and clears the displayed list so items
			// no longer returned are dropped before the refill.
			if (nextPageNumber > 1)
			{
				StoredDashboardSiteData.Commentaries.AddRange(_commentariesPaged.Results.ToList());
			}
			else
			{
				StoredDashboardSiteData.Commentaries = _commentariesPaged.Results.ToList();
				_displayCommentaries = null;
			}
			// Taken from the server's CurrentPage rather than the requested number: a response for
			// page 2 sets it to 3.
			nextPageNumber = _commentariesPaged.CurrentPage + 1;
			StoredDashboardSiteData.TotalPages = _commentariesPaged.TotalPages;
			StoredDashboardSiteData.LastUpdated = DateTime.Now;
			// The list changed in place; assigning the container again saves the view state.
			Model.StoredDashboardData = Model.StoredDashboardData;
		}
		catch (Exception e)
		{
			// A failed page is not asked for again until the next scroll.
			this.ErrorComponent.ShowError(e.Message, e.StackTrace);
			isGetCommentariesLoading = false;
			return;
		}

		// Cleared before the refill, so a follow-up page it starts keeps the flag set until done.
		isGetCommentariesLoading = false;
		AddFilteredDataToDisplay();
	}

	/// <summary>
	/// Cached per region for three minutes; a null or empty list or a MinValue time forces a
	/// request. Unlike commentaries, Model.Filters is sent to the server.
	/// </summary>
	private async Task GetMostReadData()
	{
		int cacheInMin = 3;
		if (StoredMostReadSiteData.MostRead == null || StoredMostReadSiteData.MostRead.Count() == 0 ||
		    StoredMostReadSiteData.LastUpdated == DateTime.MinValue ||
		    StoredMostReadSiteData.LastUpdated < DateTime.Now.AddMinutes(-cacheInMin))
		{
			if (!await CheckActiveUserDeviceIsAvailable())
			{
				return;
			}

		    try
		    {
		        _mostReadPaged =
		            await _commentaryService.GetMostReadPaged(Site, NUMBER_OF_MOST_READ_ITEMS, Model.Filters);
			    StoredMostReadSiteData.MostRead = _mostReadPaged.Results.ToList();
			    StoredMostReadSiteData.LastUpdated = DateTime.Now;
			    Model.StoredMostReadData = Model.StoredMostReadData;
			    StateHasChanged();
		    }
		    catch (Exception e)
		    {
		        this.ErrorComponent.ShowError(e.Message, e.StackTrace);
		    }
			
		}
	}

	/// <summary>
	/// Reloads from page 1 when the cache is empty or older than three minutes, for example updated
	/// four minutes ago; the reload is not awaited, so the caller goes on while it runs.
	/// </summary>
	private async Task UpdatedDashboardData()
	{
		int cacheInMin = 3;
		if (StoredDashboardSiteData.Commentaries.Count() == 0 || StoredDashboardSiteData.LastUpdated == DateTime.MinValue ||
		    StoredDashboardSiteData.LastUpdated < DateTime.Now.AddMinutes(-cacheInMin))
		{
			nextPageNumber = 1;
			GetCommentaryData();
		}
		else
		{
			// A kept list goes on from the page after the last one it holds.
			nextPageNumber = StoredDashboardSiteData.CurrentPage + 1;
		}
	}

	/// <summary>
	/// Removing the handler stops the shared Model from holding this component.
	/// </summary>
	void IDisposable.Dispose()
	{
		isDisposed = true;
		Model.PropertyChanged -= Model_PropertyChanged;
	}
    }
}
