/*
 * Holds a user's site accesses, starting as an empty list, and a TestField string.
 */
using CALDAREN.Shared.Enums;

namespace CALDAREN.Shared.Models
{
    public class UserDetails
    {
        public List<UserSiteAccess> SiteAccesses { get; set; } = new List<UserSiteAccess>();
        public string TestField { get; set; }
    }
}
