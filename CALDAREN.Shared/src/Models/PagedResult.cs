/*
 * Wraps one page of results of any type with its page number, page size, page count and total item
 * count.
 */
namespace CALDAREN.Shared.Models
{
    using System.Collections.Generic;

    public class PagedResult<T>
    {
        public IEnumerable<T> Results { get; set; }
        public int CurrentPage { get; set; }
        public int TotalPages { get; set; }
        public int PageSize { get; set; }
        public int TotalCount { get; set; }
    }
}
