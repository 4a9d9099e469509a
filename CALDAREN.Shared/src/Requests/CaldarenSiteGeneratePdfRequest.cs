/*
 * Carries the inputs for a PDF generation call as strings: a URL, an idea guid, commentary items,
 * a user id and a code.
 */
namespace CALDAREN.Shared.Requests
{
    public class CaldarenSiteGeneratePdfRequest
    {
        public string url { get; set; }
        public string ideaguid { get; set; }
        public string commentaryItems { get; set; }
        public string userID { get; set; }
        public string code { get; set; }
    }
}
