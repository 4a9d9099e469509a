/*
 * Describes one alert for an idea, with its type, site, creation date and an optional read date.
 * It may also carry a related resource or commentary, and either may be null.
 */
using System;

namespace CALDAREN.Shared.Models
{
    using Enums;
    public class AlertDto
    {
        public Guid Id { get; set; }
        public Guid IdeaGuid { get; set; }
        public DateTime Date { get; set; }
        public DateTime? DateRead { get; set; }
        public AlertType Type { get; set; }
        public CaldarenSite Site { get; set; }
        public IdeaResource? Resource {  get; set; }
        public Commentary? Commentary { get; set; }
    }
}
