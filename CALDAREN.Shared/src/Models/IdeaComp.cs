/*
 * Holds one comparable ticker for an idea, with prices and an optional weighting, plus two derived
 * display strings.
 */
namespace CALDAREN.Shared.Models
{
    public class IdeaComp
    {
        public string IdeaName { get; set; }
        public string TickerCode { get; set; }
        public string TickerExchange { get; set; }
        public int? TickerWeighting { get; set; }
        public decimal TickerAPPrice { get; set; }
        public decimal TickerLastTradedPrice { get; set; }
        public decimal PriceChange { get; set; }
        /// <summary>
        /// Treats PriceChange as a ratio. For example, 1.05 gives (1.05 - 1) * 100 = "5.00" and
        /// 0.98 gives "-2.00", formatted in the current culture.
        /// </summary>
        public string PriceChangeDisplay => ((PriceChange - 1) * 100).ToString("0.00");




        /// <summary>
        /// A weighting of 25 becomes "25%", while a null weighting shows "=".
        /// </summary>
        public string WeightingDisplay {
            get
            {
                if (TickerWeighting.HasValue)
                {
                    return TickerWeighting.Value.ToString() + "%";
                }
                return "=";
            }
        }
    }
}
