/*
 * Loads the NAV table for one idea and renders it as an eight-column HTML table built by hand.
 * OnInitializedAsync fetches the table through the injected service, using the site from Model and
 * IdeaGuid, and reports failures to the cascaded error component. BuildRenderTree draws output
 * only for the "HC" idea type. Until a table is present it shows Redact placeholders; once one is
 * present it shows one row per asset and four summary rows. Each row is wrapped in a region, so
 * the static helpers can reuse small sequence numbers without clashing.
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
    public class IdeaNavTable : ViewModelBase
    {
        /// <summary>
        /// Assets with this AssetTypeID get the full ticker-and-name layout; every other id gets
        /// the reduced cells from OtherAssetCells.
        /// </summary>
        private const int ListedAssetTypeId = 1;

        /// <summary>
        /// The eight header columns set the width that every body row must match: asset rows pass
        /// eight fragments, and summary rows emit eight cells.
        /// </summary>
        private const string HeaderRowMarkup =
            "<tr>" +
            "<th class=\"idea-nav-table__listed-holding\">Listed Holding</th>" +
            "<th class=\"text-center\">Stake</th>" +
            "<th class=\"text-center\">Control Ratio</th>" +
            "<th class=\"text-center\">Shares Held</th>" +
            "<th class=\"text-center\">Last Traded</th>" +
            "<th class=\"text-center\">Value</th>" +
            "<th class=\"text-center\">Value / Share</th>" +
            "<th>Comment</th>" +
            "</tr>";

        [Parameter] 
        public string IdeaGuid { get; set; }
        [Parameter]
        public string IdeaType { get; set; } 
            
        [CascadingParameter(Name = "ErrorComponent")]
        protected IErrorComponent ErrorComponent { get; set; }
        [Inject] 
        private IIdeaService _ideaService { get; set; }
        /// <summary>
        /// This holds the same list object as Model.IdeaNavBtns, so an Add here changes the model's
        /// list too.
        /// </summary>
        private List<IdeaNavBtns> _ideaNavBtns;
        /// <summary>
        /// This stays null until GetNav returns a table, and also if GetNav returns null or throws.
        /// BuildRenderTree checks it on every render to choose placeholder or real rows.
        /// </summary>
        private NavTable navTable { get; set; }
 
        protected override async Task OnInitializedAsync()
        {
            _ideaNavBtns = Model.IdeaNavBtns;
            try
            {
                // While this await is pending, Blazor renders once with navTable still null, so
                // the placeholder rows appear first.
                navTable = await _ideaService.GetNav(Model.CaldarenSite, IdeaGuid);
                if(navTable != null)
                {
                    // The NavTable button goes into the list shared through Model only when a
                    // table comes back, so other components list it only when there is data.
                    _ideaNavBtns.Add(IdeaNavBtns.NavTable);
                }
            }
            catch (Exception e)
            {
                // After an error navTable remains null, so the placeholders stay on screen.
                ErrorComponent.ShowError(e.Message, e.StackTrace);
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // For other idea types nothing is rendered, although OnInitializedAsync has already
            // fetched the data.
            if (IdeaType != "HC")
            {
                return;
            }

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "idea-nav-table");
            builder.AddMarkupContent(2, "<h4 id=\"ideaNavTable\">Nav Table</h4>");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "idea-nav-table__container");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "idea-nav-table__panel caldaren-summary-row-block");
            builder.OpenElement(7, "table");
            builder.AddMarkupContent(8, HeaderRowMarkup);

            // The lambdas below capture this local copy of the table.
            var table = navTable;
            if (table == null)
            {
                // One Redact fragment per header column, giving eight grey cells in each of five
                // dummy rows.
                RenderFragment[] placeholderCells = Enumerable.Repeat<RenderFragment>(BuildRedact, 8).ToArray();
                for (var row = 0; row < 5; row++)
                {
                    BuildAssetRow(builder, 9, placeholderCells);
                }

                // The discount cell gets its class here without bold. Only the real value at 12
                // adds bold.
                BuildSummaryRows(builder, 10, BuildRedact, BuildRedact, BuildRedact, BuildRedact,
                    "idea-nav-table__discount-to-nav");
            }
            else
            {
                // Every row reuses sequence 11 inside the loop. BuildAssetRow opens a region, so
                // the row's inner numbers stay distinct.
                foreach (IdeaAsset asset in table.Assets)
                {
                    BuildAssetRow(builder, 11,
                        asset.AssetTypeID == ListedAssetTypeId ? ListedAssetCells(asset) : OtherAssetCells(asset));
                }

                BuildSummaryRows(builder, 12,
                    b => b.AddContent(0, table.Nav),
                    b => b.AddContent(0, table.SharesOutstandingInParent),
                    b =>
                    {
                        // The percent sign is added as separate text, so 12.5 shows as "12.5 %".
                        b.AddContent(0, table.DiscountToNav);
                        b.AddContent(1, " %");
                    },
                    b => b.AddContent(0, table.Stub),
                    "idea-nav-table__discount-to-nav font-weight-bold");
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Returns eight fragments in header order. The first cell combines a styled ticker with
        /// the asset name.
        /// </summary>
        private static RenderFragment[] ListedAssetCells(IdeaAsset asset)
        {
            return new RenderFragment[]
            {
                b =>
                {
                    b.OpenElement(0, "span");
                    b.AddAttribute(1, "class", "idea-nav-table__ticker");
                    b.AddContent(2, asset.TickerCode);
                    b.CloseElement();
                    b.AddContent(3, " ");
                    // The colon appears only when a ticker exists: ticker "ABC" with name "Foo"
                    // gives "ABC : Foo". With no ticker, only the two spaces come before the name.
                    b.AddContent(4, asset.TickerCode == null ? "" : ":");
                    b.AddContent(5, " ");
                    b.AddContent(6, asset.Name);
                },
                b => b.AddContent(0, asset.Stake),
                b => b.AddContent(0, asset.ControlRatio),
                b => b.AddContent(0, asset.SharesHeld),
                b => b.AddContent(0, asset.LastTraded),
                b => b.AddContent(0, asset.Value),
                b => b.AddContent(0, asset.ValueShares),
                b => BuildComment(b, asset)
            };
        }

        /// <summary>
        /// The null entries leave the Stake, Control Ratio, Shares Held and Last Traded cells
        /// empty, because AddContent adds nothing for a null fragment.
        /// </summary>
        private static RenderFragment[] OtherAssetCells(IdeaAsset asset)
        {
            return new RenderFragment[]
            {
                b => b.AddContent(0, asset.Name),
                null,
                null,
                null,
                null,
                b => b.AddContent(0, asset.Value),
                b => b.AddContent(0, asset.ValueShares),
                b => BuildComment(b, asset)
            };
        }

        /// <summary>
        /// Writes the comment text, then a link icon that opens in a new tab, but only when
        /// AssetLink is non-empty.
        /// </summary>
        private static void BuildComment(RenderTreeBuilder builder, IdeaAsset asset)
        {
            builder.AddContent(0, asset.Comment);
            if (!string.IsNullOrEmpty(asset.AssetLink))
            {
                builder.AddContent(1, " ");
                builder.OpenElement(2, "a");
                builder.AddAttribute(3, "class", "commentlink");
                builder.AddAttribute(4, "href", asset.AssetLink);
                builder.AddAttribute(5, "target", "_blank");
                builder.AddMarkupContent(6, "<img src=\"/Assets/external.svg\">");
                builder.CloseElement();
            }
        }

        private static void BuildAssetRow(RenderTreeBuilder builder, int sequence, IReadOnlyList<RenderFragment> cells)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "tr");
            for (var i = 0; i < cells.Count; i++)
            {
                // The first and last cells stay left-aligned and the rest are centred, matching
                // the header. With eight cells, indexes 1 to 6 are centred.
                var centred = i > 0 && i < cells.Count - 1;
                builder.OpenElement(1, "td");
                // A null class value leaves the attribute out of the rendered td.
                builder.AddAttribute(2, "class", centred ? "text-center" : null);
                builder.AddContent(3, cells[i]);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Emits the NAV row as header cells, then Shares Outstanding, Discount to Nav and Stub as
        /// data cells. Only the discount value takes a class.
        /// </summary>
        private static void BuildSummaryRows(RenderTreeBuilder builder, int sequence, RenderFragment nav,
            RenderFragment sharesOutstanding, RenderFragment discountToNav, RenderFragment stub, string discountClass)
        {
            builder.OpenRegion(sequence);
            BuildSummaryRow(builder, 0, "th", "idea-nav-table__sub-header", "NAV", null, nav);
            BuildSummaryRow(builder, 1, "td", null, "Shares Outstanding", null, sharesOutstanding);
            BuildSummaryRow(builder, 2, "td", null, "Discount to Nav", discountClass, discountToNav);
            BuildSummaryRow(builder, 3, "td", null, "Stub", null, stub);
            builder.CloseRegion();
        }

        private static void BuildSummaryRow(RenderTreeBuilder builder, int sequence, string cellName, string rowClass,
            string label, string valueClass, RenderFragment value)
        {
            // For cellName "th" this gives "<th></th>". It is used for padding both before and
            // after the value.
            var emptyCell = $"<{cellName}></{cellName}>";

            builder.OpenRegion(sequence);
            builder.OpenElement(0, "tr");
            builder.AddAttribute(1, "class", rowClass);
            // Adds the label plus one empty cell, so the value lands in the third column, under
            // Control Ratio. The five empty cells added later bring the row to eight.
            builder.AddMarkupContent(2, $"<{cellName}>{label}</{cellName}>{emptyCell}");
            builder.OpenElement(3, cellName);
            builder.AddAttribute(4, "class", valueClass);
            builder.AddContent(5, value);
            builder.CloseElement();
            builder.AddMarkupContent(6, string.Concat(Enumerable.Repeat(emptyCell, 5)));
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Draws a fixed 65 by 16 pixel Redact block, used for every placeholder cell while no data
        /// is shown.
        /// </summary>
        private static void BuildRedact(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Redact>(0);
            builder.AddAttribute(1, "margin", "0");
            builder.AddAttribute(2, "height", "16px");
            builder.AddAttribute(3, "width", "65px");
            builder.CloseComponent();
        }
    }
}
