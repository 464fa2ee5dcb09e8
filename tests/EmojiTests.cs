/*
 * Checks shortname replacement. Names match regardless of case, and two adjacent names both
 * convert. Hyphens and underscores are part of a name. Unknown names, a name glued to an unknown
 * one, clock times and empty colon pairs stay as typed. Codepoint lookup also ignores case and
 * leaves an unknown flag untouched.
 */
using TextMesh_Pro.Scripts;
using Xunit;

namespace Tests
{
    /// <summary>The short-name rules the news ticker (characters) and the renamer (code points) rest on.</summary>
    public class EmojiTests
    {
        [Theory]
        [InlineData(":SMILE: and :Smile:", "\U0001F604 and \U0001F604")]
        [InlineData(":copyright: 2024 :eltafen:", "\u00A9 2024 \uF001")]
        [InlineData(":non-potable_water:", "\U0001F6B1")]
        [InlineData(":smile::wink:", "\U0001F604\U0001F609")]
        [InlineData(":foo:smile: :Unknown: 10:30 ::", ":foo:smile: :Unknown: 10:30 ::")]
        public void ShortnamesBecomeCharacters(string input, string expected)
        {
            Assert.Equal(expected, EmojiNameResolver.ShortnameToUnicode(input));
        }

        [Theory]
        [InlineData(":flag-US:", "F242")]
        [InlineData(":flag-xx:", ":flag-xx:")]
        public void ShortnamesBecomeCodepoints(string input, string expected)
        {
            Assert.Equal(expected, EmojiNameResolver.ShortnameToCodepoint(input));
        }
    }
}
