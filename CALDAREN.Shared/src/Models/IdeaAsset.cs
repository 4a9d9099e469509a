/*
 * Describes one asset held within an idea: its name, numeric asset type, stake, control ratio,
 * shares held, prices, values, link and comment, mostly as strings.
 */
namespace CALDAREN.Shared.Models
{
    public class IdeaAsset
    {
        public string Name { get; set; }
        public int AssetTypeID { get; set; }
        public string? Stake { get; set; }
        public string? ControlRatio { get; set; }
        public string SharesHeld { get; set; }
        public string? TickerCode { get; set; }
        public string LastTraded { get; set; }
        public string ValueShares { get; set; }
        public string Value { get; set; }
        public string? AssetLink { get; set; }
        public string? Comment { get; set; }
    }
}
