/*
 * Renders the "/noaccess" page by building the render tree by hand: a Header component, then a
 * centred column whose content sits inside an AuthorizeView. Only the Authorized fragment is
 * supplied, so the message and region links appear only for authorized users.
 * RenderAuthorizedContent writes the heading, a link for each region the user can reach, and a
 * closing note. AddSiteLink asks Model.UserHasSiteAccess whether each region's link is rendered.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using CALDAREN.Client.Nav;
using CALDAREN.Client.State;
using CALDAREN.Shared.Enums;

namespace CALDAREN.Client.Pages
{
    [Route("/noaccess")]
    public class NoAccess : ViewModelBase
    {
        /// <summary>
        /// Shared CSS class list applied to every region link button.
        /// </summary>
        private const string SiteButtonClass = "btn btn-primary site-nav__modal-btns remove-btn-outline";

        /// <summary>
        /// Sequence numbers are fixed per call site, not per output, so the renderer can match
        /// frames between renders; 11–23 belong to RenderAuthorizedContent.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Header>(0);
            builder.CloseComponent();
            builder.AddMarkupContent(1, "\r\n\r\n");

            builder.OpenElement(2, "main");
            builder.AddAttribute(3, "class", "noaccess row");
            builder.AddAttribute(4, "style", "margin-top:100px;");
            builder.AddMarkupContent(5, "\r\n    ");

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "col-10 col-md-6 mx-auto text-center");
            builder.AddMarkupContent(8, "\r\n        ");

            builder.OpenComponent<AuthorizeView>(9);
            // The authentication state passed in as context is ignored; the fragment renders the
            // same content for every authorized user.
            builder.AddAttribute(10, "Authorized",
                (RenderFragment<AuthenticationState>)(context => RenderAuthorizedContent));
            builder.CloseComponent();

            builder.AddMarkupContent(24, "\r\n    ");
            builder.CloseElement();
            builder.AddMarkupContent(25, "\r\n");
            builder.CloseElement();
        }

        private void RenderAuthorizedContent(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(11, "\r\n\r\n                ");
            builder.AddMarkupContent(12,
                "<h4 class=\"mx-auto pb-2\">Additional access required.<br>You currently have access to the following regions</h4>\r\n                ");

            builder.OpenElement(13, "div");
            builder.AddMarkupContent(14, "\r\n");
            // Each link takes two sequence numbers (n and n+1), hence the step of 2: Asia uses
            // 15–16, Eu 17–18, Usa 19–20.
            AddSiteLink(builder, 15, CaldarenSite.Asia, "Asia", "ASIA");
            AddSiteLink(builder, 17, CaldarenSite.Eu, "Eu", "EU");
            AddSiteLink(builder, 19, CaldarenSite.Usa, "Usa", "USA");
            builder.AddContent(21, "                ");
            builder.CloseElement();

            builder.AddMarkupContent(22, "\r\n                ");
            builder.AddMarkupContent(23,
                "<p class=\"pt-3\">Please speak to your account manager who can help provide access to our other regional services</p>\r\n\r\n            ");
        }

        private void AddSiteLink(RenderTreeBuilder builder, int sequence, CaldarenSite site, string path, string label)
        {
            // A region without access adds no frames, which leaves a gap in the sequence numbers;
            // the renderer allows such gaps.
            if (!Model.UserHasSiteAccess(site))
            {
                return;
            }

            builder.AddContent(sequence, "                        ");
            // The path becomes the first URL segment, so path "Eu" links to /Eu/dashboard with the
            // label "EU".
            builder.AddMarkupContent(sequence + 1,
                $"<a href=\"/{path}/dashboard\" class=\"{SiteButtonClass}\">\r\n                            {label}\r\n                        </a>\r\n");
        }
    }
}
