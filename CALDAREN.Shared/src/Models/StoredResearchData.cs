/*
 * Keeps research resource lists separately for Asia, Eu and Usa; each region starts with an empty
 * list and a timestamp of DateTime.MinValue.
 */
namespace CALDAREN.Shared.Models
{

    public class StoredResearchData
    {
        public StoredResearchSiteData Asia { get; set; } = new StoredResearchSiteData();
        public StoredResearchSiteData Eu { get; set; } = new StoredResearchSiteData();
        public StoredResearchSiteData Usa { get; set; } = new StoredResearchSiteData();
    }

    public class StoredResearchSiteData
    {
        public DateTime ResearchLastUpdated { get; set; }
        public List<IdeaResource> ResearchData { get; set; } = new List<IdeaResource>();
    }
}
