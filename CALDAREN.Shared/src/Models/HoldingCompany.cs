/*
 * Describes a parent and subsidiary pair of tickers with stake, control ratio, NAV, discount, stub
 * and the listing and domicile countries.
 */
namespace CALDAREN.Shared.Models
{
    public class HoldingCompany
    {
        public Guid Guid { get; set; }
        public string? Flag { get; set; }
        public Ticker Parent { get; set; }
        public Ticker Subsidiary { get; set; }
        public string? LastPrice { get; set; }
        public string Stake { get; set; }
        public string? ControlRatio { get; set; }
        public string Nav { get; set; }
        /// <summary>
        /// DiscountToNav is the only numeric figure; price, stake and NAV are stored as strings.
        /// </summary>
        public decimal? DiscountToNav { get; set; }
        public string? Stub { get; set; }
        public bool CALDARENGeneral { get; set; }
        /// <summary>
        /// Both codes read through to the Ticker objects and throw NullReferenceException if Parent
        /// or Subsidiary is unset.
        /// </summary>
        public string ParentCode { get => Parent.TickerCode; }
        public string SubsidiaryCode { get => Subsidiary.TickerCode; }
        public string? CountryOfListing { get; set; }
        public string? CountryOfDomicile { get; set; }

    }
}
