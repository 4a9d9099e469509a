/*
 * Records one condition on an idea, linked through IdeaGuid, with title, status and source as free
 * strings, creation and update times, and the site.
 */
using CALDAREN.Shared.Enums;

namespace CALDAREN.Shared.Models
{

    public class IdeaCondition
    {
        public int IdeaConditionID { get; set; }
        public Guid IdeaConditionGuid { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime DateUpdated { get; set; }
        public string Title { get; set; }
        public string Status { get; set; }
        public Guid IdeaGuid { get; set; }
        public string Source { get; set; }
        public CaldarenSite Site { get; set; }
    }
}
