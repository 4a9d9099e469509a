/*
 * Requests commentaries for a site, optionally for one idea; it defaults to page 1 with page size
 * 10 and an empty list of type filters.
 */
using System.Collections.Generic;

namespace CALDAREN.Shared.Requests
{
    using Enums;
    public class CommentariesRequest
    {
        public CaldarenSite site { get; set; }
        public string? ideaGuid { get; set; }
        public int page { get; set; } = 1;
        public int pageSize { get; set; } = 10;
        public List<IdeaType> filters { get; set; } = new List<IdeaType>();
    }
}
