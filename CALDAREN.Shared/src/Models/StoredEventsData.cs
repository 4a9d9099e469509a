/*
 * Keeps event lists separately for Asia, Eu and Usa; each region starts with an empty list and its
 * own timestamp, so each can be refreshed alone.
 */
namespace CALDAREN.Shared.Models
{
    public class StoredEventsData
    {
        public StoredEventsSiteData Asia { get; set; } = new StoredEventsSiteData();
        public StoredEventsSiteData Eu { get; set; } = new StoredEventsSiteData();
        public StoredEventsSiteData Usa { get; set; } = new StoredEventsSiteData();
    }

    public class StoredEventsSiteData
    {
        public DateTime EventsLastUpdated { get; set; }
        public List<IdeaEvent> EventsData { get; set; } = new List<IdeaEvent>();
    }
}
