/*
 * Describes a dated event for an idea, with title, optional context and source, site, ticker, idea
 * type and a completion flag.
 */
using System;
using System.ComponentModel.DataAnnotations;
using CALDAREN.Shared.Enums;

namespace CALDAREN.Shared.Models
{
    public class IdeaEvent
    {
        /// <summary>
        /// Kept as a string, unlike IdeaGuid, so lookups must compare it as text.
        /// </summary>
        public string IdeaEventGuid { get; set; }
        public DateTime Date { get; set; }
        public string Title { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime DateUpdated { get; set; }
        public bool isCompletionEvent { get; set; }
        public Guid IdeaGuid { get; set; }
        public string? EventContext { get; set; }
        public string? Source { get; set; }
        public CaldarenSite Site { get; set; }
        public Ticker Ticker { get; set; }
        public IdeaType IdeaType { get; set; }
    }
}
