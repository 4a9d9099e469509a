/*
 * Describes a merger arbitrage row that pairs a target ticker with an acquirer ticker. It adds
 * pricing, consideration, spread, annualised return, completion date, break price, rating,
 * premium, deal terms and type, and listing details.
 */
namespace CALDAREN.Shared.Models
{
    public class MergerArbitrage
    {
        public Guid Guid { get; set; }
        public string? Flag { get; set; }

        public Ticker Target { get; set; }
        public Ticker Acquiror { get; set; }
        public string? LastClosingPrice { get; set; }
        public string? TotalConsideration { get; set; }
        /// <summary>
        /// GrossSpread, AnnualisedReturn and ImpliedProbability are nullable decimals, while most
        /// other figures are strings.
        /// </summary>
        public decimal? GrossSpread { get; set; }
        public decimal? AnnualisedReturn { get; set; }
        public DateTime? EstimatedCompletion { get; set; }
        public string? BreakPrice { get; set; }
        public bool IsCALDARENGeneral { get; set; }
        public string? Downside { get; set; }
        public string? Rating { get; set; }
        public decimal? ImpliedProbability { get; set; }
        public DateTime AnnouncedPremiumDate { get; set; }
        public string? Premium { get; set; }
        public string? DealTerms { get; set; }
        public string? TotalDays { get; set; }
        public string DealType { get; set; }


        /// <summary>
        /// Both codes read through Acquiror and Target and throw NullReferenceException when that
        /// ticker is unset.
        /// </summary>
        public string AcquirorCode { get => Acquiror.TickerCode; }
        public string TargetCode { get => Target.TickerCode; }
        public string? CountryOfListing { get; set; }
        public string? CountryOfDomicile { get; set; }

    }
}
