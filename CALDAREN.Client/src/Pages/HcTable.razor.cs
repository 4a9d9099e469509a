/*
 * Loads the holding companies for one site and shows them in a table that can be sorted by column.
 * On first load, the route's site is applied if the user has access to it, and the rows are then
 * fetched through the injected service. A state change clears the rows and the sort marker, then
 * fetches again. SortTable reorders the loaded list in memory, and GetSortStyle reads the same
 * sort fields to style the header.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CALDAREN.Client.Components;
using CALDAREN.Client.Interfaces;
using CALDAREN.Client.State;
using CALDAREN.Shared.Enums;
using CALDAREN.Shared.Models;

namespace CALDAREN.Client.Pages
{
    [Authorize]
    public partial class HcTable : ViewModelBase, IDisposable
    {
        private bool IsMediumOrSmaller;

        [Parameter]
        public string site { get; set; }

        [Inject]
        private NavigationManager navManager { get; set; }

        [Inject]
        private IHoldingCompanies _holdingCompanyService { get; set; }

        [CascadingParameter(Name = "ErrorComponent")]
        protected IErrorComponent ErrorComponent { get; set; }

        private List<HoldingCompany> holdingCompanies;
        protected override async Task OnInitializedAsync()
        {
            // Data is chosen by Model.CaldarenSite, taken from the route's site (when the user has
            // it) so the rows match the links built from it.
            if (Enum.TryParse<CaldarenSite>(site, out var routeSite) && Model.UserHasSiteAccess(routeSite)) Model.CaldarenSite = routeSite;
            await GetTableData(Model.CaldarenSite);
        }

        /// <summary>
        /// Clearing the rows and rendering before the fetch hides the old site's rows while the new
        /// ones load. Nothing awaits this async void method, so GetTableData handles load errors
        /// itself.
        /// </summary>
        private async void OnStateChange()
        {
            holdingCompanies = null;
            // The new rows arrive unsorted, so no column is marked as sorted.
            CurrentSortColumn = null;
            StateHasChanged();

            await GetTableData(Model.CaldarenSite);
        }

        private bool IsSortedAscending;
        private string CurrentSortColumn;
        /// <summary>
        /// The sort key is read by reflection from the property named columnName. Clicking a new
        /// column sorts it ascending. Clicking the same column again flips the order: "Name" then
        /// "Name" gives ascending, then descending.
        /// </summary>
        private void SortTable(string columnName)
        {
            if (columnName != CurrentSortColumn)
            {                
                holdingCompanies = holdingCompanies.OrderBy(x =>
                    x.GetType().GetProperty(columnName).GetValue(x, null)).ToList();
                CurrentSortColumn = columnName;
                IsSortedAscending = true;
            }
            else
            {
                if (IsSortedAscending)
                {
                    holdingCompanies = holdingCompanies.OrderByDescending(x =>
                    x.GetType().GetProperty(columnName).GetValue(x, null)).ToList();
                }
                else
                {
                    holdingCompanies = holdingCompanies.OrderBy(x =>
                    x.GetType().GetProperty(columnName).GetValue(x, null)).ToList();
                }

                // This records the order just applied, which GetSortStyle reports.
                IsSortedAscending = !IsSortedAscending;
            }

            
        }
        /// <summary>
        /// Only the current sort column gets a CSS class. All other columns get an empty string.
        /// </summary>
        private string GetSortStyle(string columnName)
        {
            if (CurrentSortColumn != columnName)
            {
                return string.Empty;
            }

            return IsSortedAscending ? "sort-ascending" : "sort-descending";
        }

        private async Task GetTableData(CaldarenSite site)
        {
            try
            {
                holdingCompanies = await _holdingCompanyService.GetHoldingCompanies(site);
            }
            catch (Exception e)
            {
                ErrorComponent.ShowError(e.Message, e.StackTrace);
            }

            // Renders after both success and failure.
            StateHasChanged();
        }
    }
}
