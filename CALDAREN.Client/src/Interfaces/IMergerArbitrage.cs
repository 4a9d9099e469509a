/*
 * Loads a site's merger arbitrage entries as a full list, either archived or current.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CALDAREN.Shared.Enums;
using CALDAREN.Shared.Models;

namespace CALDAREN.Client.Interfaces
{
    public interface IMergerArbitrage
    {
        Task<List<MergerArbitrage>> GetMergerArbitrages(CaldarenSite site, bool isArchived);
    }
}
