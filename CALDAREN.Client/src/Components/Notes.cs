/*
 * Shows the notes attached to one idea as a list of download rows, fetched from the idea service
 * in pages of 25. OnInitializedAsync loads the first page and records the total count, and when
 * notes exist it adds the Notes entry to the model's idea navigation buttons. BuildRenderTree
 * draws the accumulated list, and LoadMore appends further pages to that same list and asks for a
 * rerender. Nothing is rendered until at least one note has been loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using CALDAREN.Client.Interfaces;
using CALDAREN.Client.State;
using CALDAREN.Shared.Models;

namespace CALDAREN.Client.Components
{
    public class Notes : ViewModelBase
    {
        /// <summary>
        /// Last page returned by the service; each call replaces it, and only its Results and
        /// TotalCount are read.
        /// </summary>
        private PagedResult<IdeaResource> notes { get; set; }
        /// <summary>
        /// All notes loaded so far, in page order; BuildRenderTree draws from this list, not from
        /// the last page.
        /// </summary>
        private List<IdeaResource> _notes { get; set; }
        [Inject] private IIdeaService _ideaService { get; set; }

        private int pageCount = 1;
        private int numberOfNotes = 25;
        public bool IsNotesLoading = false;
        int totalCount = 0;

        [Parameter]
        public string IdeaGuid { get; set; }

        [CascadingParameter(Name = "ErrorComponent")]
        protected IErrorComponent ErrorComponent { get; set; }

        List<Shared.Enums.IdeaNavBtns> _ideaNavBtns;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Also covers a failed first load, where the list was never assigned, so the heading
            // and panel stay hidden.
            if (_notes == null || _notes.Count == 0)
            {
                return;
            }

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "notes");
            builder.AddMarkupContent(2, "<h4 id=\"notes\">Notes</h4>");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "notes__panel caldaren-summary-row-block");

            foreach (IdeaResource note in _notes)
            {
                // Sequence numbers repeat on each pass of the loop, which is how the render tree
                // diff expects content generated in a loop.
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "caldaren-summary-row px-4 py-2");
                builder.OpenComponent<DownloadBtn>(7);
                builder.AddAttribute(8, "IdeaResource", note);
                builder.AddAttribute(9, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(10, "div");
                    content.AddAttribute(11, "class", "company-filings__title truncate-overflow-3-lines");
                    content.AddContent(12, note.Title);
                    content.CloseElement();
                    content.OpenElement(13, "div");
                    content.AddAttribute(14, "class", "company-filings__date");
                    content.AddContent(15, "Added: ");
                    content.AddContent(16, note.DateUpdated.ToString("dd MMM yyyy"));
                    content.CloseElement();
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }

            // The load-more button stays while fewer notes are held than the server reports: with
            // 60 notes, 25 and then 50 keep it shown, and after the third page 60 is not below 60,
            // so it goes.
            if (_notes.Count < totalCount)
            {
                builder.OpenComponent<LoadMoreBtn>(17);
                builder.AddAttribute(18, "OnClickCallback", EventCallback.Factory.Create(this, LoadMore));
                builder.AddAttribute(19, "IsLoading", IsNotesLoading);
                builder.CloseComponent();
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            // The Notes button is added to this list, and the result is merged back into the model
            // with Union, which drops duplicates, so Notes is not listed twice if this runs again.
            _ideaNavBtns = Model.IdeaNavBtns;
            pageCount = 1;
            try
            {

                notes = await _ideaService.GetNotesForIdeaPaged(Model.CaldarenSite, IdeaGuid, 1, numberOfNotes);

                _notes = notes.Results.ToList();
                totalCount = notes.TotalCount;
                if (_notes != null && _notes.Count > 0)
                {
                    _ideaNavBtns.Add(Shared.Enums.IdeaNavBtns.Notes);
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
            // The counter goes up before the request and is wound back on failure, so after an
            // error the next click asks for the failed page again.
            pageCount = pageCount + 1;
            IsNotesLoading = true;
            try
            {

                notes = await _ideaService.GetNotesForIdeaPaged(Model.CaldarenSite, IdeaGuid, pageCount, numberOfNotes);

                _notes.AddRange(notes.Results.ToList());
            }
            catch (Exception e)
            {
          pageCount = pageCount - 1;
          ErrorComponent.ShowError(e.Message, e.StackTrace);
            }
            IsNotesLoading = false;
            // The event callback rerenders when the method first awaits, which shows the loading
            // state; the appended notes and the cleared flag appear only because of this explicit
            // call.
            StateHasChanged();

        }



    }
}
