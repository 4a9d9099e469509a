/*
 * Client for the user's favourites. One method posts a CommentariesRequest for a page of favourite
 * commentaries. The other sets or clears one idea's favourite flag through query-string arguments
 * and sends no body. Both use the named "CALDAREN.ServerAPI" HttpClient and throw
 * HttpRequestException when the status is not a success.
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
    public class FavouritesService : IFavourites
    {
        private readonly HttpClient _http;

        public FavouritesService(IHttpClientFactory clientFactory)
        {
            _http = clientFactory.CreateClient("CALDAREN.ServerAPI");
        }

        public async Task<PagedResult<Commentary>> GetCommentariesPaged(int page, int pageSize, List<IdeaType> filters)
        {
            // The favourites span every site the user has, so the request's site is left unset.
            CommentariesRequest postModel = new()
            {
                page = page,
                pageSize = pageSize,
                filters = filters
            };

            var response = await _http.PostAsJsonAsync("api/Favourites/Commentaries", postModel);
            response.EnsureSuccessStatusCode();

            return await response.Content.ReadFromJsonAsync<PagedResult<Commentary>>();
        }

        /// <summary>
        /// One route serves both directions: isFavourite true marks the idea and false unmarks it.
        /// The site enum is written into the URL by its member name.
        /// </summary>
        public async Task FavouriteIdea(CaldarenSite site, string id, bool isFavourite)
        {
            var response = await _http.PostAsync($"api/Favourites/FavouriteIdea?site={site}&id={id}&isFavourite={isFavourite}", null);
            response.EnsureSuccessStatusCode();
        }
    }
}
#pragma warning restore CS1591
