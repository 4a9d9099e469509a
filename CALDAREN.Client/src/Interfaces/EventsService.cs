/*
 * Client for idea events. Both methods post a PagedRequest as JSON through the named
 * "CALDAREN.ServerAPI" HttpClient, throw HttpRequestException on a non-success status and read
 * back a page of IdeaEvent.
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
    public class EventsService : IEvents
    {
        private readonly HttpClient _http;

        public EventsService(IHttpClientFactory clientFactory)
        {
            _http = clientFactory.CreateClient("CALDAREN.ServerAPI");
        }

        public async Task<PagedResult<IdeaEvent>> GetEventsForIdeaPaged(CaldarenSite site, string ideaGuid, int page, int pageSize)
        {
            // The request's generic id field carries the idea guid here.
            PagedRequest postModel = new()
            {
                site = site,
                page = page,
                pageSize = pageSize,
                id = ideaGuid
            };

            var response = await _http.PostAsJsonAsync("api/Idea/Events", postModel);
            response.EnsureSuccessStatusCode();

            return await response.Content.ReadFromJsonAsync<PagedResult<IdeaEvent>>();
        }

        public async Task<PagedResult<IdeaEvent>> GetDashboardEventsPaged(CaldarenSite site, int page, int pageSize)
        {
            // Same request shape with id left unset: only the site and the paging go to the
            // dashboard route.
            PagedRequest postModel = new()
            {
                site = site,
                page = page,
                pageSize = pageSize
            };

            var response = await _http.PostAsJsonAsync("api/Dashboard/Events", postModel);
            response.EnsureSuccessStatusCode();

            return await response.Content.ReadFromJsonAsync<PagedResult<IdeaEvent>>();
        }
    }
}
#pragma warning restore CS1591
