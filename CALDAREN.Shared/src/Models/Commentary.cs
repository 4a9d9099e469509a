/*
 * Describes one commentary item linked to an idea through IdeaGuid, with title, short and long
 * content, creation date, ticker, author, idea type, site, image and the premium and locked flags.
 */
using CALDAREN.Shared.Enums;

namespace CALDAREN.Shared.Models
{
    public class Commentary
    {
        public int Id { get; set; }
        public Guid IdeaGuid { get; set; }
        public Guid CommentaryGuid { get; set; }
        public string? Title { get; set; }
        /// <summary>
        /// Content and ContentLong are independent and nullable; either one may be missing.
        /// </summary>
        public string? Content { get; set; }
        public string? ContentLong { get; set; }
        public DateTime DateCreated { get; set; }
        public string TickerCode { get; set; }
        public string TickerFullName { get; set; }
        public bool IsPremium { get; set; }
        public bool IsLocked { get; set; }
        public string? Img { get; set; }
        public string? Type { get; set; }
        public Author Author { get; set; }
        public IdeaType IdeaType { get; set; }
        public CaldarenSite Site { get; set; }
    }
}
