// Stand-in for the NuGet package BlazorPro.BlazorSize (class Breakpoints).
namespace BlazorPro.BlazorSize
{
    /// <summary>Media queries for common Bootstrap 4 breakpoints.</summary>
    public static class Breakpoints
    {
        /// <summary>Medium screens and smaller: below Bootstrap's lg breakpoint of 992px.</summary>
        public const string MediumDown = "(max-width: 991.98px)";
    }
}
