/*
 * Loads the holding companies for a site; callers must handle a null list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CALDAREN.Shared.Enums;
using CALDAREN.Shared.Models;

namespace CALDAREN.Client.Interfaces
{
    public interface IHoldingCompanies
    {
        Task<List<HoldingCompany>?> GetHoldingCompanies(CaldarenSite site);
    }
}
