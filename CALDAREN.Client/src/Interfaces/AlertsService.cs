/*
 * Thin client for the server's alerts API. Each method makes one request with the named
 * "CALDAREN.ServerAPI" HttpClient, which Program gives a base address and an access-token handler,
 * so the relative paths here work. Reads deserialize the JSON body straight into the result.
 * Marking all alerts as read posts with no body and throws HttpRequestException on a non-success
 * status.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using CALDAREN.Shared.Models;

namespace CALDAREN.Client.Interfaces
{
#pragma warning disable CS1591
    public class AlertsService : IAlerts
    {
        private readonly HttpClient _http;

        public AlertsService(IHttpClientFactory clientFactory)
        {
            _http = clientFactory.CreateClient("CALDAREN.ServerAPI");
        }

        public async Task<int> GetUnreadCount()
        {
            return await _http.GetFromJsonAsync<int>("api/Alerts/UnreadCount");
        }

        public async Task<PagedResult<AlertDto>> GetAlertsPaged(int page, int pageSize, bool isRead)
        {
            return await _http.GetFromJsonAsync<PagedResult<AlertDto>>($"api/Alerts/Paged?page={page}&pageSize={pageSize}&isRead={isRead}");
        }

        public async Task MarkAllAsReadAsync()
        {
            var response = await _http.PostAsync("api/Alerts/MarkAllAsRead", null);
            response.EnsureSuccessStatusCode();
        }
    }
}
#pragma warning restore CS1591
