/*
 * Client for two search endpoints: a paged free-text search over commentary, and an unpaged list
 * of ideas for one site, both through the shared named HttpClient.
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
#pragma warning disable CS1591
    public class SearchService : ISearch
    {
        private readonly HttpClient _http;

        public SearchService(IHttpClientFactory clientFactory)
        {
            _http = clientFactory.CreateClient("CALDAREN.ServerAPI");
        }

        /// <summary>
        /// Builds the request with PascalCase properties, unlike PagedRequest. It checks the status
        /// before reading, so an error response throws instead of being parsed as a result.
        /// </summary>
        public async Task<PagedResult<Commentary>> FuzzySearch(string searchTerm, int page, int pageSize)
        {
            FuzzySearchRequest postModel = new()
            {
                SearchTerm = searchTerm,
                Page = page,
                PageSize = pageSize
            };

            var response = await _http.PostAsJsonAsync("api/search/fuzzysearch", postModel);
            response.EnsureSuccessStatusCode();
            var result = await response.Content.ReadFromJsonAsync<PagedResult<Commentary>>();

            return result;
        }

        /// <summary>
        /// Returns every idea result for the site in one list, with no paging. A non-success status
        /// throws from GetFromJsonAsync.
        /// </summary>
        public async Task<List<IdeaSearchResult>> GetIdeas(CaldarenSite site)
        {
            var result = await _http.GetFromJsonAsync<List<IdeaSearchResult>>($"api/search/GetIdeas?site={site}");

            return result;
        }
    }
}
#pragma warning restore CS1591
