/*
 * Shows fuzzy search results for the "search" query-string value and reloads them whenever
 * navigation changes the URL. OnInitializedAsync starts a first load and subscribes to
 * LocationChanged, whose handler clears the results and reloads. Dispose removes that
 * subscription. _commentaries is null before results arrive, and an empty list after a missing
 * query or a failed call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CALDAREN.Client.Components;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.WebUtilities;
using CALDAREN.Client.Interfaces;
using CALDAREN.Client.Nav;
using CALDAREN.Shared.Enums;
using CALDAREN.Shared.Models;

namespace CALDAREN.Client.Pages
{
    [Authorize]
    public partial class Search : IDisposable
    {
        [Inject] private NavigationManager navManager { get; set; }

        /// <summary>
        /// Fixed paging: every call requests the first page of 50 results, and nothing shown here
        /// changes either value.
        /// </summary>
        private int page = 1;
        private int pageSize = 50;

        [Inject] private ISearch _searchService { get; set; }

        public string SearchQuery { get; set; }

        private bool IsMediumOrSmaller;

        [CascadingParameter(Name = "ErrorComponent")]
        protected IErrorComponent ErrorComponent { get; set; }

        private List<Commentary> _commentaries = null;

        protected override async Task OnInitializedAsync()
        {
            GetSearchResults();
            navManager.LocationChanged += HandleLocationChanged;
        }


        private void HandleLocationChanged(object sender, LocationChangedEventArgs e)
        {
            // Resetting to null and re-rendering first clears the old query's results before the
            // new ones arrive.
            _commentaries = null;
            StateHasChanged();

            GetSearchResults();
        }

        private async Task GetSearchResults()
        {
            Uri uri = navManager.ToAbsoluteUri(navManager.Uri);
            // A missing key or an empty value, such as "?search=", skips the service call and
            // yields an empty list.
            if (QueryHelpers.ParseQuery(uri.Query).TryGetValue("search", out var searchQuery) && searchQuery != "")
            {
                try
                {
                    var res = await _searchService.FuzzySearch(searchQuery, page, pageSize);
                    _commentaries = res.Results.ToList();
                }
                catch (Exception e)
                {
                    // The error is shown over an empty result rather than skeletons that never end.
                    _commentaries = new List<Commentary>();
                    ErrorComponent.ShowError(e.Message, e.StackTrace);
                }
                // This runs after the catch as well, so SearchQuery holds the query even when the
                // search failed.
                SearchQuery = searchQuery;
            }
            else
            {
                _commentaries = new List<Commentary>();
            }

            // Re-renders once the list is set, on every path.
            StateHasChanged();
        }


        void IDisposable.Dispose()
        {
            // Without this, the NavigationManager would keep calling the handler on a disposed
            // page.
            navManager.LocationChanged -= HandleLocationChanged;
        }
    }
}
