/*
 * Renders a nav fixed to the top of the page, containing the SiteNav component followed by a div
 * that holds whatever child content the parent supplies.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace CALDAREN.Client.Nav
{
  public class Header : ComponentBase
  {
    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
      builder.OpenElement(0, "nav");
      builder.AddAttribute(1, "class", "header fixed-top");
      builder.OpenComponent<SiteNav>(2);
      builder.CloseComponent();
      builder.OpenElement(3, "div");
      builder.AddContent(4, ChildContent);
      builder.CloseElement();
      builder.CloseElement();
    }
  }
}
