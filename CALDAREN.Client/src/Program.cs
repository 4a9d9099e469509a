/*
 * Entry point of the WebAssembly client. Main creates the host, mounts App on the #app element and
 * HeadOutlet after the head element, then has ConfigureServices fill the container before building
 * and running it. ConfigureServices registers the named API client that the services here request
 * from the factory, the API sign-in with its role-claim handling, the shared view state and the
 * service interfaces that pages inject.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.DependencyInjection;
using CALDAREN.Client.Interfaces;
using CALDAREN.Client.State;
using CALDAREN.Shared.Models;

namespace CALDAREN.Client
{
    public class Program
    {
        public static async Task Main(string[] args)
        {
            var builder = WebAssemblyHostBuilder.CreateDefault(args);
            builder.RootComponents.Add<App>("#app");
            builder.RootComponents.Add<HeadOutlet>("head::after");

            ConfigureServices(builder.Services, builder.HostEnvironment.BaseAddress);

            await builder.Build().RunAsync();
        }

        /// <summary>
        /// Registers the API client, the sign-in, the one shared view state and every service.
        /// </summary>
        public static void ConfigureServices(IServiceCollection services, string baseAddress)
        {
            // Relative API paths resolve against the app's own base address, and
            // BaseAddressAuthorizationMessageHandler attaches the access token only to requests
            // under that address.
            services.AddHttpClient("CALDAREN.ServerAPI", client => client.BaseAddress = new Uri(baseAddress))
                .AddHttpMessageHandler<BaseAddressAuthorizationMessageHandler>();

            // Role claims named "role" feed IsInRole, e.g. the region roles on the secured page.
            services.AddApiAuthorization(options => options.UserOptions.RoleClaim = "role")
                .AddAccountClaimsPrincipalFactory<RolesClaimsPrincipalFactory>();

            // A WebAssembly app keeps one container for the whole session, so every page and
            // component shares this one instance.
            services.AddSingleton<IAppViewState, AppViewState>();

            services.AddScoped<IIdeaService, IdeaService>();
            services.AddScoped<IMergerArbitrage, MergerArbitrageService>();
            services.AddScoped<IPreferences, PreferencesService>();
            services.AddScoped<ISearch, SearchService>();
            services.AddScoped<ISecurity, SecurityService>();
            services.AddScoped<ISsScService, SsScService>();
            services.AddScoped<IAlerts, AlertsService>();
            services.AddScoped<ICommentary, CommentaryService>();
            services.AddScoped<IEvents, EventsService>();
            services.AddScoped<IFavourites, FavouritesService>();
            services.AddScoped<IHoldingCompanies, HoldingCompaniesService>();
            // EncryptService reads the EncryptionKey setting in its constructor, so that setting
            // must be present when IEncrypt is first injected.
            services.AddScoped<IEncrypt, EncryptService>();
        }
    }
}
