using System.Collections.Generic;
using System.Threading.Tasks;
using CALDAREN.Shared.Enums;
using CALDAREN.Shared.Models;

namespace CALDAREN.Client.Interfaces
{
    internal interface ISecurity
    {
        /// <summary>
        /// The last argument sets how many minutes the generated url lasts.
        /// </summary>
        string GenerateSecureFileUrl(CaldarenSite site, string Id, int minuets);

        /// <summary>
        /// The result is nullable, so callers must handle null.
        /// </summary>
        Task<CaldarenSiteGeneratePdfResponse?> GenerateCommentaryPdfUrlResponse(CaldarenSite site, string ideaGuid, List<int> commentaryIds);

        Task<List<UserSiteAccess>?> GetUserSiteAccesses();

        Task<ActiveUserDevice?> SetActiveUserDevice();

        Task RemoveActiveUserDevice(ActiveUserDevice postModel);

        /// <summary>
        /// Checks whether the given device can be used as the active device.
        /// </summary>
        Task<bool> IsActiveUserDeviceAvailable(ActiveUserDevice postModel);

        /// <summary>
        /// Rewrites file links inside the input into secure urls for the site.
        /// </summary>
        string ReplaceSecureUrls(CaldarenSite site, string input);
    }
}
