/*
 * Fetches commentaries as paged results, per site and IdeaType filters, per idea by its GUID
 * string, or globally without a site; most-read ideas take a page size but no page number.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CALDAREN.Shared.Enums;
using CALDAREN.Shared.Models;

namespace CALDAREN.Client.Interfaces
{
    public interface ICommentary
    {
        Task<PagedResult<Commentary>> GetCommentariesPaged(CaldarenSite site, int page, int pageSize, List<IdeaType> filters);
        Task<PagedResult<Idea>> GetMostReadPaged(CaldarenSite site, int pageSize, List<IdeaType> filters);
        Task<PagedResult<Commentary>> GetCommentariesForIdeaPaged(CaldarenSite site, string ideaGuid, int page, int pageSize);
        Task<PagedResult<GlobalCommentary>> GetGlobalCommentariesPaged(int page, int pageSize);
    }
}
