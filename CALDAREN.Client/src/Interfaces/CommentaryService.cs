/*
 * Client for the server's commentary endpoints. Each public method packs its arguments into a
 * request object and hands it to the private Post helper, which posts it as JSON with the named
 * "CALDAREN.ServerAPI" HttpClient and reads the paged result back. The per-site lists send a
 * CommentariesRequest. The global list sends a PagedItem instead, whose fields are capitalized and
 * which carries no site.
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
    public class CommentaryService : ICommentary
    {
        private readonly HttpClient _http;

        public CommentaryService(IHttpClientFactory clientFactory)
        {
            _http = clientFactory.CreateClient("CALDAREN.ServerAPI");
        }

        public async Task<PagedResult<Commentary>> GetCommentariesPaged(CaldarenSite site, int page, int pageSize, List<IdeaType> filters)
        {
            CommentariesRequest postModel = new()
            {
                site = site,
                page = page,
                pageSize = pageSize,
                filters = filters
            };

            return await Post<PagedResult<Commentary>>("api/Commentary/Paged", postModel);
        }

        /// <summary>
        /// No page is set here, so the request's page field keeps its default value; only the site,
        /// pageSize and type filters are sent, and the result is a page of ideas rather than
        /// commentaries.
        /// </summary>
        public async Task<PagedResult<Idea>> GetMostReadPaged(CaldarenSite site, int pageSize, List<IdeaType> filters)
        {
            CommentariesRequest postModel = new()
            {
                site = site,
                pageSize = pageSize,
                filters = filters
            };

            return await Post<PagedResult<Idea>>("api/Commentary/MostRead", postModel);
        }

        public async Task<PagedResult<Commentary>> GetCommentariesForIdeaPaged(CaldarenSite site, string ideaGuid, int page, int pageSize)
        {
            CommentariesRequest postModel = new()
            {
                site = site,
                ideaGuid = ideaGuid,
                page = page,
                pageSize = pageSize
            };

            return await Post<PagedResult<Commentary>>("api/Commentary/Idea", postModel);
        }

        public async Task<PagedResult<GlobalCommentary>> GetGlobalCommentariesPaged(int page, int pageSize)
        {
            PagedItem postModel = new()
            {
                Page = page,
                PageSize = pageSize
            };

            return await Post<PagedResult<GlobalCommentary>>("api/Commentary/Global", postModel);
        }

        /// <summary>
        /// EnsureSuccessStatusCode throws HttpRequestException before the body is read, so a caller
        /// only ever deserializes a successful response; T must match the JSON the route returns.
        /// </summary>
        private async Task<T> Post<T>(string url, object postModel)
        {
            var response = await _http.PostAsJsonAsync(url, postModel);
            response.EnsureSuccessStatusCode();

            return await response.Content.ReadFromJsonAsync<T>();
        }
    }
}
#pragma warning restore CS1591
