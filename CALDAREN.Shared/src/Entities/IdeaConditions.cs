/*
 * Condition attached to an idea: title, status and source strings, creation and update times, a
 * guid, and a nullable idea key so it may stand alone.
 */
using System;

namespace CALDAREN.Shared.Entities
{
    public partial class IdeaConditions
    {
        public int IdeaConditionId { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime DateUpdated { get; set; }
        public string Title { get; set; }
        public string Status { get; set; }
        public int? IdeaIdeaId { get; set; }
        public string IdeaConditionGuid { get; set; }
        public string Source { get; set; }

        public virtual Idea IdeaIdea { get; set; }
    }
}
