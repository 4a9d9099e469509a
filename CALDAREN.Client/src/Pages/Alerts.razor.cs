/*
 * Shows the signed-in user's alerts as a card list that loads more pages as the reader scrolls,
 * with a header switch for including already read alerts. On start the page subscribes to the
 * model's property changes and loads page 1; flipping the switch clears the list and reloads page
 * 1 from the service. Each page 1 load also marks every alert read and refreshes the unread count
 * kept on the shared Model. More pages are appended by LoadMoreAlerts, which the InfiniteScroll
 * component calls when an empty target element at the end of the list scrolls into view. Research
 * cards get their link from GenerateUrl, which writes into one shared field as each card is drawn.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Sve.Blazor.InfiniteScroll.Components;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using CALDAREN.Client.Components;
using CALDAREN.Client.Interfaces;
using CALDAREN.Shared.Enums;
using CALDAREN.Shared.Models;

namespace CALDAREN.Client.Pages
{
    /// <summary>
    /// Only authorized users can reach this page, at the /alerts route.
    /// </summary>
    [Authorize, Route("/alerts")]
    public class Alerts : State.ViewModelBase
    {
        [Inject] IJSRuntime jsRuntime { get; set; }
        [Inject] ISecurity _security { get; set; }
        [Inject] IAlerts _alertsService { get; set; }
        /// <summary>
        /// Page size for every request, both the first load and each LoadMoreAlerts call.
        /// </summary>
        int ITEMS_PER_PAGE = 20;
        /// <summary>
        /// Number of the last page requested. GetPageData sets it to the page it loaded,
        /// LoadMoreAlerts advances it, and a failed fetch rolls it back.
        /// </summary>
        int pageCount;
        /// <summary>
        /// Total alert count reported with page 1, used by LoadMoreAlerts to stop asking once every
        /// alert is in the list.
        /// </summary>
        int alertsTotalCount;
        /// <summary>
        /// One value shared by every research card: GenerateUrl overwrites it for each unlocked
        /// card just before that card's href is written, so each anchor keeps the URL current at
        /// that moment.
        /// </summary>
        private string _downloadUrl;
        /// <summary>
        /// Null means page 1 has not arrived yet, so skeletons are drawn; an empty list means the
        /// load returned nothing.
        /// </summary>
        private List<AlertDto> _alerts;
        private PagedResult<AlertDto> _alertsPaged;

        [CascadingParameter(Name = "ErrorComponent")]
        protected IErrorComponent ErrorComponent { get; set; }

        bool IsExpanded { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Nav.Header>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(headerBuilder =>
            {
                headerBuilder.OpenComponent<Nav.TablesPageNav>(2);
                headerBuilder.AddAttribute(3, "ChildContent", (RenderFragment)(navBuilder =>
                {
                    navBuilder.OpenComponent<ToggleSwitch>(4);
                    navBuilder.AddAttribute(5, "ToggleName", "Show read alerts");
                    // The switch reflects Model.ShowReadAlerts, and changing it runs
                    // ToggleShowReadAlerts with the new value.
                    navBuilder.AddAttribute(6, "OnChangeCallback", EventCallback.Factory.Create<bool>(this, ToggleShowReadAlerts));
                    navBuilder.AddAttribute(7, "IsSelected", Model.ShowReadAlerts);
                    navBuilder.CloseComponent();
                }));
                headerBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.AddMarkupContent(8, "\n\n<div class=\"alerts__nav-margin\"></div>\n\n");

            builder.OpenElement(9, "main");
            builder.AddAttribute(10, "class", "alerts");

            // The target id must match the empty div that RenderAlertList writes after the cards,
            // so reaching the bottom of the list triggers LoadMoreAlerts; the event's bool
            // argument is ignored.
            builder.OpenComponent<InfiniteScroll>(11);
            builder.AddAttribute(12, "ObserverTargetId", "observerTarget");
            builder.AddAttribute(13, "ObservableTargetReached", EventCallback.Factory.Create<bool>(this, e => LoadMoreAlerts()));
            builder.AddAttribute(14, "ChildContent", (RenderFragment)RenderAlertList);
            builder.CloseComponent();

            builder.OpenComponent<PremiumLockedModal>(15);
            builder.CloseComponent();

            builder.CloseElement();
        }

        /// <summary>
        /// Draws one of three states: ten placeholder cards while _alerts is null, an empty message
        /// with a button to show read alerts, or one card per alert.
        /// </summary>
        private void RenderAlertList(RenderTreeBuilder builder)
        {
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "alerts__main-content row m-0 p-0");
            builder.AddMarkupContent(22, "<h4 class=\"col-12 m-2\">Alerts</h4>\n");

            if (_alerts == null)
            {
                for (var i = 0; i < 10; i++)
                {
                    builder.OpenElement(23, "div");
                    builder.AddAttribute(24, "class", "col-12 m-0 p-0");
                    builder.OpenComponent<CommentaryCardSkeleton>(25);
                    builder.CloseComponent();
                    builder.CloseElement();
                }
            }
            else if (_alerts.Count() == 0)
            {
                builder.OpenElement(30, "div");
                builder.AddAttribute(31, "class", "col-12 text-center my-5");
                builder.AddMarkupContent(32, "<p>No new alerts, they will appear here when received</p>\n");
                builder.OpenElement(33, "button");
                builder.AddAttribute(34, "type", "button");
                builder.AddAttribute(35, "class", "btn btn-primary my-5");
                // Sets ShowReadAlerts to true, which reloads the list with read alerts included.
                builder.AddAttribute(36, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ToggleShowReadAlerts(true)));
                builder.AddContent(37, "Show read alerts");
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                foreach (AlertDto alert in _alerts)
                {
                    builder.OpenElement(40, "div");
                    builder.AddAttribute(41, "class", "alerts__alert-card col-12");
                    builder.OpenElement(42, "div");
                    builder.AddAttribute(43, "class", "alerts__alert-card__body");

                    // Alerts of any other type get an empty card body.
                    if (alert.Type == AlertType.Commentary)
                    {
                        builder.OpenComponent<CardTitle>(44);
                        builder.AddAttribute(45, "Title", alert.Commentary.Title);
                        builder.CloseComponent();

                        builder.OpenElement(46, "div");
                        builder.AddAttribute(47, "class", "alerts__alert-card__publish-date float-right");
                        builder.AddContent(48, alert.Date.ToString("dd MMM yyyy"));
                        builder.CloseElement();

                        builder.OpenElement(49, "p");
                        builder.AddAttribute(50, "class", "alerts__alert-card__text mx-2 mt-2");
                        // The commentary content is inserted as raw HTML through MarkupString
                        // rather than as encoded text.
                        builder.AddContent(51, (MarkupString)alert.Commentary.Content);
                        builder.CloseElement();
                    }
                    else if (alert.Type == AlertType.Research)
                    {
                        builder.OpenElement(52, "a");
                        // Each unlocked card gets its URL as it is drawn, so the first click opens
                        // it; a locked card has no href and its click opens the premium notice.
                        if (!alert.Resource.IsLocked) GenerateUrl(alert.Resource);
                        builder.AddAttribute(53, "href", alert.Resource.IsLocked ? null : _downloadUrl);
                        // Runs GenerateUrl again on click: for a locked resource this opens the
                        // premium modal.
                        builder.AddAttribute(54, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GenerateUrl(alert.Resource)));
                        builder.AddAttribute(55, "target", "_blank");
                        builder.AddAttribute(56, "rel", "noopener noreferrer");

                        builder.OpenComponent<CardTitle>(57);
                        builder.AddAttribute(58, "Title", alert.Resource.Title);
                        builder.CloseComponent();

                        builder.AddMarkupContent(59, "<div class=\"alerts__alert-card__btn\">LINK</div>\n");

                        builder.OpenElement(60, "div");
                        builder.AddAttribute(61, "class", "alerts__alert-card__publish-date float-right");
                        builder.AddContent(62, alert.Date.ToString("dd MMM yyyy"));
                        builder.CloseElement();

                        builder.CloseElement();
                    }

                    builder.CloseElement();
                    builder.CloseElement();
                }
            }

            // Must stay after the cards so it is the last element and only comes into view once
            // the list has scrolled to its end.
            builder.AddMarkupContent(63, "<div id=\"observerTarget\"></div>");
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            // Subscribed before the first load so a switch change during that load still triggers
            // a reload.
            Model.PropertyChanged += Model_PropertyChanged;
            await GetPageData(1);
        }

        void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Model.ShowReadAlerts))
            {
                // Clears the list in place rather than setting it to null, so until the reload
                // finishes the empty-list message is drawn instead of skeletons.
                _alerts?.Clear();
                // OnStateChanged is async void and not awaited: the reload completes later and
                // renders the page again itself.
                OnStateChanged();
                StateHasChanged();
            }
        }

        private async void OnStateChanged()
        {
            await GetPageData(1);
            StateHasChanged();
        }

        private async Task GetPageData(int page)
        {
            try
            {
                _alertsPaged = await _alertsService.GetAlertsPaged(page, ITEMS_PER_PAGE, Model.ShowReadAlerts);
                // Replaces the whole list, so a page 1 load discards any pages appended earlier.
                _alerts = _alertsPaged.Results.ToList();
                alertsTotalCount = _alertsPaged.TotalCount;
                pageCount = page;
                // Renders the fetched alerts before marking them read, so the list shows them as
                // they were fetched.
                StateHasChanged();

                await _alertsService.MarkAllAsReadAsync();
                // The unread count is stored on the shared Model, where other components can read
                // it.
                Model.UnreadAlertCount = await _alertsService.GetUnreadCount();
            }
            catch (Exception e) { ErrorComponent.ShowError(e.Message, e.StackTrace); }
        }

        protected async Task LoadMoreAlerts()
        {
            // Advances before the check, so the request below asks for the next page. Example with
            // 45 alerts and pages of 20: page 2 brings the count to 40, page 3 brings it to 45,
            // and after that the count check skips the fetch.
            pageCount++;

            if (_alerts != null && _alerts.Count < alertsTotalCount)
            {
                try
                {
                    _alertsPaged = await _alertsService.GetAlertsPaged(pageCount, ITEMS_PER_PAGE, Model.ShowReadAlerts);
                    _alerts.AddRange(_alertsPaged.Results.ToList());
                }
                catch (Exception e) { pageCount--; ErrorComponent.ShowError(e.Message, e.StackTrace); }
            }
        }

        private void ToggleShowReadAlerts(bool value)
        {
            // The reload happens in Model_PropertyChanged when the model reports this change.
            Model.ShowReadAlerts = value;
            StateHasChanged();
        }

        private void ExpandCard()
        {
            IsExpanded = true;
        }

        /// <summary>
        /// Locked resources open the premium modal instead of setting a URL. A download URL is
        /// generated when the resource has no Link; otherwise the Link itself is opened.
        /// </summary>
        private void GenerateUrl(IdeaResource item)
        {
            if (item.IsLocked)
            {
                jsRuntime.InvokeVoidAsync("bootstrapInteropt.showModal", "PremiumLockedModal");
            }
            else
            {
                if (string.IsNullOrEmpty(item.Link))
                {
                    _downloadUrl = _security.GenerateSecureFileUrl(item.Site, item.IdeaResourceGuid.ToString(), 10);
                }
                else
                {
                    _downloadUrl = item.Link;
                }
            }
        }
    }
}
