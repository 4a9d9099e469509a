/*
 * Tests the two HTML-to-text helpers: both remove tags, collapse whitespace and cut text down to a
 * requested length ending in "...". Each expected value shows that the limit counts the three
 * dots, and that text whose length equals the limit is left unchanged.
 */
using CALDAREN.Shared.Helpers;
using Xunit;

namespace CALDAREN.Tests.Shared;

public class HtmlTests
{
    [Fact]
    public void HtmlHelpers_StripsTagsAndSpaces_AndTruncatesOnlyWithAPositiveLength()
    {
        const string html = "<p>Deal&nbsp;<b>agreed</b></p><p>at   a premium</p>";
        Assert.Equal("Deal agreed at a premium", HtmlHelpers.HtmlStripper(html));
        Assert.Equal("Deal agreed at a premium", HtmlHelpers.HtmlStripper(html, 0));
        // A limit of 10 keeps 7 characters plus "...", which gives "Deal ag...".
        Assert.Equal("Deal ag...", HtmlHelpers.HtmlStripper(html, 10));
        Assert.Equal("abc...", HtmlHelpers.Truncate("abcdefgh", 6));
        Assert.Equal("abcdef", HtmlHelpers.Truncate("abcdef", 6));
    }

    [Fact]
    public void HtmlStripper_StripsNestedTags_AndTruncatesOnlyWithALength()
    {
        const string html = "<div><span>One</span><span>two</span></div>";
        Assert.Equal("One two", HtmlStripper.StrippHtml(html, null));
        Assert.Equal("One two", HtmlStripper.StrippHtml(html, 7));
        // A limit of 4 keeps one character, "O", followed by "...".
        Assert.Equal("O...", HtmlStripper.StrippHtml(html, 4));
        // A limit of 2 is shorter than the three-character ellipsis, and the call throws instead
        // of returning text.
        Assert.Throws<ArgumentOutOfRangeException>(() => HtmlStripper.Truncate("abcdef", 2));
    }
}
