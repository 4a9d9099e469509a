/*
 * Fetches one site's holding companies with a single GET through the named "CALDAREN.ServerAPI"
 * HttpClient. A non-success status throws HttpRequestException, and a JSON null body gives a null
 * list, which the nullable return type allows.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using CALDAREN.Shared.Enums;
using CALDAREN.Shared.Models;

namespace CALDAREN.Client.Interfaces
{
#pragma warning disable CS1591
    public class HoldingCompaniesService : IHoldingCompanies
    {
        private readonly HttpClient _http;

        public HoldingCompaniesService(IHttpClientFactory clientFactory)
        {
            _http = clientFactory.CreateClient("CALDAREN.ServerAPI");
        }

        public async Task<List<HoldingCompany>?> GetHoldingCompanies(CaldarenSite site)
        {
            return await _http.GetFromJsonAsync<List<HoldingCompany>>($"api/HoldingCompanies/Get?site={site}");
        }
    }
}
#pragma warning restore CS1591
