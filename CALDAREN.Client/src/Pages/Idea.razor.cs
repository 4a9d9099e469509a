/*
 * Blazor page that shows one idea, picked by the site, idea type and idea guid in the route, with
 * an optional commentary guid passed on to the commentary list. On initialisation it turns the
 * site segment into a CaldarenSite, checks the user's access, loads the idea through the idea
 * service and then listens for navigation. Until the idea arrives, the render tree draws only the
 * header, the hero and empty columns. After that it adds the favourite buttons and the section
 * components, some only for type "HC" or "MA". OnParametersSet and OnLocationChanged clear the
 * idea when the route moves to another guid, and the location handler fetches the new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.JSInterop;
using CALDAREN.Client.Components;
using CALDAREN.Client.Interfaces;
using CALDAREN.Client.State;
using CALDAREN.Shared.Enums;
using CALDAREN.Shared.Models;
using CALDAREN.Shared.Helpers;
using Microsoft.Extensions.Primitives;

namespace CALDAREN.Client.Pages
{
    [Authorize]
    [Route("/{site}/idea/{ideaType}/{ideaGuid}")]
    [Route("/{site}/idea/{ideaType}/{ideaGuid}/{commentaryGuid}")]
    public class Idea : ViewModelBase, IDisposable
    {
        [Inject] private IJSRuntime jsRuntime { get; set; }
        [Inject] private IAuthorizationService AuthorizationService { get; set; }
        [Inject] private IFavourites _favouritesService { get; set; }
        [Inject] private IIdeaService _ideaService { get; set; }
        [Inject] private NavigationManager navManager { get; set; }
        [Parameter] public string site { get; set; }
        [Parameter] public string ideaType { get; set; }
        [Parameter] public string ideaGuid { get; set; }
        [Parameter] public string commentaryGuid { get; set; }
        [CascadingParameter(Name = "ErrorComponent")] protected IErrorComponent ErrorComponent { get; set; }

        /// <summary>
        /// Null until the service returns, and again whenever the route moves to another idea;
        /// every section below the hero is drawn only while it is set.
        /// </summary>
        private CALDAREN.Shared.Models.Idea idea { get; set; }
        private List<Commentary> commentaries;
        /// <summary>
        /// Stays 0 unless the URL carries an event query, in which case it becomes 50 and goes to
        /// the Events component together with EventGuid.
        /// </summary>
        private int noOfEvents;
        private string EventGuid;
        /// <summary>
        /// Set in Dispose so that a navigation event arriving afterwards is ignored.
        /// </summary>
        private bool isDisposed;

        /// <summary>
        /// Sequence numbers are constants tied to each source position, so Blazor's diff can match
        /// frames across renders even when the conditional blocks are skipped; any new frame needs
        /// its own unique number.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Nav.Header>(0);
            // Header content: the full page nav with its filter hidden on large screens, and the
            // compact idea nav below the lg breakpoint.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(header =>
            {
                header.OpenElement(2, "div");
                header.AddAttribute(3, "class", "d-none d-lg-block");
                header.OpenComponent<Nav.PageNav>(4);
                header.AddAttribute(5, "showFilter", false);
                header.CloseComponent();
                header.CloseElement();

                header.OpenElement(6, "div");
                header.AddAttribute(7, "class", "d-lg-none");
                header.OpenComponent<Nav.IdeaNav>(8);
                header.CloseComponent();
                header.CloseElement();
            }));
            builder.CloseComponent();

            builder.AddMarkupContent(9, "<div class=\"idea__nav-margin\"></div>");

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "row");

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "col");
            builder.OpenComponent<Components.IdeaHero>(14);
            // Passed even while idea is still null, so the hero renders during loading.
            builder.AddAttribute(15, "Idea", idea);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(16, "span");
            builder.AddAttribute(17, "class", "mr-5 mt-3 d-lg-inline-block d-none");
            // Large-screen favourite button; a small copy in the left column shows below lg
            // instead, and both report the new state to ToggleFavorite.
            if (idea != null)
            {
                builder.OpenComponent<Components.FavoriteBtn>(18);
                builder.AddAttribute(19, "OnChangeCallback", EventCallback.Factory.Create<bool>(this, ToggleFavorite));
                builder.AddAttribute(20, "IsFavourited", idea.Favourite);
                builder.AddAttribute(21, "IsSmall", false);
                builder.CloseComponent();
            }
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "row");
            builder.AddAttribute(24, "style", "margin-bottom: 100px;");

            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "col-12 col-lg-8 pr-lg-0");
            if (idea != null)
            {
                builder.OpenElement(27, "span");
                builder.AddAttribute(28, "class", "mr-5 mt-3 d-lg-none position-absolute mr-4");
                builder.AddAttribute(29, "style", "top: -25px; right: 80px;");
                builder.OpenComponent<Components.FavoriteBtn>(30);
                builder.AddAttribute(31, "OnChangeCallback", EventCallback.Factory.Create<bool>(this, ToggleFavorite));
                builder.AddAttribute(32, "IsFavourited", idea.Favourite);
                builder.AddAttribute(33, "IsSmall", true);
                builder.CloseComponent();
                builder.CloseElement();
            }
            if (idea != null)
            {
                // Type "HC" adds this nav table and the YearDiscountToNavChart in the right
                // column; type "MA" adds the Conditions section.
                if (ideaType == "HC")
                {
                    builder.OpenComponent<Components.IdeaNavTable>(34);
                    builder.AddAttribute(35, "IdeaGuid", ideaGuid);
                    builder.AddAttribute(36, "IdeaType", ideaType);
                    builder.CloseComponent();
                }
                builder.OpenComponent<Components.IdeaCommentaries>(37);
                builder.AddAttribute(38, "Site", site);
                builder.AddAttribute(39, "IdeaGuid", ideaGuid);
                // A fresh list is built from idea.Commentaries on every render.
                builder.AddAttribute(40, "Commentaries", idea.Commentaries.ToList());
                builder.AddAttribute(41, "CommentaryGuid", commentaryGuid);
                builder.CloseComponent();
            }
            builder.CloseElement();

            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "col-12 col-lg-4 pl-lg-0");
            if (idea != null)
            {
                if (ideaType == "HC")
                {
                    builder.OpenComponent<Components.YearDiscountToNavChart>(44);
                    builder.AddAttribute(45, "Idea", idea);
                    builder.AddAttribute(46, "IdeaType", ideaType);
                    builder.CloseComponent();
                }
                builder.OpenComponent<Components.IdeaOverview>(47);
                builder.AddAttribute(48, "Idea", idea);
                builder.AddAttribute(49, "IdeaType", ideaType);
                builder.CloseComponent();

                builder.OpenComponent<Components.Events>(50);
                builder.AddAttribute(51, "IdeaGuid", ideaGuid);
                builder.AddAttribute(52, "NoOfEvents", noOfEvents);
                builder.AddAttribute(53, "EventGuid", EventGuid);
                builder.CloseComponent();

                builder.OpenComponent<Components.Research>(54);
                builder.AddAttribute(55, "IdeaGuid", ideaGuid);
                builder.CloseComponent();

                if (ideaType == "MA")
                {
                    builder.OpenComponent<Components.Conditions>(56);
                    builder.AddAttribute(57, "IdeaGuid", ideaGuid);
                    builder.CloseComponent();
                }

                builder.OpenComponent<Components.CompanyFilings>(58);
                builder.AddAttribute(59, "IdeaGuid", ideaGuid);
                builder.CloseComponent();

                builder.OpenComponent<Components.Notes>(60);
                builder.AddAttribute(61, "IdeaGuid", ideaGuid);
                builder.CloseComponent();

                builder.OpenComponent<Components.Contacts>(62);
                builder.AddAttribute(63, "IdeaGuid", ideaGuid);
                builder.CloseComponent();

                builder.OpenComponent<Components.Disclaimer>(64);
                builder.AddAttribute(65, "site", site);
                builder.CloseComponent();
            }
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenComponent<Components.PremiumLockedModal>(66);
            builder.CloseComponent();
        }

        protected override async Task OnInitializedAsync()
        {
            var uri = navManager.ToAbsoluteUri(navManager.Uri);

            StringValues query;
            // Example: a URL ending in ?event=abc sets EventGuid to "abc" and noOfEvents to 50;
            // without the key both keep their defaults.
            if (QueryHelpers.ParseQuery(uri.Query).TryGetValue("event", out query))
            {
                noOfEvents = 50;
                EventGuid = query;
            }

            // Resets page state before loading: nav buttons start empty and idea is null, so only
            // the loading layout renders until the fetch completes.
            isDisposed = false;
            jsRuntime.InvokeVoidAsync("scrollToTop");
            Model.IdeaNavBtns = new List<IdeaNavBtns>();
            idea = null;
            try
            {
                // Enum.Parse throws for a site segment that is not a CaldarenSite name. The catch below
                // turns that into an error display.
                var site = (CaldarenSite)Enum.Parse(typeof(CaldarenSite), this.site);

                // Without access the page navigates to the relative path "noaccess" and idea stays
                // null; the location handler is still attached below.
                if (!Model.UserHasSiteAccess(site))
                {
                    navManager.NavigateTo("noaccess");
                }
                else
                {
                    Model.CaldarenSite = site;

                    idea = await _ideaService.Get(Model.CaldarenSite, ideaGuid);
                }

                // If Enum.Parse or the service call throws, this render and the subscription are
                // skipped and only the error is shown.
                StateHasChanged();

                // Attached only on this path, so later navigation reaches OnLocationChanged;
                // Dispose detaches it.
                navManager.LocationChanged += OnLocationChanged;

            }
            catch (Exception ex)
            {

                ErrorComponent.ShowError(ex.Message, ex.StackTrace);
            }

        }

        /// <summary>
        /// Moving to another idea hands the new route to this page before OnLocationChanged runs:
        /// the old idea is dropped so no section starts for the new route with it.
        /// </summary>
        protected override void OnParametersSet()
        {
            // Guid.ToString() gives the lowercase hyphenated form and the comparison ignores case,
            // so a route guid written in upper case still counts as the same idea.
            if (idea != null && !string.Equals(idea.IdeaGuid.ToString(), ideaGuid, StringComparison.OrdinalIgnoreCase))
            {
                idea = null;
            }
        }

        private void ToggleFavorite(bool value)
        {
            // Only the service is told; idea.Favourite is not updated here.
            _favouritesService.FavouriteIdea(Model.CaldarenSite, ideaGuid, value);
        }


        /// <summary>
        /// Event handlers need this void signature, so the method is async void; the disposed check
        /// stops it from acting once the page is torn down.
        /// </summary>
        private async void OnLocationChanged(object sender, LocationChangedEventArgs args)
        {
            if (isDisposed)
                return;

            // The lower-cased absolute location must contain /idea/ somewhere after its first
            // character.
            if (args.Location.ToLower().IndexOf("/idea/") > 0)
            {
                // The query (such as ?event=) is not part of the idea guid.
                var newArgs = args.Location.Split('?')[0].Split("/");
                if (newArgs.Length == 7)
                    if (newArgs[6] != ideaGuid)
                    {
                        ideaGuid = newArgs[6];
                    }

                // Cleared before the fetch so the render below shows the loading layout rather
                // than the previous idea.
                idea = null;
                // The new idea's sections add their own nav buttons again.
                Model.IdeaNavBtns = new List<IdeaNavBtns>();
                StateHasChanged();
                // Fetches from Model.CaldarenSite as set during initialisation, not from the new URL's
                // site segment. A failure goes to the error component, as in initialisation.
                try
                {
                    idea = await _ideaService.Get(Model.CaldarenSite, ideaGuid);
                }
                catch (Exception ex)
                {
                    ErrorComponent.ShowError(ex.Message, ex.StackTrace);
                }
                StateHasChanged();
            }
        }

        void IDisposable.Dispose()
        {
            // The flag is set first so the handler ignores further events, then the idea is
            // dropped and the handler detached.
            isDisposed = true;
            this.idea = null;
            StateHasChanged();
            navManager.LocationChanged -= OnLocationChanged;

        }
    }
}
