/*
 * Renders an empty div used as a placeholder block, with the redact or redact-white class and an
 * inline size, margin and corner radius taken from its parameters.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace CALDAREN.Client.Components
{

  public class Redact : ComponentBase
  {

    [Parameter]
    public bool isWhite { get; set; }

    [Parameter]
    public string width { get; set; } = "100px";

    [Parameter]
    public string height { get; set; } = "20px";

    [Parameter]
    public string margin { get; set; } = "1rem";

    [Parameter]
    public string radius { get; set; } = "0";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
      builder.OpenElement(0, "div");
      builder.AddAttribute(1, "class", isWhite ? "redact-white" : "redact");
      // Values go into the style string unchanged, so they must carry their own CSS units.
      builder.AddAttribute(2, "style", $"height: {height}; width: {width}; margin: {margin}; border-radius: {radius}");
      builder.CloseElement();
    }

  }

}
