/*
 * Paging fields that default to page 1 with 10 items per page.
 */
namespace CALDAREN.Shared.Requests
{
    public class PagedItem
    {
        public int Page { get; set; } = 1;
        public int PageSize { get; set; } = 10;
    }
}
