/*
 * Country reference row combining code and name with currency symbol, code, name and value, plus a
 * stock exchange name. Ideas refer to it through five separate foreign keys, so it keeps five
 * inverse Idea collections, one per key, alongside stock exchanges and idea assets.
 */
using System.Collections.Generic;

namespace CALDAREN.Shared.Entities
{
    public partial class CountryLookups
    {
        /// <summary>
        /// Every collection starts empty, so adding to a new country needs no null check.
        /// </summary>
        public CountryLookups()
        {
            this.CountryStockExchanges = new HashSet<CountryStockExchanges>();
            this.IdeaAssets = new HashSet<IdeaAssets>();
            this.IdeasAcquirorCountryOfDomicileCountryLookup = new HashSet<Idea>();
            this.IdeasAcquirorCountryOfListingCountryLookup = new HashSet<Idea>();
            this.IdeasCashCountryOfListingCountryLookup = new HashSet<Idea>();
            this.IdeasCountryOfDomicileCountryLookup = new HashSet<Idea>();
            this.IdeasCountryOfListingCountryLookup = new HashSet<Idea>();
        }

        public int CountryLookupId { get; set; }
        public string CountryCode { get; set; }
        public string CountryName { get; set; }
        public string CountryCurrencySymbol { get; set; }
        public string CurrencyCode { get; set; }
        public string CurrencyName { get; set; }
        /// <summary>
        /// Decimal, so currency values are held exactly in base ten; it reads 0 when unset.
        /// </summary>
        public decimal CurrencyValue { get; set; }
        public string Stockexchange { get; set; }

        public virtual ICollection<CountryStockExchanges> CountryStockExchanges { get; set; }
        public virtual ICollection<IdeaAssets> IdeaAssets { get; set; }
        public virtual ICollection<Idea> IdeasAcquirorCountryOfDomicileCountryLookup { get; set; }
        public virtual ICollection<Idea> IdeasAcquirorCountryOfListingCountryLookup { get; set; }
        public virtual ICollection<Idea> IdeasCashCountryOfListingCountryLookup { get; set; }
        public virtual ICollection<Idea> IdeasCountryOfDomicileCountryLookup { get; set; }
        public virtual ICollection<Idea> IdeasCountryOfListingCountryLookup { get; set; }
    }
}
