/*
 * Records a ticker's traded price and date, optionally linked to an Idea and an IdeaAssets record.
 */
using System;

namespace CALDAREN.Shared.Entities
{
    public class TickerHistories
    {
        public int TickerHistoryId { get; set; }
        public string TickerType { get; set; }
        public decimal TradedPrice { get; set; }
        public DateTime TradedDate { get; set; }
        /// <summary>
        /// Both links are nullable, so a row may have neither.
        /// </summary>
        public int? IdeaIdeaId { get; set; }
        public int? IdeaAssetIdeaAssetId { get; set; }
        public virtual IdeaAssets IdeaAssetIdeaAsset { get; set; }
        public virtual Idea IdeaIdea { get; set; }
        /// <summary>
        /// Nullable, unlike TradedPrice, so this can be left unset.
        /// </summary>
        public decimal? DiscountToNav { get; set; }
        public string TickerHistoryNotes { get; set; }
    }
}
