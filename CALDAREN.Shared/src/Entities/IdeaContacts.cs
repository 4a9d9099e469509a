/*
 * Contact person for an idea: name, company, designation, phone, email, profile link and an
 * AnalystCertified flag, with creation and update times. The idea key is nullable, and the email
 * has no format check in this class.
 */
using System;

namespace CALDAREN.Shared.Entities
{
    public partial class IdeaContacts
    {
        public int IdeaContactId { get; set; }
        public string IdeaContactGuid { get; set; }
        public string Name { get; set; }
        public string Company { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime DateUpdated { get; set; }
        public int? IdeaIdeaId { get; set; }
        public string Designation { get; set; }
        public string Linkedinurl { get; set; }
        public bool AnalystCertified { get; set; }

        public virtual Idea IdeaIdea { get; set; }
    }
}
