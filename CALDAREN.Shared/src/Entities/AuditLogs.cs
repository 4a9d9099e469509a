/*
 * Audit entry recording the type, action, detail and time of an action, and the acting user
 * through ActionedbyId and Actionedby. IdeaupdatedIdeaId is nullable, so an entry need not refer
 * to any idea.
 */
using System;

namespace CALDAREN.Shared.Entities
{
    public partial class AuditLogs
    {
        public int AuditLogId { get; set; }
        public string Audittype { get; set; }
        public bool ActionedbyAdmin { get; set; }
        public DateTime Auditlogged { get; set; }
        public string Auditaction { get; set; }
        public string Auditdetail { get; set; }
        public string ActionedbyId { get; set; }
        public int? IdeaupdatedIdeaId { get; set; }

        public AspNetUsers Actionedby { get; set; }
        public Idea IdeaupdatedIdea { get; set; }
    }
}
