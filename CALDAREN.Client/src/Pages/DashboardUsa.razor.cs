/*
 * Renders the USA dashboard page for signed-in users. The page is built directly in code as a
 * header holding the page navigation, then a spacer div, then a Dashboard component. The Dashboard
 * gets the USA site value and the USA parts of the stored dashboard and most-read data.
 */
using BlazorPro.BlazorSize;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Sve.Blazor.InfiniteScroll;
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
    [Route("/Usa/dashboard")]
    public class DashboardUsa: ViewModelBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Header>(0);
            // PageNav is added through the Header's nested ChildContent fragment, so it uses the
            // inner builder rather than the outer one.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(header =>
            {
                header.OpenComponent<PageNav>(2);
                header.CloseComponent();
            }));
            builder.CloseComponent();

            builder.AddMarkupContent(3, "<div class=\"dashboard__nav-margin\"></div>");

            // Sequence numbers must stay unique and fixed for each call site so the renderer can
            // diff this tree between renders.
            builder.OpenComponent<Dashboard>(4);
            builder.AddAttribute(5, "Site", CaldarenSite.Usa);
            // Only the Usa members of the stored data are passed on; Model comes from
            // ViewModelBase.
            builder.AddAttribute(6, "StoredDashboardSiteData", Model.StoredDashboardData.Usa);
            builder.AddAttribute(7, "StoredMostReadSiteData", Model.StoredMostReadData.Usa);
            builder.CloseComponent();
        }
    }
}
