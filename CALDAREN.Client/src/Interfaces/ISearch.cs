/*
 * Loads a site's searchable ideas as one list, and runs a paged fuzzy search over commentaries by
 * term.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CALDAREN.Shared.Enums;
using CALDAREN.Shared.Models;

namespace CALDAREN.Client.Interfaces
{
    public interface ISearch
    {
        Task<List<IdeaSearchResult>> GetIdeas(CaldarenSite site);

        Task<PagedResult<Commentary>> FuzzySearch(string searchTerm, int page, int pageSize);
    }
}
