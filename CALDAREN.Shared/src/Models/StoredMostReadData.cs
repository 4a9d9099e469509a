/*
 * Keeps a list of Idea objects separately for Asia, Eu and Usa; each region starts empty with its
 * own last-updated time.
 */
namespace CALDAREN.Shared.Models
{
    public class StoredMostReadData
    {
        public StoredMostReadSiteData Asia { get; set; } = new StoredMostReadSiteData();
        public StoredMostReadSiteData Eu { get; set; } = new StoredMostReadSiteData();
        public StoredMostReadSiteData Usa { get; set; } = new StoredMostReadSiteData();
    }

    public class StoredMostReadSiteData
    {
        public DateTime LastUpdated { get; set; }
        public List<Idea> MostRead { get; set; } = new List<Idea>();
    }
}
