/*
 * Loads the conditions attached to one idea in pages of 25 and keeps them in a growing list for
 * the component's markup. Initialization requests page 1, stores the reported total, and adds the
 * conditions button to the model's navigation list only when that page is non-empty. LoadMore
 * requests the next page and appends it. Failures on both paths are reported through the cascading
 * error component.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using CALDAREN.Client.State;
using CALDAREN.Shared.Enums;
using CALDAREN.Client.Interfaces;
using System;
using CALDAREN.Shared.Models;

namespace CALDAREN.Client.Components
{
    public partial class Conditions : ViewModelBase
    {
        [Parameter] public string IdeaGuid { get; set; }

        private PagedResult<IdeaCondition> conditions { get; set; }
        public bool IsConditionsLoading;
        private List<IdeaCondition> _conditions { get; set; }
        int pageCount = 1;
        int numberOfConditions = 25;
        int totalCount = 0;
        private List<IdeaNavBtns> _ideaNavBtns;

        [CascadingParameter(Name = "ErrorComponent")] protected IErrorComponent ErrorComponent { get; set; }

        [Inject] private IIdeaService _ideaService { get; set; }

        protected override async Task OnInitializedAsync()
        {

            _ideaNavBtns = Model.IdeaNavBtns;
            pageCount = 1;


            try
            {
                conditions = await _ideaService.GetConditionsForIdeaPaged(Model.CaldarenSite, IdeaGuid, 1, numberOfConditions);
                // Kept in the order the service returns, with no sorting.
                _conditions = conditions.Results.ToList();
                totalCount = conditions.TotalCount;
                if (_conditions != null && _conditions.Count > 0)
                {
                    _ideaNavBtns.Add(IdeaNavBtns.Conditions);
                }
            }
            catch (Exception e)
            {
                ErrorComponent.ShowError(e.Message, e.StackTrace);
            }

            // Union removes duplicates, so the conditions button is listed at most once.
            Model.IdeaNavBtns = Model.IdeaNavBtns.Union(_ideaNavBtns.ToList()).ToList();
        }

        private async void LoadMore()
        {
            pageCount++;
            IsConditionsLoading = true;
            try
            {
                conditions = await _ideaService.GetConditionsForIdeaPaged(Model.CaldarenSite, IdeaGuid, pageCount, numberOfConditions);
                _conditions.AddRange(conditions.Results.ToList());
            }
            catch (Exception e)
            {
                // Roll back the page counter so a retry fetches the page that failed rather than
                // the one after it.
                pageCount--;
                ErrorComponent.ShowError(e.Message, e.StackTrace);
            }
            // Reset on both success and failure, then StateHasChanged asks the component to
            // re-render.
            IsConditionsLoading = false;
            StateHasChanged();
        }
    }
}
