/*
 * IsEqual on another RequestParam, or on the eight filter values, matches when every filter field
 * agrees, whatever uRequestID and setExistsID hold; the ulong overload compares the request id
 * only.
 */
using AppMarket;
using Xunit;

namespace AppMarket.Tests
{
    public class RequestParamTests
    {
        static RequestParam Filter()
        {
            return new RequestParam { nType = 2, nFree = 1, strSearch = "qq", strSystem = "7.1", nChinese = 1, nOriginal = 0, nApp = 1, nGame = 0, uRequestID = 5 };
        }

        [Fact]
        public void FilterEqualityIgnoresTheRequestIdAndComparesEveryFilterField()
        {
            RequestParam a = Filter();
            RequestParam b = Filter();
            b.uRequestID = 99;
            b.setExistsID[7] = true;
            Assert.True(a.IsEqual(b));
            Assert.True(a.IsEqual(2, 1, "qq", "7.1", 1, 0, 1, 0));

            // A null search no longer matches "qq", and swapping the app and game flags fails as
            // well.
            b.strSearch = null;
            Assert.False(a.IsEqual(b));
            Assert.False(a.IsEqual(2, 1, "qq", "7.1", 1, 0, 0, 1));
        }

        [Fact]
        public void ReplyMatchesItsRequestByIdAlone()
        {
            RequestParam a = Filter();
            Assert.True(a.IsEqual(5UL));
            Assert.False(a.IsEqual(6UL));
        }
    }
}
