/*
 * Root page for signed-in users that redirects at once to the current site's dashboard.
 */
using System;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using CALDAREN.Client.State;
using CALDAREN.Shared.Enums;

namespace CALDAREN.Client.Pages
{
	[Authorize]
	[Route("/")]
	public class Index : ViewModelBase
	{
		[Inject] NavigationManager navManager { get; set; }

		protected override void OnInitialized()
		{
			// No leading slash, so the path resolves against the base URI: a site named X gives
			// X/dashboard.
			var navStr = Model.CaldarenSite.ToString() + "/dashboard";
			navManager.NavigateTo(navStr);
		}
	}
}
