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
    /// <summary>
    /// Share class table of one site: pairs of companies and the premium between them.
    /// </summary>
    [Authorize]
    public partial class ScTable : ViewModelBase
    {
        /// <summary>Bound to the MediumDown media query: the flag column moves after the name.</summary>
        private bool IsMediumOrSmaller;

        [Parameter]
        public string site { get; set; }

        [Inject]
        private NavigationManager navManager { get; set; }

        [Inject]
        private ISsScService _ssScService { get; set; }

        [CascadingParameter(Name = "ErrorComponent")]
        protected IErrorComponent ErrorComponent { get; set; }

        private List<SC> scIdeas;
        private CaldarenSite currentSite;
        /// <summary>Site of the rows loaded or loading; null before the first load.</summary>
        private CaldarenSite? loadedSite;
        private bool IsSortedAscending;
        private string CurrentSortColumn;

        protected override async Task OnParametersSetAsync()
        {
            if (!Enum.TryParse(site, true, out currentSite) || !Model.UserHasSiteAccess(currentSite))
            {
                navManager.NavigateTo("noaccess", false);
                return;
            }
            Model.CaldarenSite = currentSite;

            // Moving to another site's table keeps this page instance: load again then.
            if (loadedSite == currentSite)
            {
                return;
            }
            loadedSite = currentSite;
            CurrentSortColumn = null;
            scIdeas = null;

            try
            {
                var result = await _ssScService.GetSCIdeas(currentSite);
                if (loadedSite == currentSite)
                {
                    scIdeas = result;
                }
            }
            catch (Exception e)
            {
                // A failed load stays on the skeleton rows.
                ErrorComponent.ShowError(e.Message, e.StackTrace);
            }
        }

        private void SortTable(string columnName)
        {
            if (scIdeas == null)
            {
                return;
            }

            // A new column starts ascending; clicking the same column again flips the direction.
            // columnName must be a public property of SC (read by reflection).
            bool ascending = columnName != CurrentSortColumn || !IsSortedAscending;
            Func<SC, object> key = x => x.GetType().GetProperty(columnName).GetValue(x, null);
            scIdeas = ascending ? scIdeas.OrderBy(key).ToList() : scIdeas.OrderByDescending(key).ToList();
            CurrentSortColumn = columnName;
            IsSortedAscending = ascending;
        }

        private string GetSortStyle(string columnName)
        {
            if (CurrentSortColumn != columnName)
            {
                return string.Empty;
            }

            return IsSortedAscending ? "sort-ascending" : "sort-descending";
        }
    }
}
