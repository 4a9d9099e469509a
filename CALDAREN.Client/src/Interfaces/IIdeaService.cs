/*
 * Reads one idea and its related data for a CaldarenSite, each idea addressed by its GUID string.
 * Besides the idea itself and its NavTable, conditions, company filings, research, contacts and
 * notes come back as paged results; filings, research and notes share the IdeaResource type.
 */
using System.Threading.Tasks;
using CALDAREN.Shared.Enums;
using CALDAREN.Shared.Models;

namespace CALDAREN.Client.Interfaces
{
    public interface IIdeaService
    {
        Task<Idea> Get(CaldarenSite site, string ideaGuid);

        Task<NavTable> GetNav(CaldarenSite site, string ideaGuid);

        Task<PagedResult<IdeaCondition>> GetConditionsForIdeaPaged(CaldarenSite site, string ideaGuid, int page, int pageSize);

        Task<PagedResult<IdeaResource>> GetCompanyFilingsForIdeaPaged(CaldarenSite site, string ideaGuid, int page, int pageSize);

        Task<PagedResult<IdeaResource>> GetResearchForIdeaPaged(CaldarenSite site, string ideaGuid, int page, int pageSize);

        Task<PagedResult<IdeaContact>> GetContactsForIdeaPaged(CaldarenSite site, string ideaGuid, int page, int pageSize);

        Task<PagedResult<IdeaResource>> GetNotesForIdeaPaged(CaldarenSite site, string ideaGuid, int page, int pageSize);

        /// <summary>
        /// Research across the whole site, not tied to one idea.
        /// </summary>
        Task<PagedResult<IdeaResource>> GetResearchForSitePaged(CaldarenSite site, int page, int pageSize);

        Task<PagedResult<Idea>> GetFavourites(CaldarenSite site, int page, int pageSize);
    }
}
