/*
 * Carries one idea search hit: its Guid, ticker code and full name, flag, idea type, site and
 * optional status.
 */
using System;
using System.Security.Principal;

namespace CALDAREN.Shared.Models
{
    using CALDAREN.Shared.Enums;

    public class IdeaSearchResult
    {
        public Guid Id { get; set; }
        public string TickerCode { get; set; }
        public string TickerFullName { get; set; }
        public string Flag { get; set; }
        public IdeaType IdeaType { get; set; }
        public CaldarenSite Site { get; set; }
        public string? Status { get; set; }
    }
}
