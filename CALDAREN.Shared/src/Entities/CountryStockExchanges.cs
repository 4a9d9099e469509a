/*
 * Stock exchange or index row; IsIndex marks indices, IndexDisplayName gives their label, and the
 * nullable country key lets an exchange have no country.
 */
namespace CALDAREN.Shared.Entities
{
    public partial class CountryStockExchanges
    {
        public int CountryStockExchangeId { get; set; }
        public string Stockexchangename { get; set; }
        public int? StockExchangeCountryCountryLookupId { get; set; }
        public bool IsIndex { get; set; }
        public string IndexDisplayName { get; set; }
        public int StockExchangeReference { get; set; }

        public virtual CountryLookups StockExchangeCountryCountryLookup { get; set; }
    }
}
