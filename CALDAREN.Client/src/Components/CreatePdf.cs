/*
 * Offers a button that opens a modal where the user picks commentary items of an idea and asks the
 * security service for a URL to one PDF that combines them. The chosen ids live in _commentaryIds,
 * which the checkboxes, the select-all switch and the request all share. Two flags, _isBusy and
 * _isSuccess, pick which of three footers the modal shows: the Generate button, a generating
 * placeholder, or a Download link to the returned URL. A change to the selection clears both
 * flags, which puts the footer back on the Generate button.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CALDAREN.Client.Interfaces;
using CALDAREN.Shared.Enums;
using CALDAREN.Shared.Models;

namespace CALDAREN.Client.Components;

public class CreatePdf : ComponentBase
{
    [Parameter]
    public List<Commentary> Commentaries { get; set; }
    [Parameter]
    public string IdeaGuid { get; set; }
    [Parameter]
    public string Site { get; set; }
    [CascadingParameter(Name = "ErrorComponent")]
    protected IErrorComponent ErrorComponent { get; set; }

    /// <summary>
    /// Ids of the selected commentaries, in the order they were picked. SelectPdf and
    /// ToggleSelectAll add an id only when it is absent, so each id appears once. The list is
    /// passed as is to the PDF request.
    /// </summary>
    private List<int> _commentaryIds = new();
    /// <summary>
    /// Together with _isSuccess, this picks the footer in BuildModalFooter: a success with no
    /// request running shows the Download link, a running request shows the generating markup, and
    /// anything else shows the Generate button.
    /// </summary>
    private bool _isBusy;
    private bool _isSuccess;
    /// <summary>
    /// URL from the last successful response. It is rendered only while _isSuccess holds.
    /// </summary>
    private string _pdfDownloadUrl = "";

    [Inject]
    private ISecurity _security { get; set; }

    /// <summary>
    /// Assigned by the reference capture in BuildRenderTree once Modal has been created. The Create
    /// PDF button calls OpenModal on it.
    /// </summary>
    private Modal modal { get; set; }

    private const string DownloadIconMarkup = "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"17.879\" height=\"16.57\" viewBox=\"0 0 17.879 16.57\">\r\n\t\t\t\t\t<g id=\"outline-download\" transform=\"translate(0 -17.25)\">\r\n\t\t\t\t\t\t<g id=\"Group_1358\" data-name=\"Group 1358\" transform=\"translate(0 17.25)\">\r\n\t\t\t\t\t\t\t<path id=\"Path_344\" data-name=\"Path 344\" d=\"M17.367,228.226a.51.51,0,0,0-.512.512V233.4a2.3,2.3,0,0,1-2.3,2.3H3.32a2.3,2.3,0,0,1-2.3-2.3v-4.735a.512.512,0,0,0-1.024,0V233.4a3.324,3.324,0,0,0,3.32,3.32H14.559a3.324,3.324,0,0,0,3.32-3.32v-4.659A.513.513,0,0,0,17.367,228.226Z\" transform=\"translate(0 -220.148)\" fill=\"#fff\"></path>\r\n\t\t\t\t\t\t\t<path id=\"Path_345\" data-name=\"Path 345\" d=\"M139.635,29.752a.516.516,0,0,0,.36.152.5.5,0,0,0,.36-.152l3.256-3.256a.512.512,0,0,0-.725-.725l-2.379,2.383V17.762a.512.512,0,0,0-1.024,0V28.155L137.1,25.772a.512.512,0,0,0-.725.725Z\" transform=\"translate(-131.056 -17.25)\" fill=\"#fff\"></path>\r\n\t\t\t\t\t\t</g>\r\n\t\t\t\t\t</g>\r\n\t\t\t\t</svg>\r\n\t\t\t";

    private const string GeneratingButtonMarkup = "<button type=\"button\" class=\"create-pdf__modal__generating-btn btn col btn-primary remove-btn-outline\">\r\n          Generating PDF\r\n          <img class=\"ml-1\" style=\"height: 20px\" src=\"Assets/loading_bars_white.gif\" alt=\"loading\">\r\n        </button>\r\n";

    /// <summary>
    /// Title, Body and Footer are fragments of this component. Each re-render of this component
    /// hands Modal fresh fragments that read the current selection and flags.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "class", "create-pdf remove-btn-style remove-btn-outline");
        builder.AddAttribute(2, "type", "button");
        // The lambda reads modal at click time, after the first render, by which point the
        // reference capture has assigned it.
        builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { modal.OpenModal(); }));
        builder.AddMarkupContent(4, "\r\n\tCreate PDF\r\n");
        builder.CloseElement();
        builder.AddMarkupContent(5, "\r\n\r\n");

        builder.OpenComponent<Modal>(6);
        builder.AddAttribute(7, "Title", (RenderFragment)(titleBuilder => titleBuilder.AddContent(8, "Create PDF")));
        builder.AddAttribute(9, "Body", (RenderFragment)BuildModalBody);
        builder.AddAttribute(44, "Footer", (RenderFragment)BuildModalFooter);
        builder.AddComponentReferenceCapture(69, value => modal = (Modal)value);
        builder.CloseComponent();
    }

    private void BuildModalBody(RenderTreeBuilder body)
    {
        body.AddMarkupContent(10, "\r\n\r\n\t\t");
        body.AddMarkupContent(11, "<p class=\"create-pdf__modal__text\">Select the commentary items below to combine into a downloadable PDF file.</p>\r\n\t\t");
        body.OpenElement(12, "div");
        body.AddAttribute(13, "class", "d-flex");
        body.AddMarkupContent(14, "\r\n\t\t\t");
        body.OpenElement(15, "span");
        body.AddAttribute(16, "class", "align-items-center ml-auto mb-1 mt-3");
        body.AddMarkupContent(17, "\r\n\t\t\t\t");
        body.OpenComponent<ToggleSwitch>(18);
        body.AddAttribute(19, "ToggleName", "Select all");
        // Only a name and the callback are passed, so the switch is not told about selections made
        // one box at a time.
        body.AddAttribute(20, "OnChangeCallback", EventCallback.Factory.Create<bool>(this, ToggleSelectAll));
        body.CloseComponent();
        body.AddMarkupContent(21, "\r\n\t\t\t");
        body.CloseElement();
        body.AddMarkupContent(22, "\r\n\t\t");
        body.CloseElement();
        body.AddMarkupContent(23, "\r\n\r\n\t\t");

        body.OpenElement(24, "div");
        body.AddAttribute(25, "class", "create-pdf__list");
        body.AddMarkupContent(26, "\r\n");
        // Each commentary gets a hidden checkbox and a button-styled label. The label's for points
        // at the checkbox id, so clicking the label toggles the box and raises onchange. The same
        // sequence numbers repeat for every item.
        foreach (var commentary in Commentaries)
        {
            body.AddMarkupContent(27, "\t\t\t\t");
            body.OpenElement(28, "input");
            body.AddAttribute(29, "id", commentary.CommentaryGuid);
            body.AddAttribute(30, "type", "checkbox");
            // The lambda captures this iteration's commentary, so each box reports its own Id. For
            // a checkbox, Value carries a bool, which SelectPdf casts.
            body.AddAttribute(31, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, args => { SelectPdf(commentary.Id, args.Value); }));
            // Recomputed on each render, so after ToggleSelectAll the boxes follow the list.
            body.AddAttribute(32, "checked", _commentaryIds.Contains(commentary.Id));
            body.AddAttribute(33, "hidden", true);
            body.CloseElement();
            body.AddMarkupContent(34, "\r\n\t\t\t\t");
            body.OpenElement(35, "label");
            body.AddAttribute(36, "for", commentary.CommentaryGuid);
            body.AddAttribute(37, "class", "btn btn-block btn-primary create-pdf__button remove-btn-outline");
            body.AddMarkupContent(38, "\r\n\t\t\t\t\t");
            body.AddContent(39, commentary.Title);
            body.AddMarkupContent(40, "\r\n\t\t\t\t");
            body.CloseElement();
            body.AddMarkupContent(41, "\r\n");
        }
        body.AddMarkupContent(42, "\t\t");
        body.CloseElement();
        body.AddMarkupContent(43, "\r\n\r\n\t");
    }

    private void BuildModalFooter(RenderTreeBuilder footer)
    {
        footer.AddMarkupContent(45, "\r\n\t\t");
        footer.OpenElement(46, "div");
        footer.AddAttribute(47, "class", "row m-0");
        footer.AddMarkupContent(48, "\r\n\r\n\t\r\n");
        // Order matters here. _isBusy alone selects the placeholder, and the link needs both a
        // success and no request running.
        if (_isSuccess && !_isBusy)
        {
            footer.AddMarkupContent(49, "\t\t\t");
            footer.OpenElement(50, "a");
            footer.AddAttribute(51, "href", _pdfDownloadUrl);
            footer.AddAttribute(52, "class", "create-pdf__modal__apply-btn btn col btn-primary remove-btn-outline");
            footer.AddAttribute(53, "target", "_blank");
            // The link opens in a new tab, and rel keeps the new page from reaching this window
            // through window.opener.
            footer.AddAttribute(54, "rel", "noopener noreferrer");
            footer.AddMarkupContent(55, "\r\n\t\t\t\tDownload\r\n\t\t\t\t");
            footer.AddMarkupContent(56, DownloadIconMarkup);
            footer.CloseElement();
            footer.AddMarkupContent(57, "\r\n");
        }
        else if (_isBusy)
        {
            footer.AddMarkupContent(58, "\t\t    ");
            footer.AddMarkupContent(59, GeneratingButtonMarkup);
        }
        else
        {
            footer.AddMarkupContent(60, "\t\t    ");
            footer.OpenElement(61, "button");
            footer.AddAttribute(62, "type", "button");
            footer.AddAttribute(63, "class", "create-pdf__modal__apply-btn btn col btn-primary remove-btn-outline");
            // DownloadPdf returns a Task. The component therefore re-renders when the handler
            // first yields, showing the generating markup, and again when the handler completes.
            footer.AddAttribute(64, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DownloadPdf));
            footer.AddMarkupContent(65, "\r\n          Generate PDF\r\n        ");
            footer.CloseElement();
            footer.AddMarkupContent(66, "\r\n");
        }
        footer.AddMarkupContent(67, "\t\t");
        footer.CloseElement();
        footer.AddMarkupContent(68, "\r\n\r\n\t");
    }
    
    /// <summary>
    /// Adds or removes one id according to the checkbox's bool value, and ignores an id already in
    /// the wanted state. It then clears both flags so the footer returns to Generate. Example: with
    /// ids [3, 7], unchecking 7 gives [3].
    /// </summary>
    private void SelectPdf(int commentaryId, object checkedValue)
    {
        if ((bool)checkedValue == true)
        {
            if (!_commentaryIds.Contains(commentaryId))
            {
                _commentaryIds.Add(commentaryId);
            }
        }
        else
        {
            if (_commentaryIds.Contains(commentaryId))
            {
                _commentaryIds.Remove(commentaryId);
            }
        }
        _isSuccess = false;
        _isBusy = false;
	}

    /// <summary>
    /// Applies the switch value to every listed commentary. True appends each missing id after
    /// those already picked, and false removes each listed id. Example: ids [7] with commentaries
    /// 3, 7 and 9, switched on, gives [7, 3, 9].
    /// </summary>
    private void ToggleSelectAll(bool value)
    {
        foreach (var commentary in Commentaries)
        {
            if (value == true)
            {
                if (!_commentaryIds.Contains(commentary.Id))
                {
                    _commentaryIds.Add(commentary.Id);
                }
            }
            else
            {
                if (_commentaryIds.Contains(commentary.Id))
                {
                    _commentaryIds.Remove(commentary.Id);
                }
            }
        }
        _isSuccess = false;
        _isBusy = false;
    }

    /// <summary>
    /// Does nothing when the selection is empty or while a request runs. Otherwise it sets _isBusy,
    /// awaits a URL for the selected ids, and stores the response's success flag and URL, which
    /// decide the footer on the next render.
    /// </summary>
    private async Task DownloadPdf()
	{
		if(_commentaryIds.Count > 0)
		{
            if (_isBusy) { return; }
            _isBusy = true;
            _isSuccess = false;
       
            // Site must be the exact name of a CaldarenSite member; Enum.Parse throws otherwise,
            // and a null Site throws on ToString. A failure is shown and, like an unsuccessful
            // response, leaves the Generate button, so the user can try again.
            try
            {
                var response = await _security.GenerateCommentaryPdfUrlResponse((CaldarenSite)Enum.Parse(typeof(CaldarenSite), Site.ToString()), IdeaGuid, _commentaryIds);
                _isSuccess = response.success;
                _pdfDownloadUrl = response.url;
            }
            catch (Exception e)
            {
                ErrorComponent.ShowError(e.Message, e.StackTrace);
            }
            _isBusy = false;
        }
    }
}
