/*
 * Adds a required search term of 3 to 100 characters to the inherited paging fields.
 */
using System.ComponentModel.DataAnnotations;

namespace CALDAREN.Shared.Requests
{
    public class FuzzySearchRequest : PagedItem
    {
        [Required]
        [MinLength(3)]
        [MaxLength(100)]
        public string SearchTerm { get; set; }
    }
}
