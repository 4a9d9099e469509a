/*
 * Dated event on an idea, with title, context and source. Date is kept separate from DateCreated
 * and DateUpdated, and nothing here limits how many events of one idea set IsCompletionEvent.
 */
using System;

namespace CALDAREN.Shared.Entities
{
    public partial class IdeaEvents
    {
        public int IdeaEventId { get; set; }
        public DateTime Date { get; set; }
        public string Title { get; set; }
        public DateTime DateCreated { get; set; }
        public int? IdeaIdeaId { get; set; }
        public string IdeaEventGuid { get; set; }
        public DateTime DateUpdated { get; set; }
        public bool IsCompletionEvent { get; set; }
        public string EventContext { get; set; }
        public string Source { get; set; }

        public virtual Idea IdeaIdea { get; set; }
    }
}
