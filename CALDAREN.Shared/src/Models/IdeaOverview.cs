/*
 * Defines IdeaTarget, a ticker with name, flag, dividend and last price. Also defines
 * IdeaOverview, which holds an idea's deal detail: target and acquirer, terms, offer, spread,
 * returns, dates, break price, implied probability, recommendation, deal multiples, comparables
 * and a dated ticker value series.
 */
namespace CALDAREN.Shared.Models
{
    using System;
    using System.Collections.Generic;

    public class IdeaTarget
    {
        public string? Flag { get; set; }
        public string Ticker { get; set; }
        public string Name { get; set; }
        public string? TickerDividend { get; set; }
        public string? TickerLastTradedPrice { get; set; }
    }
    public class IdeaOverview
    {
        /// <summary>
        /// This list and the two others below start empty rather than null, so a fresh instance can
        /// be iterated safely.
        /// </summary>
        public List<DealMuliple> DealMultiples { get; set; } = new List<DealMuliple>();
        public List<IdeaComp> IdeaComps { get; set; } = new List<IdeaComp>();
        /// <summary>
        /// Target and Aquiror have no initialiser and are null until assigned.
        /// </summary>
        public IdeaTarget Target { get; set; }
        public IdeaTarget Aquiror { get; set; }
        public string? OverView { get; set; }
        public string? DealTerms { get; set; }
        public string? TotalOffer { get; set; }
        public string? GrossSpread { get; set; }
        public DateTime? EstimatedCompletion { get; set; }
        public string? AnnualReturns { get; set; }
        /// <summary>
        /// Non-nullable, so it reads DateTime.MinValue when unset; EstimatedCompletion and
        /// RecommendationUpdated can be null instead.
        /// </summary>
        public DateTime AnnouncementDate { get; set; }
        public string? AnnouncedComment { get; set; }
        public string? PreAnnouncedPrice { get; set; }
        public string? AveragePriceChange { get; set; }
        public string? BreakPrice { get; set; }
        public string? ImpliedProbability { get; set; }
        public string? DealType { get; set; }
        public List<TickerData> tickerDataItems { get; set; } = new List<TickerData>();
        public string? Recommendation { get; set; }
        public DateTime? RecommendationUpdated { get; set; }
    }
}
