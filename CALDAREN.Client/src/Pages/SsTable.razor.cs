using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using System;
using System.Collections.Generic;
using System.ComponentModel;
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
    /// Special situations table of one site, current or archived (Model.ShowSSArchived, set by the
    /// toggle here or by the bottom nav's Ideas modal).
    /// </summary>
    [Authorize]
    public partial class SsTable : ViewModelBase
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

        private List<SS> ssIdeas;
        private CaldarenSite currentSite;
        /// <summary>Site and archived flag of the rows loaded or loading; null before the first load.</summary>
        private (CaldarenSite Site, bool Archived)? loaded;
        private bool IsSortedAscending;
        private string CurrentSortColumn;

        protected override void OnInitialized()
        {
            // The bottom nav can flip the archived flag while this page stays open.
            Model.PropertyChanged += OnModelChanged;
        }

        protected override async Task OnParametersSetAsync()
        {
            if (!Enum.TryParse(site, true, out currentSite) || !Model.UserHasSiteAccess(currentSite))
            {
                navManager.NavigateTo("noaccess", false);
                return;
            }
            Model.CaldarenSite = currentSite;

            await LoadIfChanged();
        }

        private void OnModelChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Model.ShowSSArchived) && loaded.HasValue)
            {
                InvokeAsync(LoadIfChanged);
            }
        }

        /// <summary>
        /// Loads the rows when the site or the archived flag differs from those loaded. A null
        /// list shows the 25 skeleton rows meanwhile; a failed load stays on them.
        /// </summary>
        private async Task LoadIfChanged()
        {
            var wanted = (currentSite, Model.ShowSSArchived);
            if (loaded == wanted)
            {
                return;
            }
            loaded = wanted;
            // The next header click sorts the new rows ascending.
            CurrentSortColumn = null;
            ssIdeas = null;
            StateHasChanged();

            try
            {
                var result = await _ssScService.GetSSIdeas(wanted.currentSite, wanted.ShowSSArchived);
                // A newer request replaced this one while it ran: its rows win.
                if (loaded == wanted)
                {
                    ssIdeas = result;
                }
            }
            catch (Exception e)
            {
                ErrorComponent.ShowError(e.Message, e.StackTrace);
            }

            StateHasChanged();
        }

        private async Task ToggleShowSSArchived(bool value)
        {
            Model.ShowSSArchived = value;
            await LoadIfChanged();
        }

        private void SortTable(string columnName)
        {
            if (ssIdeas == null)
            {
                return;
            }

            // A new column starts ascending; clicking the same column again flips the direction.
            // columnName must be a public property of SS (read by reflection).
            bool ascending = columnName != CurrentSortColumn || !IsSortedAscending;
            Func<SS, object> key = x => x.GetType().GetProperty(columnName).GetValue(x, null);
            ssIdeas = ascending ? ssIdeas.OrderBy(key).ToList() : ssIdeas.OrderByDescending(key).ToList();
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

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Model.PropertyChanged -= OnModelChanged;
            }
            base.Dispose(disposing);
        }
    }
}
