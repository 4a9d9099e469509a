/*
 * Fetches special situations and share class idea lists for one site from the server API.
 * SsScService fills ISsScService with one GET request per method on a named HttpClient, passing
 * the site and the archived flag as query values.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using CALDAREN.Shared.Enums;
using CALDAREN.Shared.Models;
using CALDAREN.Shared.Requests;

namespace CALDAREN.Client.Interfaces
{
    public interface ISsScService
    {
        /// <summary>
        /// isArchived selects archived or current ideas.
        /// </summary>
        Task<List<SS>> GetSSIdeas(CaldarenSite site, bool isArchived);

        /// <summary>
        /// Takes no archived flag, unlike GetSSIdeas.
        /// </summary>
        Task<List<SC>> GetSCIdeas(CaldarenSite site);
    }

    #pragma warning disable CS1591
    public class SsScService : ISsScService
    {
        private readonly HttpClient _http;

        public SsScService(IHttpClientFactory clientFactory)
        {
            _http = clientFactory.CreateClient("CALDAREN.ServerAPI");
        }

        public async Task<List<SS>> GetSSIdeas(CaldarenSite site, bool isArchived)
        {
            // The site goes in as its enum name and the flag as True or False; a non-success
            // status makes GetFromJsonAsync throw rather than return a list.
            var result = await _http.GetFromJsonAsync<List<SS>>($"api/SS/Get?site={site}&archived={isArchived}");

            return result;
        }

        public async Task<List<SC>> GetSCIdeas(CaldarenSite site)
        {
            var result = await _http.GetFromJsonAsync<List<SC>>($"api/SC/Get?site={site}");

            return result;
        }
    }
    #pragma warning restore CS1591
}
