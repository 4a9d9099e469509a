/*
 * Shows the research items attached to one idea as download rows, loaded from the idea service 25
 * at a time. The first page is fetched on initialisation along with the total count, and a
 * Research entry is added to the model's idea navigation buttons when any items came back.
 * LoadMore appends further pages, and BuildRenderTree draws the whole accumulated list, or nothing
 * while it is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using CALDAREN.Client.Interfaces;
using CALDAREN.Client.State;
using CALDAREN.Shared.Enums;
using CALDAREN.Shared.Models;



namespace CALDAREN.Client.Components
{
    public class Research : ViewModelBase
    {
        /// <summary>
        /// Holds only the most recent page; its Results are copied into _research, and its
        /// TotalCount drives the load-more button.
        /// </summary>
        private PagedResult<IdeaResource> research { get; set; }
        private List<IdeaResource> _research { get; set; }
        [Inject] private IIdeaService _ideaService { get; set; }

        private int pageCount = 1;
        private int numberOfResearchItems = 25;
        public bool IsResearchLoading = false;
        int totalCount = 0;

        [Parameter]
        public string IdeaGuid { get; set; }
        private string secureUrl = "";
       
        [CascadingParameter(Name = "ErrorComponent")]
        protected IErrorComponent ErrorComponent { get; set; }

        List<IdeaNavBtns> _ideaNavBtns;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Null when the first request failed and empty when the idea has no research; in
            // either case no heading is drawn.
            if (_research == null || _research.Count == 0)
            {
                return;
            }

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "research");
            builder.AddMarkupContent(2, "<h4 id=\"research\">Research</h4>");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "research__panel caldaren-summary-row-block");

            foreach (IdeaResource item in _research)
            {
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "caldaren-summary-row px-4 py-2");
                builder.OpenComponent<DownloadBtn>(7);
                builder.AddAttribute(8, "IdeaResource", item);
                builder.AddAttribute(9, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(10, "div");
                    content.AddAttribute(11, "class", "research__title truncate-overflow-3-lines");
                    content.AddContent(12, item.Title);
                    content.CloseElement();
                    content.OpenElement(13, "div");
                    content.AddAttribute(14, "class", "research__date");
                    // Each row shows the item's Date with no prefix, formatted as day, abbreviated
                    // month and four-digit year.
                    content.AddContent(15, item.Date.ToString("dd MMM yyyy"));
                    content.CloseElement();
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }

            // With page size 25 and a total of 30, the first page leaves 25 below 30 and shows the
            // button; the second page brings 30 and hides it.
            if (_research.Count < totalCount)
            {
                builder.OpenComponent<LoadMoreBtn>(16);
                builder.AddAttribute(17, "OnClickCallback", EventCallback.Factory.Create(this, LoadMore));
                builder.AddAttribute(18, "IsLoading", IsResearchLoading);
                builder.CloseComponent();
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            // Merging back with Union keeps each navigation button once, even if this component
            // initialises again and adds Research a second time.
            _ideaNavBtns = Model.IdeaNavBtns;
            pageCount = 1;
            try
            {

                research = await _ideaService.GetResearchForIdeaPaged(Model.CaldarenSite, IdeaGuid, 1, numberOfResearchItems);

                _research = research.Results.ToList();
                totalCount = research.TotalCount;
                if (_research != null && _research.Count > 0)
                {
                    _ideaNavBtns.Add(IdeaNavBtns.Research);
                }
            }
            catch (Exception e)
            {
                ErrorComponent.ShowError(e.Message, e.StackTrace);
            }
            Model.IdeaNavBtns = Model.IdeaNavBtns.Union(_ideaNavBtns.ToList()).ToList();
        }

        private async void LoadMore()
        {
            // Incremented before the request and rolled back on failure, so the next click asks
            // for the failed page again.
            pageCount = pageCount + 1;
            IsResearchLoading = true;
            try
            {

                // pageCount now names the page to fetch: the first click asks for page 2 because
                // initialisation loaded page 1.
                research = await _ideaService.GetResearchForIdeaPaged(Model.CaldarenSite, IdeaGuid, pageCount, numberOfResearchItems);

                _research.AddRange(research.Results.ToList());
            }
            catch (Exception e)
            {
                pageCount = pageCount - 1;
                ErrorComponent.ShowError(e.Message, e.StackTrace);
            }
            IsResearchLoading = false;
            // Needed because the callback's automatic rerender happens at the first await, before
            // the new items arrive; this call shows them and clears the loading flag.
            StateHasChanged();
        }
    }
}
