using System.Collections.Generic;
using System.Threading.Tasks;
using CALDAREN.Shared.Enums;
using CALDAREN.Shared.Models;

namespace CALDAREN.Client.Interfaces
{
    public interface ISsScService
    {
        /// <summary>
        /// isArchived selects archived or current ideas.
        /// </summary>
        Task<List<SS>> GetSSIdeas(CaldarenSite site, bool isArchived);

        /// <summary>
        /// Takes no archived flag, unlike GetSSIdeas.
        /// </summary>
        Task<List<SC>> GetSCIdeas(CaldarenSite site);
    }
}
