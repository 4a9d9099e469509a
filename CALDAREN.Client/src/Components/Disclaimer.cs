using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using CALDAREN.Client.Pages;
using CALDAREN.Shared.Enums;
using CALDAREN.Shared.Models;

namespace CALDAREN.Client.Components;

/// <summary>
/// Renders a link to the region's disclaimer PDF. The target is chosen from the site parameter
/// each time the parameters are set.
/// </summary>
public class Disclaimer : ComponentBase
{
    [Parameter]
    public string site { get; set; }
    private string _disclaimer { get; set; }

    [CascadingParameter(Name = "ErrorComponent")]
    protected IErrorComponent ErrorComponent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "disclaimer");
        builder.AddMarkupContent(2, "\r\n\t");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "disclaimer__panel");
        builder.AddMarkupContent(5, "\r\n\t\t");
        builder.OpenElement(6, "a");
        builder.AddAttribute(7, "class", "download-btn");
        builder.AddAttribute(8, "href", _disclaimer);
        builder.AddAttribute(9, "target", "_blank");
        builder.AddAttribute(10, "rel", "noopener noreferrer");
        builder.AddMarkupContent(11, "\r\n\t\t\t");
        builder.AddMarkupContent(12, "<div class=\"px-4 py-2\">\r\n\t\t\t\tDisclaimer & Disclosures \r\n\t\t\t\t<span class=\"download-btn__btn float-right\">PDF</span>\r\n\t\t\t</div>\r\n\t\t");
        builder.CloseElement();
        builder.AddMarkupContent(13, "\r\n\t");
        builder.CloseElement();
        builder.AddMarkupContent(14, "\r\n");
        builder.CloseElement();
    }

    protected override void OnParametersSet()
    {
        // site must name a CaldarenSite member or Enum.Parse throws. A member without a case here
        // leaves _disclaimer null, and the link renders with no href. Set on every parameter
        // change, so an idea page that moves to another region's idea follows it.
        switch ((CaldarenSite)Enum.Parse(typeof(CaldarenSite), site))
        {
            case CaldarenSite.Asia: _disclaimer = "https://site-one.example/layoutimages/Asia_Disclaimer.pdf"; break;
            case CaldarenSite.Eu: _disclaimer = "https://site-two.example/layoutimages/EU_Disclaimer.pdf"; break;
            case CaldarenSite.Usa: _disclaimer = "https://site-three.example/layoutimages/US_Disclaimer.pdf"; break;
        }
    }
}
