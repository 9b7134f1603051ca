/*
 * Checks that stripping a matching path prefix returns true and rewrites the path through ref,
 * while a non-matching prefix returns false and leaves it unchanged.
 */
using CV.WebServer.Extensions;
using Xunit;

namespace CV.WebServer.Tests
{
    public class ExtensionsTests
    {
        [Fact]
        public void RemovePrefixForPath_StripsOnlyAPrefix()
        {
            var path = "/api/Example/1";
            Assert.True(Extensions.Extensions.RemovePrefixForPath("/api", ref path));
            Assert.Equal("/Example/1", path);

            // Runs on the already-stripped path "/Example/1".
            Assert.False(Extensions.Extensions.RemovePrefixForPath("/other", ref path));
            Assert.Equal("/Example/1", path);
        }
    }
}
