/*
 * Holds a NAV table for one idea: the parent ticker and its price, NAV, shares outstanding,
 * discount and stub, plus the list of assets behind them.
 */
using System;
using System.Collections.Generic;

namespace CALDAREN.Shared.Models
{
    public class NavTable
    {
        public Guid IdeaGuid { get; set; }
        public string IdeaName { get; set; }
        public string TickerCode { get; set; }
        public string TickerLastTradedPrice { get; set; }
        public string Flag { get; set; }
        public string AssetsChangeDate { get; set; }
        public string Nav { get; set; }
        public string SharesOutstandingInParent { get; set; }
        public decimal? DiscountToNav { get; set; }
        public string? Stub { get; set; }
        /// <summary>
        /// Starts as an empty list.
        /// </summary>
        public List<IdeaAsset> Assets { get; set; } = new List<IdeaAsset>();
    }
}
