/*
 * Reads and updates the current user's preferences on the server through the shared named
 * HttpClient. The read and the date-format update throw on a non-success status. The details and
 * password updates instead hand the raw response back, so the caller decides what a failure means.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using CALDAREN.Shared.Models;

namespace CALDAREN.Client.Interfaces
{
#pragma warning disable CS1591
    public class PreferencesService : IPreferences
    {
        private readonly HttpClient _http;

        public PreferencesService(IHttpClientFactory clientFactory)
        {
            _http = clientFactory.CreateClient("CALDAREN.ServerAPI");
        }

        public async Task<UserPreferences> GetUserPreferences()
        {
            // GetAsync does not throw on an error status, so the status is checked before the body
            // is read as preferences.
            var response = await _http.GetAsync("api/preferences/getUserPreferences");
            response.EnsureSuccessStatusCode();
            var result = await response.Content.ReadFromJsonAsync<UserPreferences>();

            return result;
        }

        /// <summary>
        /// Sent as a PUT with the model as JSON. The status is not checked here, so the caller must
        /// inspect the returned response.
        /// </summary>
        public async Task<HttpResponseMessage> UpdateUserDetails(UserPreferences postModel)
        {
            var response = await _http.PutAsJsonAsync("api/preferences/UpdateUserDetails", postModel);

            return response;
        }

        /// <summary>
        /// Same pattern as UpdateUserDetails, with the password model as the body.
        /// </summary>
        public async Task<HttpResponseMessage> UpdateUserPassword(UserPassword postModel)
        {
            var response = await _http.PutAsJsonAsync("api/preferences/UpdatePassword", postModel);

            return response;
        }

        public async Task UpdateDateFormat(string displayDateFormat)
        {
            // The call sends no body; a refused update throws on its status.
            var response = await _http.PutAsync("api/preferences/updateDateFormat?displayDateFormat=" + displayDateFormat, null);          
            response.EnsureSuccessStatusCode();
        }
    }
}
#pragma warning restore CS1591
