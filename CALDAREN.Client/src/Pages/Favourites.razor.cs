/*
 * Shows the signed-in user's favourited commentaries as a page that loads more as the user
 * scrolls. OnInitializedAsync fetches the first page from the favourites service.
 * LoadMoreCommentaries appends later pages each time the InfiniteScroll observer reports that the
 * bottom target is visible. BuildRenderTree lays out the header, the title and the scroll
 * container, and delegates the cards to RenderCommentaries. That method picks full-width mini
 * cards or a grid from the MediaQuery result and the model's view toggle. The isScrollable and
 * isLoading flags, together with the last PagedResult, are the state shared between loading and
 * rendering.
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
using CALDAREN.Client.Layouts;
using CALDAREN.Client.Nav;
using CALDAREN.Client.State;
using CALDAREN.Shared.Enums;
using CALDAREN.Shared.Models;

namespace CALDAREN.Client.Pages
{
    [Authorize]
    [Route("/favourites")]
    public class Favourites : ViewModelBase, IDisposable
    {
        private const string StarPath = "M38.994,21.277a1.482,1.482,0,0,0-1.278-1.021l-8.064-.733L26.464,12.06a1.485,1.485,0,0,0-2.731,0l-3.188,7.463-8.065.732a1.485,1.485,0,0,0-.842,2.6l6.1,5.345-1.8,7.917a1.486,1.486,0,0,0,.578,1.533,1.472,1.472,0,0,0,1.631.073L25.1,33.564l6.953,4.157a1.485,1.485,0,0,0,2.21-1.6l-1.8-7.917,6.1-5.345a1.486,1.486,0,0,0,.434-1.578Zm0,0";

        /// <summary>
        /// Rendered in both layouts when loading has finished and no commentaries came back.
        /// </summary>
        private const string EmptyFavouritesMarkup =
            "<div class=\"m-3\">\r\n" +
            "              <h4 class=\"mb-2\">Favourite your first idea</h4>\r\n" +
            "              <p>\r\n" +
            "                Select the star when viewing an idea to add to your favourites. You can return to this screen to quickly access your favourited ideas'\r\n" +
            "              </p>\r\n" +
            "            </div>";

        [CascadingParameter(Name = "ErrorComponent")]
        protected IErrorComponent ErrorComponent { get; set; }
        [Inject]
        private IFavourites _favouritesService { get; set; }

        /// <summary>
        /// Page size for every fetch, and also the number of skeleton cards shown in the list
        /// layout.
        /// </summary>
        private int ITEMS_PER_PAGE = 20;
        private List<Commentary> _commentaries = new List<Commentary>();
        private bool isLoading = true;
        private bool IsMediumOrSmaller;
        /// <summary>
        /// Holds the most recent page only; its CurrentPage and TotalPages drive the next fetch.
        /// </summary>
        private PagedResult<Commentary> _commentariesPaged;
        /// <summary>
        /// Stays false until the first page has arrived, so observer callbacks that fire earlier
        /// cannot read a null _commentariesPaged. Dispose sets it back to false.
        /// </summary>
        private bool isScrollable;

        protected override async Task OnInitializedAsync()
        {
            try
            {
                isLoading = true;
                // Fetching always starts at page 1 with the model's current filters.
                _commentariesPaged = await _favouritesService.GetCommentariesPaged(1, ITEMS_PER_PAGE, Model.Filters);
                _commentaries = _commentariesPaged.Results.ToList();
                isScrollable = true;
                isLoading = false;
            }
            catch (Exception e)
            {
                // If this call throws, isLoading stays true, so the skeleton cards remain on
                // screen beside the error.
                ErrorComponent.ShowError(e.Message, e.StackTrace);
            }
        }

        protected async Task LoadMoreCommentaries()
        {
            try
            {
                if (!isScrollable) return;
                // Stops at the last page. For example, with TotalPages = 3, successive calls load
                // pages 2 and 3, and later calls return here without a request.
                if (_commentariesPaged.CurrentPage == _commentariesPaged.TotalPages) return;

                // get next page
                _commentariesPaged = await _favouritesService.GetCommentariesPaged(_commentariesPaged.CurrentPage + 1, ITEMS_PER_PAGE, Model.Filters);
                // Appends rather than replaces, so every page fetched so far stays rendered.
                _commentaries.AddRange(_commentariesPaged.Results.ToList());
            }
            catch (Exception e)
            {
                ErrorComponent.ShowError(e.Message, e.StackTrace);
            }
        }

        void IDisposable.Dispose()
        {
            // Blocks any further page loads from a late observer event after the component is torn
            // down.
            isScrollable = false;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Header>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(header =>
            {
                header.OpenComponent<PageNav>(2);
                header.AddAttribute(3, "NavTitle", (RenderFragment)(title =>
                    title.AddMarkupContent(4, "<span class=\"d-lg-none ml-1\">Favourites</span>")));
                header.AddAttribute(5, "Icon", (RenderFragment)(icon =>
                    icon.AddMarkupContent(6, StarIcon("d-lg-none ml-3 mr-2", "22", "22"))));
                header.CloseComponent();
            }));
            builder.CloseComponent();

            // Spacer element placed after the header and before the main content.
            builder.AddMarkupContent(7, "<div class=\"favourites__nav-margin\"></div>");

            builder.OpenElement(8, "main");
            builder.AddAttribute(9, "class", "favourites");
            // The large-screen title and icon carry d-none d-lg-inline-block, while the header
            // copies carry d-lg-none, so only one pair shows at a time.
            builder.AddMarkupContent(10,
                "<div class=\"favourites__page-title-svg\">\r\n    " +
                StarIcon("d-none d-lg-inline-block ml-3 mr-2", "29.484", "28.309") +
                "\r\n    <h4 class=\"d-none d-lg-inline-block\">Favourites</h4>\r\n  </div>");

            builder.OpenComponent<InfiniteScroll>(11);
            builder.AddAttribute(12, "ObserverTargetId", "observerTarget");
            // The bool passed by the observer is ignored; every reach of the target tries to load
            // the next page, and the guards in LoadMoreCommentaries decide whether it does.
            builder.AddAttribute(13, "ObservableTargetReached", EventCallback.Factory.Create<bool>(this, e => LoadMoreCommentaries()));
            builder.AddAttribute(14, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(15, "div");
                content.AddAttribute(16, "class", "favourites__main-content row m-0 p-0");
                RenderCommentaries(content);
                // The observer target is emitted after the cards, so it becomes visible only when
                // the user has scrolled past the loaded items.
                content.AddMarkupContent(17, "<div id=\"observerTarget\"></div>");
                content.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenComponent<MediaQuery>(18);
            // The query matches viewports below 992px wide, the boundary where the lg classes used
            // elsewhere on this page start to apply.
            builder.AddAttribute(19, "Media", "(max-width: 991.98px)");
            builder.AddAttribute(20, "Matches", IsMediumOrSmaller);
            // Creating the callback with this as receiver makes the component re-render after the
            // flag changes, which switches the layout in RenderCommentaries.
            builder.AddAttribute(21, "MatchesChanged", EventCallback.Factory.Create<bool>(this, value => { IsMediumOrSmaller = value; }));
            builder.CloseComponent();
        }

        private void RenderCommentaries(RenderTreeBuilder builder)
        {
            // The mini-card list is used only when the viewport is medium or smaller and the
            // model's toggle is List; any other combination falls through to the grid.
            if (IsMediumOrSmaller && Model.ViewToggle == CALDAREN.Shared.Enums.ViewToggle.List)
            {
                if (_commentaries.Count == 0)
                {
                    if (isLoading)
                    {
                        // Sequence numbers repeat on each loop pass, which Blazor accepts for
                        // elements produced by the same code line.
                        for (int index = 0; index < ITEMS_PER_PAGE; index++)
                        {
                            builder.OpenElement(30, "div");
                            builder.AddAttribute(31, "class", "col-12 m-0 p-0");
                            builder.OpenComponent<MiniCommentaryCardSkeleton>(32);
                            builder.CloseComponent();
                            builder.CloseElement();
                        }
                    }
                    else
                    {
                        builder.AddMarkupContent(33, EmptyFavouritesMarkup);
                    }
                }
                else
                {
                    // Sorting happens on every render, so appended pages merge into a single
                    // newest-first order rather than keeping page order.
                    foreach (var commentary in _commentaries.OrderByDescending(o => o.DateCreated))
                    {
                        builder.OpenElement(34, "div");
                        builder.AddAttribute(35, "class", "col-12 m-0 p-0");
                        builder.OpenComponent<MiniCommentaryCard>(36);
                        builder.AddAttribute(37, "Commentary", commentary);
                        builder.CloseComponent();
                        builder.CloseElement();
                    }
                }
            }
            else if (_commentaries.Count == 0)
            {
                if (isLoading)
                {
                    // The grid shows a fixed 16 skeletons, not ITEMS_PER_PAGE.
                    for (int index = 0; index < 16; index++)
                    {
                        builder.OpenElement(40, "div");
                        // Two columns by default, three from lg and four from xl.
                        builder.AddAttribute(41, "class", "col-6 col-lg-4 col-xl-3 m-0 p-0");
                        builder.OpenComponent<CommentaryCardSkeleton>(42);
                        builder.CloseComponent();
                        builder.CloseElement();
                    }
                }
                else
                {
                    builder.AddMarkupContent(43, EmptyFavouritesMarkup);
                }
            }
            else
            {
                foreach (var commentary in _commentaries.OrderByDescending(o => o.DateCreated))
                {
                    builder.OpenElement(44, "div");
                    builder.AddAttribute(45, "class", "col-6 col-lg-4 col-xl-3 m-0 p-0");
                    builder.OpenComponent<CommentaryCard>(46);
                    builder.AddAttribute(47, "Commentary", commentary);
                    builder.CloseComponent();
                    builder.CloseElement();
                }
            }
        }

        /// <summary>
        /// Builds the SVG markup by string concatenation, with no escaping of the arguments. The
        /// fixed viewBox lets the width and height passed by each caller scale the same path, for
        /// example 22x22 in the header and 29.484x28.309 in the title.
        /// </summary>
        private static string StarIcon(string cssClass, string width, string height)
        {
            return "<svg class=\"" + cssClass + "\" xmlns=\"http://www.w3.org/2000/svg\" width=\"" + width + "\" height=\"" + height + "\" viewBox=\"0 0 29.484 28.309\">\r\n" +
                "  <g id=\"star\" transform=\"translate(0.138 -0.351)\">\r\n" +
                "    <path id=\"Path_349\" data-name=\"Path 349\" d=\"" + StarPath + "\" transform=\"translate(-10.494 -10.059)\" fill=\"#ffc107\" stroke=\"#ffc107\" stroke-width=\"1.5\"></path>\r\n" +
                "  </g>\r\n" +
                "</svg>";
        }
    }
}
