/*
 * Holds the country, deal type and year choices for a table filter, each starting empty.
 */
namespace CALDAREN.Shared.Models
{
    public class TableFilters
    {
        public List<string> Countries { get; set; } = new List<string>();
        public List<string> DealTypes { get; set; } = new List<string>();
        public List<int> Years { get; set; } = new List<int>();
    }
}
