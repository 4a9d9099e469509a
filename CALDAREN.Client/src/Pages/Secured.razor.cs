/*
 * Provides a sign-out action for a page that requires an authenticated user. It records sign-out
 * state, then navigates to the logout route.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using System.Threading.Tasks;
using CALDAREN.Client.Nav;

namespace CALDAREN.Client.Pages
{
    [Authorize]
    public partial class Secured
    {
        [Inject]
        private SignOutSessionStateManager SignOutManager { get; set; }
        [Inject]
        private NavigationManager Navigation { get; set; }


        private async Task BeginSignOut(MouseEventArgs args)
        {
            // The sign-out state must be set before navigating, because the WebAssembly logout
            // flow expects it.
            await SignOutManager.SetSignOutState();
            Navigation.NavigateTo("authentication/logout");
        }
    }
}
