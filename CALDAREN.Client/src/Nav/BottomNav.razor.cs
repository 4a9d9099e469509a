/*
 * Renders the fixed bottom navigation bar, which is hidden from the large breakpoint up, with
 * Home, Favourites and Global links and two buttons that open modal dialogs. The Ideas modal lists
 * idea-type links built from the current site. The More modal holds alerts, account, sign-out and
 * a disclaimer link. Both modals are captured by reference during render, so the click handlers
 * that open and close them depend on the first render having assigned those fields. The More
 * button refreshes the disclaimer link from the site by calling SetDisclaimer just before the
 * modal opens.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using System.Threading.Tasks;
using CALDAREN.Client.Components;
using CALDAREN.Client.State;
using CALDAREN.Shared.Enums;

namespace CALDAREN.Client.Nav
{
    public class BottomNav : ViewModelBase
    {
        [Inject] private SignOutSessionStateManager SignOutManager { get; set; }
        [Inject] private NavigationManager Navigation { get; set; }

        /// <summary>
        /// Assigned by the reference captures at the end of BuildRenderTree, so these are null
        /// until the first render completes.
        /// </summary>
        private Modal moreModal{ get; set; }
        private Modal ideasModal { get; set; }

        /// <summary>
        /// LinkButtonClass styles the Ideas and More buttons in the bar, while MoreButtonClass and
        /// IdeaButtonClass style the entries inside the two modals.
        /// </summary>
        private const string LinkButtonClass = "bottom-nav__link-btns remove-btn-style remove-btn-outline p-0";
        private const string MoreButtonClass = "btn btn-block btn-primary bottom-nav__more-button remove-btn-outline";
        private const string IdeaButtonClass = "btn btn-block btn-primary bottom-nav__button remove-btn-outline";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "nav");
            builder.AddAttribute(1, "class", "bottom-nav navbar fixed-bottom d-flex justify-content-around d-block d-lg-none text-center");

            builder.OpenElement(2, "a");
            // Built from the site enum's name, so a site of Eu links to /Eu/dashboard, unlike the
            // fixed Favourites and Global links below.
            builder.AddAttribute(3, "href", "/" + Model.CaldarenSite.ToString() + "/dashboard");
            builder.AddMarkupContent(4, "<svg><use xlink:href=\"Assets/home.svg#home\"></use></svg><div>Home</div>");
            builder.CloseElement();

            builder.AddMarkupContent(5, "<a href=\"/favourites\"><svg><use xlink:href=\"Assets/star.svg#star\"></use></svg><div>Favourites</div></a>");
            builder.AddMarkupContent(6, "<a href=\"/global\"><svg><use xlink:href=\"Assets/globe.svg#globe\"></use></svg><div>Global</div></a>");

            builder.OpenElement(7, "button");
            builder.AddAttribute(8, "class", LinkButtonClass);
            builder.AddAttribute(9, "type", "button");
            builder.AddAttribute<MouseEventArgs>(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { ideasModal.OpenModal(); }));
            builder.AddMarkupContent(11, "<svg><use xlink:href=\"Assets/profits.svg#profits\"></use></svg><div>Ideas</div>");
            builder.CloseElement();

            builder.OpenElement(12, "button");
            builder.AddAttribute(13, "class", LinkButtonClass);
            builder.AddAttribute(14, "type", "button");
            builder.AddAttribute<MouseEventArgs>(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                // Runs before the modal opens so BuildMoreBody renders the disclaimer link for the
                // current site. If the site matches no case, the previous value stays.
                SetDisclaimer();
                moreModal.OpenModal();
            }));
            builder.AddMarkupContent(16, "<svg class=\"bottom-nav__more\"><use xlink:href=\"Assets/more.svg#more\"></use></svg>");
            // The alert count badge sits inside the More button and is repeated beside the Alerts
            // entry in the modal.
            builder.OpenComponent<AlertCount>(17);
            builder.CloseComponent();
            builder.AddMarkupContent(18, "<div class=\"bottom-nav__more-text\">More</div>");
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenComponent<Modal>(19);
            // The method is cast to RenderFragment so the modal renders it as its body. This modal
            // gets no Title, unlike the Ideas modal.
            builder.AddAttribute(20, "Body", (RenderFragment)BuildMoreBody);
            builder.AddComponentReferenceCapture(21, value => moreModal = (Modal)value);
            builder.CloseComponent();

            builder.OpenComponent<Modal>(22);
            builder.AddAttribute(23, "Title", (RenderFragment)(title => title.AddContent(0, "Ideas")));
            builder.AddAttribute(24, "Body", (RenderFragment)BuildIdeasBody);
            builder.AddComponentReferenceCapture(25, value => ideasModal = (Modal)value);
            builder.CloseComponent();
        }

        private void BuildMoreBody(RenderTreeBuilder body)
        {
            body.OpenElement(0, "a");
            body.AddAttribute(1, "href", "/alerts");
            body.AddAttribute(2, "class", MoreButtonClass);
            // Each entry closes the modal on click, while its href still performs the navigation.
            body.AddAttribute<MouseEventArgs>(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { moreModal.CloseModal(); }));
            body.OpenComponent<AlertCount>(4);
            body.CloseComponent();
            body.AddContent(5, " Alerts ");
            body.CloseElement();

            body.OpenElement(6, "a");
            body.AddAttribute(7, "href", "/myaccount");
            body.AddAttribute(8, "class", MoreButtonClass);
            body.AddAttribute<MouseEventArgs>(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { moreModal.CloseModal(); }));
            body.AddContent(10, "My Account");
            body.CloseElement();

            body.OpenElement(11, "button");
            body.AddAttribute(12, "type", "button");
            body.AddAttribute(13, "class", MoreButtonClass);
            body.AddAttribute<MouseEventArgs>(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs eventArgs) =>
            {
                // Sign-out is started without awaiting, so the modal closes at once while
                // BeginSignOut goes on to navigate after the state is stored.
                _ = BeginSignOut(eventArgs);
                moreModal.CloseModal();
            }));
            body.AddContent(15, "Sign out");
            body.CloseElement();

            body.OpenElement(16, "div");
            body.AddAttribute(17, "class", "text-center mt-3");
            body.OpenElement(18, "a");
            // Null until SetDisclaimer has run, which the More button does before opening this
            // modal.
            body.AddAttribute(19, "href", _disclaimer);
            body.AddAttribute(20, "class", "bottom-nav__disclaimers");
            body.AddAttribute(21, "target", "_blank");
            body.AddAttribute(22, "rel", "noopener noreferrer");
            body.AddAttribute<MouseEventArgs>(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { SetDisclaimer(); }));
            body.AddContent(24, "Disclaimers & Disclosures");
            body.CloseElement();
            body.CloseElement();
        }

        private void BuildIdeasBody(RenderTreeBuilder body)
        {
            // For example, a site value of Eu gives "/Eu/ma".
            var sitePath = "/" + Model.CaldarenSite.ToString();

            body.AddMarkupContent(0, "<p class=\"bottom-nav__modal-text\">Browse by idea type by making a selection below</p>");
            // The plain and archived entries share one route, and the flag set on Model before the
            // modal closes tells which list to show. HC and SC pass null because they have no
            // archived variant.
            AddIdeaLink(body, sitePath + "/ma", "MA", "Merger Arbitrage", () => Model.ShowMAArchived = false);
            AddIdeaLink(body, sitePath + "/ma", "MA", "Merger Arbitrage (Archived)", () => Model.ShowMAArchived = true);
            AddIdeaLink(body, sitePath + "/hc", "HC", "Holding Companies", null);
            AddIdeaLink(body, sitePath + "/ss", "SS", "Special Situations", () => Model.ShowSSArchived = false);
            AddIdeaLink(body, sitePath + "/ss", "SS", "Special Situations (Archived)", () => Model.ShowSSArchived = true);
            AddIdeaLink(body, sitePath + "/sc", "SC", "Share Class", null);
        }

        /// <summary>
        /// Emits one anchor holding an initial badge followed by the label. beforeClose may be null
        /// and is then skipped; when given, it runs before the modal closes, so Model is updated by
        /// the time the click finishes.
        /// </summary>
        private void AddIdeaLink(RenderTreeBuilder body, string href, string initial, string text, Action beforeClose)
        {
            body.OpenElement(1, "a");
            body.AddAttribute(2, "href", href);
            body.AddAttribute(3, "class", IdeaButtonClass);
            body.AddAttribute<MouseEventArgs>(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                beforeClose?.Invoke();
                ideasModal.CloseModal();
            }));
            body.OpenElement(5, "div");
            body.AddAttribute(6, "class", "bottom-nav__button__initial");
            body.AddContent(7, initial);
            body.CloseElement();
            body.AddContent(8, text);
            body.CloseElement();
        }

        /// <summary>
        /// The sign-out state is awaited and stored first, and only then does the app navigate to
        /// the authentication logout route, which completes the sign-out.
        /// </summary>
        private async Task BeginSignOut(MouseEventArgs args)
        {
            await SignOutManager.SetSignOutState();
            Navigation.NavigateTo("authentication/logout");
        }

        #region Footers

        private string _disclaimer { get; set; }
        /// <summary>
        /// Maps the site to its regional disclaimer document. Any other site value leaves
        /// _disclaimer unchanged, which is null if no earlier call matched.
        /// </summary>
        private void SetDisclaimer()
        {
            switch (Model.CaldarenSite)
            {
                case CaldarenSite.Asia:
                    _disclaimer = "https://region-one.example/layoutimages/Asia_Disclaimer.pdf";
                    break;
                case CaldarenSite.Eu:
                    _disclaimer = "https://region-two.example/layoutimages/EU_Disclaimer.pdf";
                    break;
                case CaldarenSite.Usa:
                    _disclaimer = "https://region-three.example/layoutimages/US_Disclaimer.pdf";
                    break;
                default:
                    break;
            }
        }

        #endregion
    }
}
