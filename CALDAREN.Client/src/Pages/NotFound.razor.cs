/*
 * Renders the 404 page as fixed markup: the shared Header component, a spacer div, then a block
 * with the "404" heading and a HOME link.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using CALDAREN.Client.Nav;

namespace CALDAREN.Client.Pages
{
    /// <summary>
    /// The class carries [Authorize], so routing that honours the attribute shows the page only to
    /// authorized users.
    /// </summary>
    [Authorize]
    public class NotFound : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Header>(0);
            builder.CloseComponent();
            builder.AddMarkupContent(1, "\r\n\r\n<div class=\"not-found__nav-margin\"></div>\r\n\r\n");
            // One static markup frame, so nothing here changes between renders; the HOME button
            // links to the site root "/".
            builder.AddMarkupContent(2,
                "<div class=\"not-found text-center\">\r\n" +
                "  <div class=\"not-found__header\">\r\n" +
                "    <h1>404</h1>\r\n" +
                "    <h2>PAGE NOT FOUND</h2>\r\n" +
                "  </div>\r\n\r\n" +
                "  <a class=\"btn btn-primary mb-4\" href=\"/\">HOME</a>\r\n" +
                "</div>");
        }
    }
}
