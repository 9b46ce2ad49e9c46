/*
 * Loads the en-US Resources, requires text for each string property, and fills the format slots of
 * the texts that take arguments.
 */
using System.Globalization;
using System.Linq;
using Quadato.ObsaDex.WebControlRes;
using Xunit;

namespace Foundation.Tests
{
    public class WebControlResTests
    {
        [Fact]
        public void EveryTextIsThereAndFormatSlotsFill()
        {
            var r = new Resources(new CultureInfo("en-US"));
            foreach (var p in typeof(Resources).GetProperties().Where(p => p.PropertyType == typeof(string)))
                Assert.False(string.IsNullOrEmpty((string)p.GetValue(r)), p.Name);

            Assert.Contains("127.0.0.1:8080", string.Format(r.AuthenticationInfo, "127.0.0.1:8080"));
            var error = string.Format(r.InternalWebControlError, "EplWebControl", "boom");
            Assert.Contains("EplWebControl", error);
            Assert.Contains("boom", error);
            // LoadErrorHtml keeps {0} inside an href, so it is a format template rather than
            // finished HTML.
            Assert.Contains("href=\"{0}\"", r.LoadErrorHtml);
        }
    }
}
