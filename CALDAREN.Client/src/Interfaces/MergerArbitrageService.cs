/*
 * Client for the server's merger-arbitrage list endpoint, fetching all entries for one site in a
 * single GET through the shared named HttpClient.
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
    public class MergerArbitrageService : IMergerArbitrage
    {
        private readonly HttpClient _http;

        public MergerArbitrageService(IHttpClientFactory clientFactory)
        {
            _http = clientFactory.CreateClient("CALDAREN.ServerAPI");
        }

        /// <summary>
        /// The bool is formatted by string interpolation, so isArchived true sends archived=True. A
        /// non-success status throws from GetFromJsonAsync.
        /// </summary>
        public async Task<List<MergerArbitrage>> GetMergerArbitrages(CaldarenSite site, bool isArchived)
        {
            var result = await _http.GetFromJsonAsync<List<MergerArbitrage>>($"api/MergerArbitrage/Get?site={site}&archived={isArchived}");

            return result;
        }
    }
}
#pragma warning restore CS1591
