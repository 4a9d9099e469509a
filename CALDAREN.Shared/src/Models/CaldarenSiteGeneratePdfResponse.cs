/*
 * Carries a PDF generation result: a URL, a success flag and an optional message.
 */
namespace CALDAREN.Shared.Models
{
    public class CaldarenSiteGeneratePdfResponse
    {
        public string url { get; set; }
        public bool success { get; set; }
        public string? message { get; set; }
    }
}
