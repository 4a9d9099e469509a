/*
 * Pairs a deal multiple label with its value, both kept as strings.
 */
namespace CALDAREN.Shared.Models
{
    public class DealMuliple
    {
        public string DealMultiple { get; set; }
        public string Value { get; set; }
    }
}
