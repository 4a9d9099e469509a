/*
 * Status lookup with an int key and name; the constructor starts the set of ideas with this status
 * empty.
 */
using System.Collections.Generic;

namespace CALDAREN.Shared.Entities
{
    public partial class IdeaStatus
    {
        public IdeaStatus()
        {
            this.Ideas = new HashSet<Idea>();
        }

        public int IdeaStatusId { get; set; }
        public string IdeaStatusName { get; set; }

        public virtual ICollection<Idea> Ideas { get; set; }
    }
}
