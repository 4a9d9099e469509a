/*
 * Routed page for the Asia region, marked with [Authorize]. It draws the header with page
 * navigation and a spacer. It then draws the shared Dashboard with Site set to Asia and the Asia
 * slots of Model's stored dashboard and most-read data. Dashboard reads and updates those slots in
 * place, so loaded data is still there when the user returns.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using CALDAREN.Client.Nav;
using CALDAREN.Client.State;
using CALDAREN.Shared.Enums;

namespace CALDAREN.Client.Pages
{
    [Authorize]
    [Route("/Asia/dashboard")]
    public class DashboardAsia : ViewModelBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Header>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<PageNav>(2);
                content.CloseComponent();
            }));
            builder.CloseComponent();

            builder.AddMarkupContent(3, "<div class=\"dashboard__nav-margin\"></div>");

            builder.OpenComponent<Dashboard>(4);
            builder.AddAttribute(5, "Site", CaldarenSite.Asia);
            builder.AddAttribute(6, "StoredDashboardSiteData", Model.StoredDashboardData.Asia);
            builder.AddAttribute(7, "StoredMostReadSiteData", Model.StoredMostReadData.Asia);
            builder.CloseComponent();
        }
    }
}
