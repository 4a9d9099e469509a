/*
 * Wraps the server's idea, dashboard and favourites endpoints for the client, with one method per
 * endpoint, each returning the deserialized JSON body. The single-item calls, Get and GetNav, send
 * site and id as query-string values on a GET. Every paged call builds a PagedRequest with site,
 * page and pageSize, adds the idea id when the call concerns one idea, and POSTs it as JSON. The
 * only state is the HttpClient created once in the constructor and shared by all calls.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using CALDAREN.Shared.Enums;
using CALDAREN.Shared.Models;
using CALDAREN.Shared.Requests;

namespace CALDAREN.Client.Interfaces
{
#pragma warning disable CS1591
    /// <summary>
    /// All calls use the named client "CALDAREN.ServerAPI", so the relative paths below resolve
    /// against whatever base address that client is registered with.
    /// </summary>
    public class IdeaService : IIdeaService
    {
        /// <summary>
        /// Created once per service instance and reused by every request below.
        /// </summary>
        private readonly HttpClient _http;

        /// <summary>
        /// The client name is the only link to the base address and handlers configured when the
        /// client was registered.
        /// </summary>
        public IdeaService(IHttpClientFactory clientFactory)
        {
            _http = clientFactory.CreateClient("CALDAREN.ServerAPI");
        }

        public async Task<Idea> Get(CaldarenSite site, string ideaGuid)
        {
            // GetFromJsonAsync throws HttpRequestException on a non-success status. The site is
            // written by its enum name, so CaldarenSite.Eu gives site=Eu.
            var result = await _http.GetFromJsonAsync<Idea>($"api/idea/Get?site={site}&id={ideaGuid}");

            return result;
        }

        /// <summary>
        /// Uses the same query shape as Get, but for the NavTable endpoint; the id string is placed
        /// in the query as given, with no URL encoding here.
        /// </summary>
        public async Task<NavTable> GetNav(CaldarenSite site, string ideaGuid)
        {
            var result = await _http.GetFromJsonAsync<NavTable>($"api/idea/Nav?site={site}&id={ideaGuid}");

            return result;
        }

        public async Task<PagedResult<IdeaCondition>> GetConditionsForIdeaPaged(CaldarenSite site, string ideaGuid, int page, int pageSize)
        {
            // The id goes in the body rather than the query. Page and pageSize are passed through
            // unchecked, so their valid range, and whether counting starts at zero or one, is
            // whatever the server accepts.
            PagedRequest postModel = new()
            {
                site = site,
                page = page,
                pageSize = pageSize,
                id = ideaGuid
            };

            // PostAsJsonAsync does not throw on an error status, and no status check is made, so
            // the body is read as a paged result whatever code comes back.
            var response = await _http.PostAsJsonAsync("api/Idea/Conditions", postModel);
            var pagedResult = await response.Content.ReadFromJsonAsync<PagedResult<IdeaCondition>>();           

            return pagedResult;
        }
        /// <summary>
        /// Identical to GetConditionsForIdeaPaged except for the endpoint and the item type.
        /// </summary>
        public async Task<PagedResult<IdeaResource>> GetResearchForIdeaPaged(CaldarenSite site, string ideaGuid, int page, int pageSize)
        {
            PagedRequest postModel = new()
            {
                site = site,
                page = page,
                pageSize = pageSize,
                id = ideaGuid
            };

            var response = await _http.PostAsJsonAsync("api/Idea/Research", postModel);
            var pagedResult = await response.Content.ReadFromJsonAsync<PagedResult<IdeaResource>>();

            return pagedResult;
        }

        public async Task<PagedResult<IdeaContact>> GetContactsForIdeaPaged(CaldarenSite site, string ideaGuid, int page, int pageSize)
        {
            PagedRequest postModel = new()
            {
                site = site,
                page = page,
                pageSize = pageSize,
                id = ideaGuid
            };

            var response = await _http.PostAsJsonAsync("api/Idea/Contacts", postModel);
            var pagedResult = await response.Content.ReadFromJsonAsync<PagedResult<IdeaContact>>();

            return pagedResult;
        }

        /// <summary>
        /// Company filings come back as IdeaResource items, the same shape as research and notes.
        /// </summary>
        public async Task<PagedResult<IdeaResource>> GetCompanyFilingsForIdeaPaged(CaldarenSite site, string ideaGuid, int page, int pageSize)
        {
            PagedRequest postModel = new()
            {
                site = site,
                page = page,
                pageSize = pageSize,
                id = ideaGuid
            };

            var response = await _http.PostAsJsonAsync("api/Idea/CompanyFilings", postModel);
            var pagedResult = await response.Content.ReadFromJsonAsync<PagedResult<IdeaResource>>();

            return pagedResult;
        }

        public async Task<PagedResult<IdeaResource>> GetNotesForIdeaPaged(CaldarenSite site, string ideaGuid, int page, int pageSize)
        {
            PagedRequest postModel = new()
            {
                site = site,
                page = page,
                pageSize = pageSize,
                id = ideaGuid
            };

            var response = await _http.PostAsJsonAsync("api/idea/notes", postModel);
            var pagedResult = await response.Content.ReadFromJsonAsync<PagedResult<IdeaResource>>();

            return pagedResult;
        }

        /// <summary>
        /// This call is site-wide rather than per idea. The id is left unset, so the request
        /// carries its default, and the call goes to the Dashboard controller instead of Idea.
        /// </summary>
        public async Task<PagedResult<IdeaResource>> GetResearchForSitePaged(CaldarenSite site, int page, int pageSize)
        {
            PagedRequest postModel = new()
            {
                site = site,
                page = page,
                pageSize = pageSize
            };

            var response = await _http.PostAsJsonAsync("api/Dashboard/Research", postModel);
            var pagedResult = await response.Content.ReadFromJsonAsync<PagedResult<IdeaResource>>();

            return pagedResult;
        }

        /// <summary>
        /// Also site-wide with no id, and the request names no user. Unlike the other paged calls,
        /// it returns whole Idea records.
        /// </summary>
        public async Task<PagedResult<Idea>> GetFavourites(CaldarenSite site, int page, int pageSize)
        {
            PagedRequest postModel = new()
            {
                site = site,
                page = page,
                pageSize = pageSize
            };

            var response = await _http.PostAsJsonAsync("api/Idea/Favourites", postModel);
            var pagedResult = await response.Content.ReadFromJsonAsync<PagedResult<Idea>>();

            return pagedResult;
        }
    }
}
#pragma warning restore CS1591
