/*
 * Fetches idea events as paged results within a CaldarenSite, either for one idea by its GUID
 * string or for the dashboard.
 */
using System.Threading.Tasks;
using CALDAREN.Shared.Enums;
using CALDAREN.Shared.Models;

namespace CALDAREN.Client.Interfaces
{
    public interface IEvents
    {
        Task<PagedResult<IdeaEvent>> GetEventsForIdeaPaged(CaldarenSite site, string ideaGuid, int page, int pageSize);

        Task<PagedResult<IdeaEvent>> GetDashboardEventsPaged(CaldarenSite site, int page, int pageSize);
    }
}
