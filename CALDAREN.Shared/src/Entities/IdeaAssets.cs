/*
 * Asset held under an idea. It records value, shares, stake, control ratio, ticker codes and the
 * last traded price and date, is typed by AssetTypes, and is listed in a CountryLookups country.
 * It is linked to its idea twice, by the nullable int IdeaIdeaId and by the string IdeaGuid, and
 * nothing here keeps the two consistent.
 */
using System;
using System.Collections.Generic;

namespace CALDAREN.Shared.Entities
{
    public partial class IdeaAssets
    {
        /// <summary>
        /// Starts the ticker history set empty, so entries can be added to a new asset at once.
        /// </summary>
        public IdeaAssets()
        {
            this.TickerHistories = new HashSet<TickerHistories>();
        }

        public int IdeaAssetId { get; set; }
        public decimal AssetValue { get; set; }
        public decimal AssetValueShares { get; set; }
        public string AssetComment { get; set; }
        public string AssetTickerCode { get; set; }
        public string AssetControlRatio { get; set; }
        public decimal AssetShares { get; set; }
        public decimal AssetStake { get; set; }
        public string AssetName { get; set; }
        public int? IdeaAssetTypeAssetTypeId { get; set; }
        public int? IdeaIdeaId { get; set; }
        public decimal AssetLastTraded { get; set; }
        public DateTime AssetLastTradedDate { get; set; }
        public int? AssetCountryOfListingCountryLookupId { get; set; }
        public string IdeaAssetGuid { get; set; }
        public string IdeaGuid { get; set; }
        public string AssetGoogleTickerCode { get; set; }
        public string AssetLink { get; set; }

        public virtual CountryLookups AssetCountryOfListingCountryLookup { get; set; }
        public virtual AssetTypes IdeaAssetTypeAssetType { get; set; }
        public virtual Idea IdeaIdea { get; set; }
        public virtual ICollection<TickerHistories> TickerHistories { get; set; }
    }
}
