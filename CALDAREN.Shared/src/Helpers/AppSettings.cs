/*
 * Plain settings holders: general app options, per-site entries pairing an Id with a CaldarenSite,
 * and four named connection strings.
 */
using System.Collections.Generic;

using CALDAREN.Shared.Enums;

namespace CALDAREN.Shared.Helpers
{
    public class AppSettings
    {
        /// <summary>
        /// The list properties start empty, so reading them on a new object does not meet null.
        /// </summary>
        public List<string> CALDARENGeneral { get; set; } = new List<string>();
        public List<CaldarenSiteGeneral> CaldarenSiteGenerals { get; set; } = new List<CaldarenSiteGeneral>();

        public string DefaultDisplayDateFormat { get; set; }
        /// <summary>
        /// These counts and lengths are ints that read 0 when unset; nothing here enforces a
        /// minimum.
        /// </summary>
        public int DaysFromFirstLoginAlertsMarkedAsRead { get; set; }
        public int MaxDeviceLogins { get; set; }
        public int ContentPreviewLength { get; set; }
        /// <summary>
        /// One site root per region, matching the three regional connection strings below.
        /// </summary>
        public string SiteRootAsia { get; set; }
        public string SiteRootEu { get; set; }
        public string SiteRootUsa { get; set; }
        public List<string> LoggingIgnoreList { get; set; } = new List<string>();
        public string RestrictedContentText { get; set; }
        public string LuceneIndexerFolder { get; set; }
    }

    public class CaldarenSiteGeneral
    {
        public string Id { get; set; }
        public CaldarenSite Site { get; set; }
    }

    public class ConnectionStrings
    {
        public string DefaultConnection { get; set; }
        public string CALDAREN_eu { get; set; }
        public string CALDAREN_us { get; set; }
        public string CALDAREN_asia { get; set; }
    }
}
