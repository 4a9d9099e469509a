/*
 * Resource attached to an idea: title, type, Link and FileUrl strings, and three dates, Date plus
 * creation and update times. Both Link and FileUrl may be set, and nothing here picks one.
 */
using System;

namespace CALDAREN.Shared.Entities
{
    public partial class IdeaResources
    {
        public int IdeaResourceId { get; set; }
        public string IdeaResourceGuid { get; set; }
        public string Title { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime Date { get; set; }
        public string Link { get; set; }
        public string FileUrl { get; set; }
        public int? IdeaIdeaId { get; set; }
        public string Type { get; set; }
        public DateTime DateUpdated { get; set; }

        public virtual Idea IdeaIdea { get; set; }
    }
}
