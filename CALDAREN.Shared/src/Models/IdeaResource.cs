/*
 * Describes a research resource attached to an idea, with title, type, three dates, an optional
 * link or file URL, site, premium and locked flags and an optional ticker.
 */
using CALDAREN.Shared.Enums;

namespace CALDAREN.Shared.Models
{
    public class IdeaResource
    {
        public int IdeaResourceID { get; set; }
        public Guid IdeaResourceGuid { get; set; }
        /// <summary>
        /// null! only silences the nullable warning; Title is still null until set.
        /// </summary>
        public string Title { get; set; } = null!;
        public string? Type { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime DateUpdated { get; set; }
        public DateTime Date { get; set; }
        public string? Link { get; set; }
        public string? FileUrl { get; set; }
        public Guid IdeaGuid { get; set; }
        public CaldarenSite Site { get; set; }
        public bool IsPremium { get; set; }
        public bool IsLocked { get; set; }
        public Ticker? Ticker { get; set; }
    }
}
