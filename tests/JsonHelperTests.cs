/*
 * JsonHelper.GetProperty follows a dotted path through JSON, and gives "" where it can't.
 */
using Xunit;

namespace ServerSettingsTool.Tests
{
    public class JsonHelperTests
    {
        [Fact]
        public void GetProperty_FollowsADottedPath()
        {
            Assert.Equal("mysql", JsonHelper.GetProperty("{\"a\":{\"b\":{\"c\":\"mysql\"}}}", "a.b.c"));
        }

        /// <summary>
        /// Four cases: no JSON at all, an empty segment from "..", a missing key, and a name looked
        /// up inside an array.
        /// </summary>
        [Theory]
        [InlineData("", "a")]
        [InlineData("{\"a\":{\"b\":5}}", "a..b")]
        [InlineData("{\"a\":{\"b\":5}}", "a.c")]
        [InlineData("{\"a\":[1,2]}", "a.b")]
        public void GetProperty_GivesEmptyForWhatItCannotFollow(string json, string path)
        {
            Assert.Equal(string.Empty, JsonHelper.GetProperty(json, path));
        }
    }
}
