/*
 * Requests one page of items for a site and an id string, defaulting to page 1 with page size 10.
 */
namespace CALDAREN.Shared.Requests
{
    using Enums;

    public class PagedRequest
    {
        public CaldarenSite site { get; set; }
        public string id { get; set; }
        public int page { get; set; } = 1;
        public int pageSize { get; set; } = 10;
    }
}
