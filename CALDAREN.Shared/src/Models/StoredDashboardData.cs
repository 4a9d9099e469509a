/*
 * Keeps dashboard commentary separately for Asia, Eu and Usa, each with its own last-updated time,
 * commentary list and page position.
 */
namespace CALDAREN.Shared.Models
{

    public class StoredDashboardData
    {
        public StoredDashboardSiteData Asia { get; set; } = new StoredDashboardSiteData();
        public StoredDashboardSiteData Eu { get; set; } = new StoredDashboardSiteData();
        public StoredDashboardSiteData Usa { get; set; } = new StoredDashboardSiteData();
    }

    public class StoredDashboardSiteData
    {
        public DateTime LastUpdated { get; set; }
        public List<Commentary> Commentaries { get; set; } = new List<Commentary>();
        /// <summary>
        /// Both values start at 0 until a page is stored.
        /// </summary>
        public int CurrentPage { get; set; }
        public int TotalPages { get; set; }
    }
}
