/*
 * Pairs a ticker code with the ticker's full name.
 */
namespace CALDAREN.Shared.Models
{
    public class Ticker
    {
        public string TickerCode { get; set; }
        public string TickerFullName { get; set; }
    }
}
