/*
 * Provides the site-wide search box: a typeahead that matches ideas from the model's preloaded
 * search data, plus a button that runs a full item search. Typing calls SearchTickers, which
 * records the text in queryString and returns local matches with exact ones first. Picking a
 * suggestion goes through SelectedResultChanged, which closes the host modal and navigates either
 * to the idea or to the no-access page. SearchCommentaries is reached from the submit button or
 * the typeahead footer and sends queryString to the search page once it is longer than two
 * characters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Blazored.Typeahead;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CALDAREN.Client.Interfaces;
using CALDAREN.Client.State;
using CALDAREN.Shared.Models;

namespace CALDAREN.Client.Components
{
    public class SearchBar : ViewModelBase
    {
        [Inject] private NavigationManager navManager { get; set; }
        [Parameter]
        public Action CloseModalEvent { get; set; }

        /// <summary>
        /// Current typeahead selection, bound two-way through Value, ValueChanged and
        /// ValueExpression below.
        /// </summary>
        IdeaSearchResult selectedResult;

        /// <summary>
        /// Latest text passed to SearchTickers, shared with the footer and SearchCommentaries so
        /// both act on what was typed.
        /// </summary>
        private string queryString;

        private List<IdeaSearchResult> IdeaSearchResults = new List<IdeaSearchResult>();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "search-bar d-flex");

            builder.OpenComponent<BlazoredTypeahead<IdeaSearchResult, IdeaSearchResult>>(2);
            builder.AddAttribute(3, "SearchMethod", new Func<string, Task<IEnumerable<IdeaSearchResult>>>(SearchTickers));
            builder.AddAttribute(4, "Value", selectedResult);
            builder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<IdeaSearchResult>(this, SelectedResultChanged));
            // Passes 5 as the typeahead's MaximumSuggestions, so at most five of the combined
            // matches are offered.
            builder.AddAttribute(6, "MaximumSuggestions", 5);
            // The typeahead reads this expression together with Value and ValueChanged to bind to
            // selectedResult.
            builder.AddAttribute(7, "ValueExpression", (Expression<Func<IdeaSearchResult>>)(() => selectedResult));
            builder.AddAttribute(8, "placeholder", "Search...");
            // Shown in the input once a result is chosen: flag, ticker code and idea type in one
            // table row.
            builder.AddAttribute(9, "SelectedTemplate", (RenderFragment<IdeaSearchResult>)(context => template =>
            {
                template.OpenElement(10, "table");
                template.AddAttribute(11, "style", "width:100%");
                template.OpenElement(12, "tr");

                template.OpenElement(13, "td");
                template.AddAttribute(14, "style", "width:20px");
                template.OpenElement(15, "img");
                template.AddAttribute(16, "src", context.Flag);
                template.AddAttribute(17, "alt", "Flag");
                template.CloseElement();
                template.CloseElement();

                template.OpenElement(18, "td");
                template.OpenElement(19, "div");
                template.AddAttribute(20, "class", "pl-2");
                template.AddContent(21, context.TickerCode);
                template.CloseElement();
                template.CloseElement();

                template.OpenElement(22, "td");
                template.AddAttribute(23, "style", "width:30px");
                template.OpenElement(24, "span");
                template.AddAttribute(25, "class", "search-bar__tags align-middle text-center");
                template.AddContent(26, context.IdeaType);
                template.CloseElement();
                template.CloseElement();

                template.CloseElement();
                template.CloseElement();
            }));
            // Each suggestion in the list uses the same layout as the selected template but adds
            // the full ticker name under the code.
            builder.AddAttribute(27, "ResultTemplate", (RenderFragment<IdeaSearchResult>)(context => template =>
            {
                template.OpenElement(28, "table");
                template.AddAttribute(29, "style", "width:100%");
                template.OpenElement(30, "tr");

                template.OpenElement(31, "td");
                template.AddAttribute(32, "style", "width:20px");
                template.OpenElement(33, "img");
                template.AddAttribute(34, "src", context.Flag);
                template.AddAttribute(35, "alt", "Flag");
                template.CloseElement();
                template.CloseElement();

                template.OpenElement(36, "td");
                template.OpenElement(37, "div");
                template.AddAttribute(38, "class", "pl-2");
                template.AddContent(39, context.TickerCode);
                template.AddMarkupContent(40, "<br>");
                template.AddContent(41, context.TickerFullName);
                template.CloseElement();
                template.CloseElement();

                template.OpenElement(42, "td");
                template.AddAttribute(43, "style", "width:30px");
                template.OpenElement(44, "span");
                template.AddAttribute(45, "class", "search-bar__tags align-middle text-center");
                template.AddContent(46, context.IdeaType);
                template.CloseElement();
                template.CloseElement();

                template.CloseElement();
                template.CloseElement();
            }));
            builder.AddAttribute(47, "FooterTemplate", (RenderFragment)(footer =>
            {
                // The footer offers the full search only for queries longer than two characters,
                // the same threshold that SearchCommentaries applies.
                if (queryString.Length > 2)
                {
                    footer.OpenElement(48, "button");
                    footer.AddAttribute(49, "class", "btn");
                    footer.AddAttribute(50, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SearchCommentaries));
                    footer.AddContent(51, "search all items for \"");
                    footer.OpenElement(52, "span");
                    footer.AddAttribute(53, "class", "search-bar__query");
                    footer.AddContent(54, queryString);
                    footer.CloseElement();
                    footer.AddContent(55, "\"");
                    footer.CloseElement();
                }
            }));
            // An empty fragment, so nothing is shown when no idea matches.
            builder.AddAttribute(56, "NotFoundTemplate", (RenderFragment)(notFound => { }));
            builder.CloseComponent();

            // This submit button runs the same full search as the footer link, regardless of any
            // typeahead selection.
            builder.OpenElement(57, "button");
            builder.AddAttribute(58, "class", "search-bar__submit");
            builder.AddAttribute(59, "type", "button");
            builder.AddAttribute(60, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SearchCommentaries));
            builder.AddMarkupContent(61, "<svg class=\"search-bar__icon\"><use xlink:href=\"Assets/search.svg#search\"></use></svg>");
            builder.CloseElement();

            builder.CloseElement();
        }
 
        /// <summary>
        /// Matching is done in memory on Model.SearchIdeasData and is case-insensitive through
        /// ToLower on both sides. A result matches exactly when its full name or ticker code equals
        /// the text, and partially when either contains the text without being equal; exact matches
        /// come first. Searching ab over codes ABC and AB returns AB and then ABC.
        /// </summary>
        private async Task<IEnumerable<IdeaSearchResult>> SearchTickers(string searchText)
        {
            queryString = searchText;

            List<IdeaSearchResult> exactMatches = new List<IdeaSearchResult>();

            exactMatches = Model.SearchIdeasData.Where(x => x.TickerFullName.ToLower() == searchText.ToLower() || x.TickerCode.ToLower() == searchText.ToLower()).ToList();

            List<IdeaSearchResult> partialMatches = new List<IdeaSearchResult>();

            // Excluding exact matches here keeps an item from appearing in both lists and so twice
            // in the suggestions.
            partialMatches = Model.SearchIdeasData.Where(x => (x.TickerFullName.ToLower().Contains(searchText.ToLower()) || x.TickerCode.ToLower().Contains(searchText.ToLower()))
                                                        && !(x.TickerFullName.ToLower() == searchText.ToLower() || x.TickerCode.ToLower() == searchText.ToLower()))
                                                        .ToList();

            IEnumerable<IdeaSearchResult> combinedResults = exactMatches.Concat(partialMatches);

            return combinedResults;
        }

        private async Task SelectedResultChanged(IdeaSearchResult result)
        {
            selectedResult = result; 
            // A null value leaves the modal open and the page unchanged.
            if (result !=null)
            {

                //close the modal
                CloseModalEvent?.Invoke();

                // The modal is closed before either navigation, and CaldarenSite is changed only
                // when the user may see the result's site. The idea route joins site, idea, idea
                // type and id with slashes: site S, type T and id 7 give S/idea/T/7.
                if (!Model.UserHasSiteAccess(result.Site))
                { 
                  navManager.NavigateTo("noaccess");
                }
                else {
                  //set the site
                  Model.CaldarenSite = result.Site;
                  // route to the idea
                  navManager.NavigateTo(result.Site.ToString() + "/idea/" + result.IdeaType.ToString() + "/" + result.Id.ToString());         
                }

            }
        }

        private void SearchCommentaries()
        {
            // The query is encoded, so characters such as &, # or + reach the search as typed.
            string url = "/search?search=" + Uri.EscapeDataString(queryString ?? "");
            // Queries of up to two characters do nothing: ab stays on the page, while abc
            // navigates and then closes the modal.
            if (queryString != null && queryString.Length > 2)
            {
                navManager.NavigateTo(url);
                CloseModalEvent?.Invoke();
            }
        }

       

    }
}
