/*
 * Records a contact linked to an idea through IdeaGuid, with name, optional designation, company,
 * phone, email and LinkedIn URL, timestamps, an AnalystCertified flag and the site. Among the text
 * fields, only Name is non-nullable.
 */
namespace CALDAREN.Shared.Models
{
    using CALDAREN.Shared.Enums;

    public class IdeaContact
    {
        public int IdeaContactID { get; set; }
        public Guid IdeaContactGuid { get; set; }
        public Guid IdeaGuid { get; set; }
        public string Name { get; set; }
        public string? Designation { get; set; }
        public string? Company { get; set; }
        public string? Phone { get; set; }
        public string? Email { get; set; }
        public string? LinkedinUrl { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime DateUpdated { get; set; }
        public bool AnalystCertified { get; set; }
        public CaldarenSite Site { get; set; }
    }
}
