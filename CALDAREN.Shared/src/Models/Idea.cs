/*
 * Gathers one idea's identity, type, ticker, site, status, image and favourite flag together with
 * its commentaries and an IdeaOverview holding deal detail.
 */
namespace CALDAREN.Shared.Models
{
    using CALDAREN.Shared.Enums;

    public class Idea
    {
        public string IdeaName { get; set; }
        public IdeaType IdeaType { get; set; }
        public string IdeaSysname { get; set; }
        public string IdeaFlag { get; set; }
        public string TickerCode { get; set; }
        public string TickerLastTradedPrice { get; set; }
        /// <summary>
        /// No initialiser, so this stays null until assigned.
        /// </summary>
        public IEnumerable<Commentary> Commentaries { get; set; }
        public Guid IdeaGuid { get; set; }
        public bool Favourite { get; set; }
        public string? Image { get; set; }
        public IdeaOverview Overview { get; set; }
        public CaldarenSite Site { get; set; }
        public bool IsCALDARENGeneral {  get; set; }
        public string? Status { get; set; }

    }
}
