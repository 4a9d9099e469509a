/*
 * Redirects to the current site's dashboard, like the root page, but carries no Authorize
 * attribute.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using CALDAREN.Client.State;
using CALDAREN.Shared.Enums;

namespace CALDAREN.Client.Pages
{
	[Route("/landingredirect")]
	public class Landingredirect : ViewModelBase
	{
		[Inject] NavigationManager navManager { get; set; }

		protected override void OnInitialized()
		{
			// Relative path built from the site enum name, for example X/dashboard for a site
			// named X.
			var navStr = Model.CaldarenSite.ToString() + "/dashboard";
			navManager.NavigateTo(navStr);
		}
	}
}
