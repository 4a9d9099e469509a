/*
 * Renders the site header as a Blazor component: a logo link home, three region buttons, a
 * favourites button, an alerts link with a count, an account link, sign-out, a search modal for
 * small screens and a hidden no-access modal. The region buttons call SetSite, which asks Model
 * whether the user may use that region and either stores it and navigates to its dashboard or
 * opens the modal captured into noAccessModal while rendering. Sign-out stores sign-out state
 * before moving to the logout route. NavigationManager and SignOutSessionStateManager are injected
 * by the framework.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.AspNetCore.Components.Web;
using CALDAREN.Shared.Enums;
using CALDAREN.Client.Components;

namespace CALDAREN.Client.Nav
{
  /// <summary>
  /// Navigation header component that reads and writes Model from its base class; Model holds the
  /// selected region and answers the access check.
  /// </summary>
  public class SiteNav : CALDAREN.Client.State.ViewModelBase
  {
    /// <summary>
    /// Each builder call uses a fixed literal sequence number; the renderer matches frames between
    /// renders by these numbers, so any added call needs a number that does not clash with those
    /// already in use.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "site-nav d-flex");
        builder.AddMarkupContent(2, "\r\n  ");
        builder.AddMarkupContent(3, "<a href=\"/\">\r\n    <img class=\"site-nav__logo\" src=\"Assets/caldaren_logo_white.svg\" alt=\"caldaren logo\">\r\n    <span class=\"site-nav__company-name d-none d-sm-inline-block\">Harborview Capital</span>\r\n  </a>\r\n\r\n  ");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "mx-auto ml-md-5");
        builder.AddMarkupContent(6, "\r\n");
      // Only the button matching the current Model.CaldarenSite gets the active class; the others
      // get an empty string, so at most one region button is highlighted.
      string asiaActive = Model.CaldarenSite == CaldarenSite.Asia ? "site-nav__caldaren-site-btns__active" : "";
      string euActive = Model.CaldarenSite == CaldarenSite.Eu ? "site-nav__caldaren-site-btns__active" : "";
      string usaActive = Model.CaldarenSite == CaldarenSite.Usa ? "site-nav__caldaren-site-btns__active" : "";
        builder.AddContent(7, "      ");
        builder.OpenElement(8, "button");
        // With Model.CaldarenSite set to Eu, this button's class ends in a trailing space, while
        // the EU button's class ends in "site-nav__caldaren-site-btns__active".
        builder.AddAttribute(9, "class", "btn btn-primary site-nav__caldaren-site-btns remove-btn-outline " + asiaActive);
        builder.AddAttribute(10, "type", "button");
        // The lambda passes a fixed region, and using this as the callback receiver makes the
        // component re-render after the click, which recomputes the three active-class strings.
        builder.AddAttribute<MouseEventArgs>(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetSite(CaldarenSite.Asia)));
        builder.AddMarkupContent(12, "\r\n      \tASIA\r\n\t  ");
        builder.CloseElement();
        builder.AddMarkupContent(13, "\r\n      ");
        builder.OpenElement(14, "button");
        builder.AddAttribute(15, "class", "btn btn-primary site-nav__caldaren-site-btns remove-btn-outline " + euActive);
        builder.AddAttribute(16, "type", "button");
        builder.AddAttribute<MouseEventArgs>(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetSite(CaldarenSite.Eu)));
        builder.AddMarkupContent(18, "\r\n      \tEU\r\n\t  ");
        builder.CloseElement();
        builder.AddMarkupContent(19, "\r\n      ");
        builder.OpenElement(20, "button");
        builder.AddAttribute(21, "class", "btn btn-primary site-nav__caldaren-site-btns remove-btn-outline " + usaActive);
        builder.AddAttribute(22, "type", "button");
        builder.AddAttribute<MouseEventArgs>(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetSite(CaldarenSite.Usa)));
        builder.AddMarkupContent(24, "\r\n      \tUSA\r\n\t  ");
        builder.CloseElement();
        builder.AddMarkupContent(25, "\r\n  ");
        builder.CloseElement();
        builder.AddMarkupContent(26, "\r\n\r\n  ");
        builder.OpenElement(27, "button");
        builder.AddAttribute(28, "class", "ml-auto remove-btn-style remove-btn-outline d-none d-lg-inline-block");
        builder.AddAttribute(29, "type", "button");
        // GoToFavPage takes MouseEventArgs so it fits EventCallback<MouseEventArgs> without a
        // wrapping lambda.
        builder.AddAttribute<MouseEventArgs>(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoToFavPage));
        builder.AddMarkupContent(31, "\r\n    ");
        builder.AddMarkupContent(32, "<svg>\r\n      <use xlink:href=\"Assets/star.svg#star\"></use>\r\n    </svg>\r\n    ");
        builder.AddMarkupContent(33, "<span class=\"ml-1\">Favourites</span>\r\n  ");
        builder.CloseElement();
        builder.AddMarkupContent(34, "\r\n\r\n  ");
        builder.OpenElement(35, "a");
        builder.AddAttribute(36, "href", "/alerts");
        builder.AddAttribute(37, "class", "ml-2 site-nav__alerts remove-btn-style remove-btn-outline d-none d-lg-inline-block mr-2");
        builder.AddMarkupContent(38, "\r\n    ");
        builder.AddMarkupContent(39, "<svg>\r\n      <use xlink:href=\"Assets/bell.svg#bell\"></use>\r\n    </svg>\r\n    ");
        builder.AddMarkupContent(40, "<span>\r\n      Alerts\r\n    </span>\r\n    ");
        // AlertCount is rendered with no parameters, so it gets whatever it shows by itself.
        builder.OpenComponent<CALDAREN.Client.Components.AlertCount>(41);
        builder.CloseComponent();
        builder.AddMarkupContent(42, "\r\n  ");
        builder.CloseElement();
        builder.AddMarkupContent(43, "\r\n\r\n  ");
        // Static markup with no handler; navigation to /myaccount comes only from the anchor's
        // href.
        builder.AddMarkupContent(44, "<button class=\"remove-btn-style remove-btn-outline d-none d-lg-inline-block\">\r\n    <svg>\r\n      <use xlink:href=\"Assets/avatar.svg#avatar\"></use>\r\n    </svg>\r\n    <a class=\"site-nav__links\" href=\"/myaccount\">\r\n      My Account\r\n    </a>\r\n  </button>\r\n\r\n  ");
        builder.OpenElement(45, "button");
        builder.AddAttribute(46, "class", "ml-2 site-nav__links remove-btn-style remove-btn-outline d-none d-lg-inline-block");
        builder.AddAttribute(47, "type", "button");
        // BeginSignOut returns a Task, and the EventCallback awaits it before the component
        // re-renders.
        builder.AddAttribute<MouseEventArgs>(48, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, BeginSignOut));
        builder.AddMarkupContent(49, "\r\n    ");
        builder.AddMarkupContent(50, "<svg>\r\n      <use xlink:href=\"Assets/padlock.svg#padlock\"></use>\r\n    </svg>\r\n    ");
        builder.AddMarkupContent(51, "<span>Sign out</span>\r\n  ");
        builder.CloseElement();
        builder.AddMarkupContent(52, "\r\n\r\n  ");
        builder.OpenElement(53, "div");
        builder.AddAttribute(54, "class", "ml-0 d-lg-none");
        builder.AddMarkupContent(55, "\r\n    ");
        builder.OpenComponent<CALDAREN.Client.Components.SearchModal>(56);
        builder.CloseComponent();
        builder.AddMarkupContent(57, "\r\n  ");
        builder.CloseElement();
        builder.AddMarkupContent(58, "\r\n");
        builder.CloseElement();
        builder.AddMarkupContent(59, "\r\n\r\n\r\n");
        // Modal gets three render fragments, Title, Body and Footer, and decides itself when to
        // show them.
        builder.OpenComponent<CALDAREN.Client.Components.Modal>(60);
        builder.AddAttribute(61, "Title", (RenderFragment)((title) => {
            title.AddMarkupContent(62, "\r\n\t\t");
            title.AddMarkupContent(63, "<h3 class=\"modal-title\">Additional access required</h3>\r\n\t");
        }
        ));
        builder.AddAttribute(64, "Body", (RenderFragment)((body) => {
            body.AddMarkupContent(65, "\r\n\t\t");
            body.AddMarkupContent(66, "<p>Your account doesn\'t have access to this region.</p>\r\n\r\n              \r\n        ");
            body.AddMarkupContent(67, "<p>\r\n\t\t\tPlease speak to your account manager who can help\r\n\t\t\tprovide access to our other regional services\r\n\t\t</p>\r\n\t");
        }
        ));
        builder.AddAttribute(68, "Footer", (RenderFragment)((footer) => {
            footer.AddMarkupContent(69, "\r\n\t\t");
            footer.OpenElement(70, "button");
            footer.AddAttribute(71, "type", "button");
            footer.AddAttribute(72, "class", "no-access-modal__close btn btn-block text-white remove-btn-outline");
            footer.AddAttribute(73, "data-dismiss", "modal");
            footer.AddAttribute(74, "aria-label", "Close");
            // noAccessModal.CloseModal is read each time the footer fragment runs, not when
            // BuildRenderTree adds the Footer attribute.
            footer.AddAttribute<MouseEventArgs>(75, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, noAccessModal.CloseModal));
            footer.AddMarkupContent(76, "\r\n\t\t\tClose\r\n\t\t");
            footer.CloseElement();
            footer.AddMarkupContent(77, "\r\n    ");
        }
        ));
        // Stores the rendered Modal instance so SetSite can call OpenModal on it later; this
        // capture is the only place noAccessModal is assigned.
        builder.AddComponentReferenceCapture(78, (value) => {
            noAccessModal = (CALDAREN.Client.Components.Modal)value;
        }
        );
        builder.CloseComponent();
    }

	/// <summary>
	/// Holds the no-access Modal instance; it is null until the reference capture in
	/// BuildRenderTree has run.
	/// </summary>
	private Modal noAccessModal { get; set; }

	/// <summary>
	/// Handles a region button click; a region without access never changes the selection or the
	/// URL.
	/// </summary>
	void SetSite(CaldarenSite site) 
	{
		// A region the user cannot access leaves Model.CaldarenSite unchanged and shows the
		// no-access modal instead of navigating.
		if(Model.UserHasSiteAccess(site)){
			// Assigned before navigating because the route below interpolates Model.CaldarenSite,
			// not the site parameter.
			Model.CaldarenSite = site;
			// The route is relative and built from the enum name, e.g. CaldarenSite.Eu navigates
			// to "Eu/dashboard" under the app base path. Renaming an enum member therefore changes
			// the URL.
			Navigation.NavigateTo($"{Model.CaldarenSite}/dashboard");
		}else {
			// Model.CaldarenSite is left as it was, so after the re-render the previously active
			// button stays highlighted.
			noAccessModal.OpenModal();
		}
	}

	/// <summary>
	/// The logout route checks for the state stored by SetSignOutState, so that await must finish
	/// before navigating; reversing the two steps would reach logout without that state.
	/// </summary>
	async Task BeginSignOut(MouseEventArgs args)
    {
        await SignOutManager.SetSignOutState();
        Navigation.NavigateTo("authentication/logout");
	}

	void GoToFavPage(MouseEventArgs args)
    {
        // Unlike the relative region dashboard route, this path starts with a slash and so does
        // not depend on the current region segment.
        Navigation.NavigateTo("/favourites");
    }

	/// <summary>
	/// Filled in by the framework before the component is used; it is read only by BeginSignOut.
	/// </summary>
	[Inject]
	SignOutSessionStateManager SignOutManager {get;set;}

	 /// <summary>
	 /// Used for every navigation in this component: region dashboards, favourites and logout.
	 /// </summary>
	 [Inject] NavigationManager Navigation { get; set; }
  }
}
