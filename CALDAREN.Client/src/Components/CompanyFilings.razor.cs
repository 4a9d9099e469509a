/*
 * Loads the company filings for one idea in pages of 25 and keeps them in a growing list for the
 * component's markup. On initialization it fetches page 1, sorts that page newest first by Date
 * and records the total count. When that page has any filings, it adds the company-filings button
 * to the model's navigation list. LoadMore fetches the next page and appends it, and errors on
 * either path go to the cascading error component.
 */
using Microsoft.AspNetCore.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CALDAREN.Client.Interfaces;
using CALDAREN.Client.State;
using CALDAREN.Shared.Enums;
using CALDAREN.Shared.Models;


namespace CALDAREN.Client.Components
{
    public partial class CompanyFilings : ViewModelBase
    {
        [Parameter] public string IdeaGuid { get; set; }

        PagedResult<IdeaResource> companyFilings { get; set; }
        public bool IsCompanyFilingsLoading;
        List<IdeaResource> _companyFilings { get; set; }
        int pageCount = 1;
        int numberOfFilings = 25;
        int totalCount = 0;

        private List<IdeaNavBtns> _ideaNavBtns;

        [CascadingParameter(Name = "ErrorComponent")] protected IErrorComponent ErrorComponent { get; set; }

        [Inject] ISecurity _security { get; set; }
        [Inject] IIdeaService _ideaService { get; set; }



        protected override async Task OnInitializedAsync()
        {

            _ideaNavBtns = Model.IdeaNavBtns;
            pageCount = 1;

            try
            {
                companyFilings = await _ideaService.GetCompanyFilingsForIdeaPaged(Model.CaldarenSite, IdeaGuid, 1, numberOfFilings);
                _companyFilings = companyFilings.Results.OrderByDescending(o => o.Date).ToList();
                totalCount = companyFilings.TotalCount;
                if (_companyFilings != null && _companyFilings.Count > 0)
                {
                    _ideaNavBtns.Add(IdeaNavBtns.CompanyFilings);
                }
            }
            catch (Exception e)
            {
                ErrorComponent.ShowError(e.Message, e.StackTrace);
            }
            // Union drops duplicates, so the company-filings button appears at most once in the
            // model's list, even if it was already there.
            Model.IdeaNavBtns = Model.IdeaNavBtns.Union(_ideaNavBtns.ToList()).ToList();

        }

        /// <summary>
        /// Each call asks for the page after the last one loaded, for example page 2 on the first
        /// click, then page 3.
        /// </summary>
        private async void LoadMore()
        {
            pageCount++;
            IsCompanyFilingsLoading = true;
            try
            {
                companyFilings = await _ideaService.GetCompanyFilingsForIdeaPaged(Model.CaldarenSite, IdeaGuid, pageCount, numberOfFilings);
                // Appended pages are not re-sorted, so only the first page is guaranteed to be
                // ordered by Date.
                _companyFilings.AddRange(companyFilings.Results.ToList());
            }
            catch (Exception e)
            {
                // Undo the increment so the next call requests the same page again instead of
                // skipping it.
                pageCount--;
                ErrorComponent.ShowError(e.Message, e.StackTrace);
            }
            // Cleared after both success and failure, so the loading flag does not stay set after
            // an error.
            IsCompanyFilingsLoading = false;
            StateHasChanged();
        }

    }
}
