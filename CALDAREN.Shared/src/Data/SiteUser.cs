/*
 * Pairs a user identifier with a site and whether that user is premium.
 */
using CALDAREN.Shared.Enums;

namespace CALDAREN.Shared.Data
{
    public class SiteUser
    {
        public string UserId { get; set; }
        public CaldarenSite Site { get; set; }
        public bool IsPremium { get; set; }
    }
}
