using Xunit;

namespace GalvoNex.DotNetExtensions.Tests {
    public class StringsTests {
        [Fact]
        public void MidClampsBothEnds() {
            Assert.Equal("ef", "abcdef".Mid(4, 5));
            Assert.Equal("ab", "abcdef".Mid(-3, 5));
            Assert.Equal("", "abcdef".Mid(2, -1));
            Assert.Equal("", "abcdef".Mid(9, 2));
        }

        [Fact]
        public void PosGivesLengthWhenNotFoundSoRestIsEmpty() {
            Assert.Equal("user", @"DOMAIN\user".Rest(@"DOMAIN\user".Pos("\\") + 1));
            Assert.Equal(4, "user".Pos("\\"));
            Assert.Equal("", "user".Rest("user".Pos("\\") + 1));
        }

        [Fact]
        public void QuoteEscapesAndQuoteDosDoublesQuotes() {
            Assert.Equal("\"a\\\"b\\n\\t\"", "a\"b\n\t".Quote());
            Assert.Equal("", ((string?)null).Quote());
            Assert.Equal("\"a\"\"b\"", "a\"b".QuoteDos());
        }

        [Fact]
        public void JoinSkipsBlankItems() {
            Assert.Equal("a, 1, b", Strings.Join(", ", "a", null, " ", 1, "", "b"));
        }
    }
}
