/*
 * Describes one ticker for an idea with flag, code, name, last price and target price as strings,
 * plus the site.
 */
namespace CALDAREN.Shared.Models
{
    using System;
    using CALDAREN.Shared.Enums;

    public class SS
    {
        public Guid IdeaGuid { get; set; }
        public string? Flag { get; set; }
        public string TickerCode { get; set; }
        public string Name { get; set; }
        public string LastPrice { get; set; }
        public string TargetPrice { get; set; }
        public CaldarenSite Site { get; set; }
    }
}
