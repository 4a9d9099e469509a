/*
 * Shows a feed of global commentaries as cards, filling it page by page from the commentary
 * service. OnInitializedAsync loads page 1 into _commentaries, and LoadMoreCommentaries appends
 * the next page whenever the InfiniteScroll observer reaches the marker element placed after the
 * cards. A MediaQuery reports viewport width into IsMediumOrSmaller, which, together with the
 * model's view toggle, picks a one-column mini-card list or a multi-column card grid. While
 * _commentaries is empty, skeleton cards are drawn in place of real ones. Load failures are passed
 * to the cascading ErrorComponent.
 */
using BlazorPro.BlazorSize;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Sve.Blazor.InfiniteScroll.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CALDAREN.Client.Components;
using CALDAREN.Client.Interfaces;
using CALDAREN.Client.Nav;
using CALDAREN.Client.State;
using CALDAREN.Shared.Enums;
using CALDAREN.Shared.Models;

namespace CALDAREN.Client.Pages
{
    [Authorize]
    [Route("/global")]
    public class Global : ViewModelBase
    {
        /// <summary>
        /// SVG path data spliced into the markup that GlobeIcon builds, so the header icon and the
        /// page-title icon share one shape.
        /// </summary>
        private const string GlobeIconPath = "M16.522,2.835A9.678,9.678,0,0,0,2.835,16.522,9.678,9.678,0,0,0,16.522,2.835Zm-.081,11.935a12.068,12.068,0,0,0-1.813-1.013,16.262,16.262,0,0,0,.483-3.473h3.013A8.422,8.422,0,0,1,16.441,14.769ZM1.232,10.283H4.245a16.266,16.266,0,0,0,.483,3.473,12.065,12.065,0,0,0-1.813,1.013,8.422,8.422,0,0,1-1.684-4.486Zm1.684-5.7A12.062,12.062,0,0,0,4.728,5.6a16.264,16.264,0,0,0-.483,3.473H1.232A8.423,8.423,0,0,1,2.915,4.588Zm10.719-1.61a8.18,8.18,0,0,0-.716-1.123,8.5,8.5,0,0,1,2.721,1.815,10.848,10.848,0,0,1-1.367.763A10.866,10.866,0,0,0,13.634,2.978Zm-.49,1.906a10.88,10.88,0,0,1-3.465.561,10.88,10.88,0,0,1-3.465-.561c.774-2.2,2.052-3.674,3.465-3.674s2.692,1.471,3.465,3.674ZM5.456,9.074a15.164,15.164,0,0,1,.413-3.029,12.091,12.091,0,0,0,3.809.609,12.091,12.091,0,0,0,3.809-.609A15.161,15.161,0,0,1,13.9,9.074Zm8.446,1.21a15.165,15.165,0,0,1-.414,3.029,12.21,12.21,0,0,0-7.619,0,15.162,15.162,0,0,1-.414-3.029ZM5.723,2.978a10.878,10.878,0,0,0-.638,1.454,10.846,10.846,0,0,1-1.367-.763A8.5,8.5,0,0,1,6.439,1.854,8.179,8.179,0,0,0,5.723,2.978ZM5.084,14.925a10.875,10.875,0,0,0,.638,1.454A8.18,8.18,0,0,0,6.439,17.5a8.5,8.5,0,0,1-2.721-1.814,10.853,10.853,0,0,1,1.367-.763Zm1.129-.451a10.986,10.986,0,0,1,6.931,0c-.774,2.2-2.052,3.673-3.465,3.673s-2.692-1.471-3.465-3.673Zm7.421,1.905a10.875,10.875,0,0,0,.638-1.454,10.853,10.853,0,0,1,1.367.763A8.5,8.5,0,0,1,12.918,17.5,8.176,8.176,0,0,0,13.634,16.379Zm1.478-7.306A16.265,16.265,0,0,0,14.629,5.6a12.06,12.06,0,0,0,1.813-1.013,8.422,8.422,0,0,1,1.684,4.486Z";

        /// <summary>
        /// Full-width column used for each mini card, one per row.
        /// </summary>
        private const string MiniColumnClass = "col-12 m-0 p-0";
        /// <summary>
        /// Bootstrap grid column: two cards per row on small screens, three from lg and four from
        /// xl.
        /// </summary>
        private const string GridColumnClass = "col-6 col-lg-4 col-xl-3 m-0 p-0";

        [Inject]
        private ICommentary _commentaryService { get; set; }

        /// <summary>
        /// Page size sent with every service request, and also the number of mini skeletons drawn
        /// while nothing has loaded.
        /// </summary>
        private int ITEMS_PER_PAGE = 20;
        /// <summary>
        /// Stays false until MediaQuery first reports a match, so the first render uses the grid
        /// layout.
        /// </summary>
        private bool IsMediumOrSmaller;

        /// <summary>
        /// Holds every commentary loaded so far across all pages; an empty list is what makes
        /// skeletons render.
        /// </summary>
        private List<GlobalCommentary> _commentaries = new();
        /// <summary>
        /// Number of the last page requested; starts at 1 because OnInitializedAsync fetches page
        /// 1.
        /// </summary>
        private int pageCount = 1;
        /// <summary>
        /// Holds only the most recent page response; earlier pages live on only in _commentaries.
        /// </summary>
        private PagedResult<GlobalCommentary> _commentariesPaged;
        [CascadingParameter(Name = "ErrorComponent")]
        protected IErrorComponent ErrorComponent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Header>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(headerBuilder =>
            {
                headerBuilder.OpenComponent<PageNav>(2);
                headerBuilder.AddAttribute(3, "NavTitle", (RenderFragment)(titleBuilder =>
                    titleBuilder.AddMarkupContent(4, "<span class=\"d-lg-none ml-1\">Global</span>")));
                headerBuilder.AddAttribute(5, "Icon", (RenderFragment)(iconBuilder =>
                    iconBuilder.AddMarkupContent(6, GlobeIcon("d-lg-none ml-3 mr-2", "19.357"))));
                headerBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.AddMarkupContent(7, "<div class=\"global__nav-margin\"></div>");

            builder.OpenElement(8, "main");
            builder.AddAttribute(9, "class", "global");
            builder.AddMarkupContent(10,
                "<div class=\"global__page-title-svg\">"
                + GlobeIcon("d-none d-lg-inline-block ml-3 mr-2", "29.357")
                + " <h4 class=\"d-none d-lg-inline-block\">Global</h4></div>");

            // The observer watches the element with id observerTarget, which RenderCommentaries
            // emits after the last card, so scrolling to the end asks for another page; the bool
            // passed to the callback is ignored.
            builder.OpenComponent<InfiniteScroll>(11);
            builder.AddAttribute(12, "ObserverTargetId", "observerTarget");
            builder.AddAttribute(13, "ObservableTargetReached", EventCallback.Factory.Create<bool>(this, _ => LoadMoreCommentaries()));
            builder.AddAttribute(14, "ChildContent", (RenderFragment)RenderCommentaries);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenComponent<MediaQuery>(15);
            // 991.98px sits just below Bootstrap's 992px lg breakpoint, so this matches md and
            // smaller viewports.
            builder.AddAttribute(16, "Media", "(max-width: 991.98px)");
            builder.AddAttribute(17, "Matches", IsMediumOrSmaller);
            // Because the callback is created with this component as receiver, setting the flag
            // also re-renders the page, switching layouts live.
            builder.AddAttribute(18, "MatchesChanged", EventCallback.Factory.Create<bool>(this, value => IsMediumOrSmaller = value));
            builder.CloseComponent();
        }

        private void RenderCommentaries(RenderTreeBuilder builder)
        {
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "dashboard__main-content row m-0 p-0");

            // The mini list needs both a narrow viewport and the List toggle; on wider screens the
            // grid is shown whatever the toggle says.
            if (IsMediumOrSmaller && Model.ViewToggle == CALDAREN.Shared.Enums.ViewToggle.List)
            {
                if (_commentaries.Count == 0)
                {
                    for (int index = 0; index < ITEMS_PER_PAGE; index++)
                    {
                        AddCardColumn<MiniCommentaryCardSkeleton>(builder, 30, MiniColumnClass, null);
                    }
                }
                else
                {
                    foreach (GlobalCommentary commentary in _commentaries)
                    {
                        AddCardColumn<GlobalMiniCommentaryCard>(builder, 40, MiniColumnClass, commentary);
                    }
                }
            }
            else if (_commentaries.Count == 0)
            {
                // The grid placeholder count is fixed at 10 rather than the page size.
                for (int index = 0; index < 10; index++)
                {
                    AddCardColumn<CommentaryCardSkeleton>(builder, 50, GridColumnClass, null);
                }
            }
            else
            {
                foreach (GlobalCommentary commentary in _commentaries)
                {
                    AddCardColumn<GlobalCommentaryCard>(builder, 60, GridColumnClass, commentary);
                }
            }

            // Placed after the cards so the observed marker moves further down as each page is
            // appended.
            builder.AddMarkupContent(70, "<div id=\"observerTarget\"></div>");
            builder.CloseElement();
        }

        /// <summary>
        /// Each card uses five sequence numbers, sequence through sequence+4; the call sites start
        /// at 30, 40, 50 and 60, so their ranges never overlap.
        /// </summary>
        private static void AddCardColumn<TCard>(RenderTreeBuilder builder, int sequence, string columnClass, GlobalCommentary commentary)
            where TCard : IComponent
        {
            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, "class", columnClass);
            builder.OpenComponent<TCard>(sequence + 2);
            // Skeleton cards are passed null and therefore get no parameters.
            if (commentary != null)
            {
                builder.AddAttribute(sequence + 3, "Commentary", commentary);
                // The Site enum value is sent as its name string.
                builder.AddAttribute(sequence + 4, "site", commentary.Site.ToString());
            }
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Width and height take the given size while the viewBox stays 19.357 square, so a size of
        /// "29.357" draws the same shape scaled up by about half.
        /// </summary>
        private static string GlobeIcon(string cssClass, string size)
        {
            return "<svg class=\"" + cssClass + "\" xmlns=\"http://www.w3.org/2000/svg\" width=\"" + size + "\" height=\"" + size + "\" viewBox=\"0 0 19.357 19.357\">"
                + "<g id=\"internet\" transform=\"translate(0)\">"
                + "<path id=\"Path_320\" data-name=\"Path 320\" d=\"" + GlobeIconPath + "\" transform=\"translate(0)\" fill=\"#313c64\"></path>"
                + "</g></svg>";
        }

        /// <summary>
        /// If the first request fails, _commentaries stays empty, so the skeletons remain on screen
        /// under the error.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                _commentariesPaged = await _commentaryService.GetGlobalCommentariesPaged(1, ITEMS_PER_PAGE);
                // Replaces the list rather than appending, since this is the first page.
                _commentaries = _commentariesPaged.Results.ToList();                   
            }
            catch (Exception e)
            {
                ErrorComponent.ShowError(e.Message, e.StackTrace);
            }
        }

        protected async Task LoadMoreCommentaries()
        {
            // The page counter is advanced before the request and wound back if it fails, so the
            // next scroll asks for the same page again.
            pageCount++;

            try
            {
                // After initialization pageCount is 1, so the first scroll requests page 2 with 20
                // items.
                _commentariesPaged = await _commentaryService.GetGlobalCommentariesPaged(pageCount, ITEMS_PER_PAGE);                
                // Appended, so earlier pages stay in place; an empty page adds nothing, yet
                // pageCount still moves on to the next number.
                _commentaries.AddRange(_commentariesPaged.Results.ToList());
            }
            catch (Exception e)
            {
                pageCount--;
                // The error is reported only after the counter is restored, so the next scroll
                // retries the same page.
                ErrorComponent.ShowError(e.Message, e.StackTrace);
            }
        }
    }
}
