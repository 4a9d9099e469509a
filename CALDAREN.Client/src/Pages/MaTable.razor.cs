/*
 * Implements the page at "/{site}/ma", which loads merger-arbitrage rows for one site and archived
 * setting, then lets the user sort them by column and narrow them with country, deal-type and year
 * filters. OnInitializedAsync checks the route site, stores it on the shared Model and calls
 * GetTableData. GetTableData fetches the rows, keeps an unfiltered copy and builds the filter
 * option lists. When Model.ShowMAArchived changes, OnModelChanged clears the sort and
 * OnStateChange refetches, so a component subscribed to Model can switch archives while this page
 * stays open.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using CALDAREN.Client.Components;
using CALDAREN.Client.Interfaces;
using CALDAREN.Client.State;
using CALDAREN.Shared.Enums;
using CALDAREN.Shared.Models;
using System.Linq;
using System.ComponentModel;

namespace CALDAREN.Client.Pages
{
    [Authorize]
    [Route("/{site}/ma")]
    public partial class MaTable : ViewModelBase, IDisposable
    {
        private bool IsMediumOrSmaller;

        [Inject]
        private NavigationManager navManager { get; set; }
        [Inject]
        private IMergerArbitrage _mergerArbitrageService { get; set; }

        [CascadingParameter(Name = "ErrorComponent")] protected IErrorComponent ErrorComponent { get; set; }
        [Parameter]
        public string site { get; set; }

        /// <summary>
        /// The rows currently shown. They are null while a fetch is pending and are replaced with
        /// new lists by sorting and filtering.
        /// </summary>
        private List<MergerArbitrage> mergerArbitrages;
        /// <summary>
        /// The list from the latest fetch. FilterTable starts from it each time, so filters never
        /// narrow an already filtered list.
        /// </summary>
        private List<MergerArbitrage> unfilteredMergerArbitrages;

        public TableFilters filterableItems = new TableFilters();
        /// <summary>
        /// Set once CreateFilterLists has run, even if the fetch returned null.
        /// </summary>
        private bool isFilterReady;
        private bool IsSortedAscending;
        /// <summary>
        /// Null means no column shows a sort arrow and the next header click sorts ascending.
        /// </summary>
        private string CurrentSortColumn;

        protected override void OnInitialized()
        {
            // The switch and the bottom nav both flip the archived flag while this page stays open.
            Model.PropertyChanged += OnModelChanged;
        }

        private void OnModelChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes to any other Model property are ignored.
            if (e.PropertyName == nameof(Model.ShowMAArchived))
            {
                CurrentSortColumn = null;
                // InvokeAsync runs the reload on the component's dispatcher, because
                // PropertyChanged can be raised from outside a render.
                InvokeAsync(OnStateChange);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribing stops the shared Model from calling back into a disposed page.
                Model.PropertyChanged -= OnModelChanged;
            }
            base.Dispose(disposing);
        }

        protected override async Task OnInitializedAsync()
        {

            // Enum.Parse throws if the route segment is not a CaldarenSite name.
            CaldarenSite mySite = Enum.Parse<CaldarenSite>(site);

            if (!Model.UserHasSiteAccess(mySite))
            {
                // Returning here skips both setting the site and loading, so the rows stay null.
                navManager.NavigateTo("noaccess", false);
                return;
            }
            Model.CaldarenSite = mySite;

            await GetTableData(Model.CaldarenSite, Model.ShowMAArchived);

        }


        /// <summary>
        /// async void so it can be called from OnModelChanged without awaiting; exceptions
        /// here escape the caller, though GetTableData catches its own.
        /// </summary>
        private async void OnStateChange()
        {
            // Clearing first keeps rows for the previous archived setting off screen while the new
            // fetch runs.
            mergerArbitrages = null;

            StateHasChanged();

            await GetTableData(Model.CaldarenSite, Model.ShowMAArchived);
        }

        private async Task GetTableData(CaldarenSite site, bool isArchived)
        {
            try
            {
                mergerArbitrages = await _mergerArbitrageService.GetMergerArbitrages(site, isArchived);
                // Both fields hold the same list until a sort or filter builds a new one with
                // ToList. The unfiltered copy therefore keeps the fetch order.
                unfilteredMergerArbitrages = mergerArbitrages;

                CreateFilterLists(mergerArbitrages);
            }
            catch (Exception e)
            {
                // If the fetch throws, mergerArbitrages keeps its earlier null and the filter
                // lists are not rebuilt.
                ErrorComponent.ShowError(e.Message, e.StackTrace);
            }

            StateHasChanged();
        }

        /// <summary>
        /// A click on a new column sorts ascending, and repeated clicks on it alternate: "DealType"
        /// gives ascending, then descending, then ascending. columnName must be a public property
        /// of MergerArbitrage whose values Comparer&lt;object&gt;.Default can compare.
        /// </summary>
        private void SortTable(string columnName)
        {
            if (columnName != CurrentSortColumn)
            {
                mergerArbitrages = mergerArbitrages.OrderBy(x => x.GetType().GetProperty(columnName).GetValue(x, null)).ToList();
                CurrentSortColumn = columnName;
                IsSortedAscending = true;
                return;
            }

            if (IsSortedAscending)
            {
                mergerArbitrages = mergerArbitrages.OrderByDescending(x => x.GetType().GetProperty(columnName).GetValue(x, null)).ToList();
            }
            else
            {
                mergerArbitrages = mergerArbitrages.OrderBy(x => x.GetType().GetProperty(columnName).GetValue(x, null)).ToList();
            }

            // Flipping after the sort keeps the flag matching the order now shown.
            IsSortedAscending = !IsSortedAscending;
        }

        private void FilterTable(TableFilters filters)
        {
            mergerArbitrages = unfilteredMergerArbitrages;

            // An empty list means no restriction. Non-empty lists combine with AND, and the values
            // within one list combine with OR. For example, Countries {A} with Years {2024} keeps
            // only rows listed in A that complete in 2024.
            if (filters.Countries.Count() > 0)
            {
                mergerArbitrages = mergerArbitrages.Where(ma => filters.Countries.Contains(ma.CountryOfListing)).ToList();
            }

            if (filters.DealTypes.Count() > 0)
            {
                mergerArbitrages = mergerArbitrages.Where(ma => filters.DealTypes.Contains(ma.DealType)).ToList();
            }

            if (filters.Years.Count() > 0)
            {
                mergerArbitrages = mergerArbitrages.Where(ma =>
                {
                    // Once any year is selected, rows without an estimated completion are dropped.
                    if (!ma.EstimatedCompletion.HasValue)
                    {
                        return false;
                    }

                    return filters.Years.Contains(ma.EstimatedCompletion.Value.Year);

                }).ToList();
            }
        }

        private string GetSortStyle(string columnName)
        {
            if (CurrentSortColumn != columnName)
            {
                // An empty class leaves unsorted columns unmarked.
                return string.Empty;
            }

            if (IsSortedAscending)
            {
                return "sort-ascending";
            }
            else
            {
                return "sort-descending";
            }
        }

        /// <summary>
        /// Adds each distinct non-null country, deal type and completion year that is not already
        /// listed, then sorts them. Years are reversed after sorting, so 2023, 2025, 2024 becomes
        /// [2025, 2024, 2023].
        /// </summary>
        private void CreateFilterLists(List<MergerArbitrage> mergerArbitrages)
        {
            if (mergerArbitrages != null)
            {
                foreach (MergerArbitrage ma in mergerArbitrages)
                {
                    if (ma.CountryOfListing != null && !filterableItems.Countries.Contains(ma.CountryOfListing))
                    {
                        filterableItems.Countries.Add(ma.CountryOfListing);
                    }
                    if (ma.DealType != null && !filterableItems.DealTypes.Contains(ma.DealType))
                    {
                        filterableItems.DealTypes.Add(ma.DealType);
                    }
                    if (ma.EstimatedCompletion.HasValue)
                    {
                        if (!filterableItems.Years.Contains(ma.EstimatedCompletion.Value.Year))
                        {
                            filterableItems.Years.Add(ma.EstimatedCompletion.Value.Year);
                        }
                    }
                }

                filterableItems.Countries.Sort();
                filterableItems.DealTypes.Sort();
                filterableItems.Years.Sort();
                filterableItems.Years.Reverse();
            }

            isFilterReady = true;
        }

        private void ToggleShowMAArchived(bool value)
        {
            // Clearing the sort before setting the flag removes the arrow even before
            // OnModelChanged runs.
            CurrentSortColumn = null;
            // The change of the flag reloads the rows (OnModelChanged).
            Model.ShowMAArchived = value;
        }
    }

}
