/*
 * Checks the evaluation limit on a host of its own, so that other tests' lookups don't use up its
 * count. Twenty lookups return rows, and the twenty-first returns none with a restart message.
 */
using Xunit;

namespace ISVLookup.Tests {
    /// <summary>A web process of its own, for the evaluation limit of 20 lookups.</summary>
    public class LimitHost : Host {
        public LimitHost() : base(15556, 18081, 19001) { }
    }

    /// <summary>
    /// IClassFixture starts LimitHost for this class alone.
    /// </summary>
    public class LimitTests : IClassFixture<LimitHost> {
        readonly Host _host;

        public LimitTests(LimitHost host) {
            _host = host;
        }

        [Fact]
        public void TheTwentyFirstLookupReturnsNoRowsAndAsksForARestart() {
            string first = _host.Get("/customLookup/LookupSingle.aspx?customLookupClass=contact&searchValue=smi");
            Assert.Equal(3, Host.GridNames(first).Length);
            Assert.Contains("You have 19 queries left before you need to restart the server.", first);
            // Lookups 2 to 20 go through RetrieveMultiple, so both pages draw on the same count.
            for (int lookup = 2; lookup <= 20; lookup++) {
                Assert.Equal(3, _host.RetrieveNames("searchValue=smi").Length);
            }

            string last = _host.Get("/customLookup/LookupSingle.aspx?customLookupClass=contact&searchValue=smi");
            Assert.Empty(Host.GridNames(last));
            Assert.Contains("You need to restart the server for further evaluation.", last);
        }
    }
}
