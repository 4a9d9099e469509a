/*
 * Pages commentaries by IdeaType filters with no site argument, and sets or clears whether an idea
 * on a site is a favourite.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CALDAREN.Shared.Enums;
using CALDAREN.Shared.Models;

namespace CALDAREN.Client.Interfaces
{
    public interface IFavourites
    {
        Task<PagedResult<Commentary>> GetCommentariesPaged(int page, int pageSize, List<IdeaType> filters);

        Task FavouriteIdea(CaldarenSite site, string id, bool isFavourite);
    }
}
