/*
 * Renders a link for one idea resource, labelled with the kind of resource and wrapping
 * ChildContent. A resource with a Link uses that Link directly as the href. A resource without one
 * gets a URL from the security service, first at initialization and again on each click. A locked
 * resource gets no URL, and clicking it asks a JavaScript function to show the PremiumLockedModal
 * modal.
 */
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CALDAREN.Client.Interfaces;
using CALDAREN.Client.State;
using CALDAREN.Shared;
using CALDAREN.Shared.Models;

namespace CALDAREN.Client.Components;

public class DownloadBtn : ComponentBase
{
    [Parameter]
    public IdeaResource IdeaResource { get; set; }

    [Parameter]
    public RenderFragment ChildContent { get; set; }

    [Inject]
    private IJSRuntime jsRuntime { get; set; }

    [Inject]
    private ISecurity _security { get; set; }

    /// <summary>
    /// Set in OnInitializedAsync, which has no await and so finishes before the first render; it is
    /// upper-cased on output. Examples: a FileUrl ending in report.xlsx gives XLSX, a resource with
    /// a Link gives LINK, and anything else gives PDF.
    /// </summary>
    public string linkName;
    /// <summary>
    /// Stays null for a locked resource, so its anchor renders with no href.
    /// </summary>
    public string url;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "a");
        builder.AddAttribute(1, "class", "download-btn");
        // For unlocked file resources url is generated in OnInitializedAsync, and again on each
        // click, so a later click has a fresh expiry.
        builder.AddAttribute(2, "href", url);
        builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { GenerateUrl(IdeaResource); }));
        builder.AddAttribute(4, "target", "_blank");
        builder.AddAttribute(5, "rel", "noopener noreferrer");
        builder.AddMarkupContent(6, "\r\n    ");
        builder.OpenElement(7, "span");
        builder.AddAttribute(8, "class", "download-btn__btn float-right");
        builder.AddContent(9, linkName.ToUpper());
        builder.CloseElement();
        builder.AddMarkupContent(10, "\r\n    ");
        builder.OpenElement(11, "div");
        builder.AddContent(12, ChildContent);
        builder.CloseElement();
        builder.AddMarkupContent(13, "\r\n");
        builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        if (!string.IsNullOrEmpty(IdeaResource.Link))
        {
            linkName = "Link";
            // A locked resource with a Link keeps url null, so a click only opens the locked
            // modal.
            if (!IdeaResource.IsLocked)
                url = IdeaResource.Link;
        }
        else if (!string.IsNullOrEmpty(IdeaResource.FileUrl) && !string.IsNullOrEmpty(Path.GetExtension(IdeaResource.FileUrl)))
            linkName = Path.GetExtension(IdeaResource.FileUrl).Replace(".", "");
        else
            linkName = "Pdf";
        // Only resources without a Link need a generated URL. Locked ones are skipped here because
        // GenerateUrl would otherwise open the modal during initialization.
        if (string.IsNullOrEmpty(IdeaResource.Link) && !IdeaResource.IsLocked)
            GenerateUrl(IdeaResource);
    }
    /// <summary>
    /// Reads the lock from the component's own IdeaResource but the Link from item; every call here
    /// passes the same object. The JavaScript call is not awaited, so the method returns before the
    /// modal opens.
    /// </summary>
    private void GenerateUrl(IdeaResource item)
    {
        if (IdeaResource.IsLocked)
        {
            jsRuntime.InvokeVoidAsync("bootstrapInteropt.showModal", "PremiumLockedModal");
            return;
        }

        if (string.IsNullOrEmpty(item.Link))
        {
            url = _security.GenerateSecureFileUrl(item.Site, item.IdeaResourceGuid.ToString(), 10);
        }
    }
}
