/*
 * Renders a page header bar with an optional icon, a title and a right-aligned group of controls.
 * The group holds a mobile-only calendar or back link, an optional view toggle and filter, and a
 * search box shown only on large screens. Parameters choose which controls appear, and the toggle
 * and filter are shown unless a caller sets them to false.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using CALDAREN.Client.Components;

namespace CALDAREN.Client.Nav
{
    public class PageNav : ComponentBase
    {
        [Parameter]
        public RenderFragment NavTitle { get; set; }

        [Parameter]
        public RenderFragment? Icon { get; set; }

        [Parameter]
        public bool showFilter { get; set; } = true;

        [Parameter]
        public bool showViewToggle { get; set; } = true;

        [Parameter]
        public bool isMobileEventsPage { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "page-nav d-flex align-items-center justify-content-between");
            builder.AddContent(2, Icon);
            builder.AddContent(3, NavTitle);

            // When no icon is supplied, the tables navigation is shown after the title in its
            // place.
            if (Icon == null)
            {
                builder.OpenComponent<TablesNav>(4);
                builder.CloseComponent();
            }

            builder.OpenElement(5, "span");
            builder.AddAttribute(6, "class", "align-items-center d-flex ml-auto");

            // On the mobile events page itself, the calendar link is replaced by a Back link to
            // the root, with the arrow image rotated to point left.
            if (!isMobileEventsPage)
            {
                builder.AddMarkupContent(7, "<a href=\"/mobileevents\" class=\"page-nav__calendar d-lg-none\"><svg style=\"width: 22px; height: 22px;\"><use xlink:href=\"Assets/calendar.svg#calendar\"></use></svg></a>");
            }
            else
            {
                builder.AddMarkupContent(8, "<a href=\"/\" class=\"page-nav__calendar d-lg-none\"><img class=\"mb-1\" style=\"transform: rotate(180deg);\" src=\"Assets/small_arrow_right.svg\" alt=\"small arrow svg\">\r\n                Back\r\n            </a>");
            }

            if (showViewToggle)
            {
                builder.OpenComponent<ViewToggle>(9);
                builder.CloseComponent();
            }

            if (showFilter)
            {
                builder.OpenComponent<Filter>(10);
                builder.CloseComponent();
            }

            builder.OpenElement(11, "span");
            builder.AddAttribute(12, "class", "page-nav__search d-none d-lg-inline-block");
            builder.OpenComponent<SearchBar>(13);
            builder.CloseComponent();
            builder.CloseElement();

            // Closes the right-hand span first, then the outer div.
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
