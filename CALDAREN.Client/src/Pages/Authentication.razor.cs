/*
 * Handles the /authentication routes by passing the action to the library's
 * RemoteAuthenticatorView, which carries out the sign-in or sign-out flow and shows one of the
 * status panels below for each stage. After a successful sign-in the page loads the user's active
 * device, preferences and site accesses in parallel into the shared Model. After sign-out it
 * resets those same Model values.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CALDAREN.Client.Interfaces;
using CALDAREN.Client.State;
using CALDAREN.Shared.Models;

namespace CALDAREN.Client.Pages
{
    /// <summary>
    /// The route segment binds to Action, such as the "login" value used in the links below, and
    /// tells the authenticator which flow to run.
    /// </summary>
    [Route("/authentication/{action}")]
    public class Authentication : ViewModelBase
    {
        [Inject] ISecurity _security { get; set; }
        [Inject] IPreferences _preferences { get; set; }
        [Inject] IJSRuntime JS { get; set; }
        [Parameter] public string Action { get; set; } // Set by the router
        /// <summary>
        /// Cascaded sign-in state; OnLogInSucceeded awaits it to read the current user.
        /// </summary>
        [CascadingParameter] public Task<AuthenticationState> AuthenticationState { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RemoteAuthenticatorView>(0);
            builder.AddAttribute(1, "Action", Action);
            builder.AddAttribute(2, "OnLogInSucceeded", EventCallback.Factory.Create<RemoteAuthenticationState>(this, OnLogInSucceeded));
            builder.AddAttribute(3, "OnLogOutSucceeded", EventCallback.Factory.Create<RemoteAuthenticationState>(this, OnLogOutSucceeded));

            // Page you get to after log in
            builder.AddAttribute(4, "LoggingIn", StatusPanel(
                "<h4 style=\"color: #fff;\">Logging in <img class=\"ml-1\" style=\"height: 20px\" src=\"Assets/loading_bars_white.gif\" alt=\"loading\"></h4>"));

            // Page you get to after clicking log in link while logged In
            builder.AddAttribute(5, "CompletingLoggingIn", StatusPanel(
                "<h4 style=\"color: #fff;\">Login completed</h4>"));

            // The failure message passed in is ignored, so every failure shows the same panel with
            // a link back to the login route.
            builder.AddAttribute(6, "LogInFailed", (RenderFragment<string>)(message => StatusPanel(
                "<h4 style=\"color: #fff;\">Login failed</h4><a style=\"color: #fff;\" href=\"/authentication/login\">Click here to login</a>")));

            builder.AddAttribute(7, "LogOut", StatusPanel(
                "<h4 style=\"color: #fff;\">Logging Out</h4>"));

            builder.AddAttribute(8, "CompletingLogOut", StatusPanel(
                "<h4 style=\"color: #fff;\">Completing Log Out</h4>"));

            builder.AddAttribute(9, "LogOutSucceeded", StatusPanel(
                "<h4 style=\"color: #fff;\">You've been successfully logged out</h4><a style=\"color: #fff;\" href=\"/authentication/login\">Go here to login</a>"));

            builder.CloseComponent();
        }

        /// <summary>
        /// Wraps the given HTML in a full-height dark panel centered on both axes; every status
        /// fragment above shares this frame.
        /// </summary>
        private static RenderFragment StatusPanel(string content)
        {
            return panelBuilder => panelBuilder.AddMarkupContent(0,
                "<div style=\"height: 100vh; background-color: #313c64; overflow: hidden;\">" +
                "<div class=\"row h-100 justify-content-center align-items-center\">" +
                "<div class=\"col-12 text-center\">" +
                content +
                "</div></div></div>");
        }

        private async Task OnLogInSucceeded()
        {
            var user = (await AuthenticationState).User;

            var tasks = new List<Task>();
            if (user.Identity.IsAuthenticated)
            {
                // The three loads start together through Task.Run, and each writes its own Model
                // property and re-renders, so each value shows as soon as it arrives.
                Task deviceTask = Task.Run(async () =>
                {
                    Model.ActiveUserDevice = await _security.SetActiveUserDevice();
                    StateHasChanged();
                });
                tasks.Add(deviceTask);

                Task preferencesTask = Task.Run(async () =>
                {
                    Model.UserPreferences = await _preferences.GetUserPreferences();

                    StateHasChanged();
                });
                tasks.Add(preferencesTask);

                Task siteAccessesTask = Task.Run(async () =>
                {
                    Model.UserSiteAccesses = await _security.GetUserSiteAccesses();

                    StateHasChanged();
                });
                tasks.Add(siteAccessesTask);

                // WhenAll finishes once all three loads have ended; an exception from any of them
                // is raised here after the rest complete.
                await Task.WhenAll(tasks);

                StateHasChanged();
            }

            // Also re-renders when the user is not authenticated and none of the loads ran.
            StateHasChanged();
        }

        /// <summary>
        /// Clears the user's device and preferences and replaces site accesses with an empty list,
        /// then re-renders.
        /// </summary>
        private async void OnLogOutSucceeded()
        {
            await Task.Run(() =>
            {
                Model.ActiveUserDevice = null;
                Model.UserSiteAccesses = new List<UserSiteAccess>();
                Model.UserPreferences = null;

                StateHasChanged();
            });
        }
    }
}
