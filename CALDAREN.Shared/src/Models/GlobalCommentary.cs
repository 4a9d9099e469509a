/*
 * Defines two flat records. MostRead has a ticker name and code, a flag, a string id and a date.
 * GlobalCommentary summarises a commentary with ticker, site, idea type, title, image and access
 * flags, but carries no body text.
 */
using CALDAREN.Shared.Enums;

namespace CALDAREN.Shared.Models
{
    public class MostRead
    {
        public string TickerName { get; set; }
        public string TickerCode { get; set; }
        public string Flag { get; set; }
        /// <summary>
        /// A string here, unlike the Guid identifiers on the other models.
        /// </summary>
        public string Id { get; set; }
        public DateTime Date { get; set; }
    }

    public class GlobalCommentary
    {
        public string TickerCode { get; set; }
        public string TickerFullName { get; set; }
        public CaldarenSite Site { get; set; }
        public DateTime DateCreated { get; set; }
        public string Title { get; set; }
        public Guid IdeaGuid { get; set; }
        public Guid CommentaryGuid { get; set; }
        public IdeaType IdeaType { get; set; }
        public string? Img { get; set; }
        public bool IsPremium { get; set; }
        public bool IsLocked { get; set; }

    }
}
