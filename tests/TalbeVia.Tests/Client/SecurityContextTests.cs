/*
 * Checks that a SecurityContext created with false as its first argument refuses Initialize. The
 * error carries SS_RES_DISABLED as both its code and its message, and the context reports neither
 * Enabled nor Initialized afterwards, even though the library folder it was given does not exist.
 */
namespace TalbeVia.Tests.Client
{
    using TalbeVia.Security.Client;
    using Xunit;

    public class SecurityContextTests
    {
        [Fact]
        public void DisabledContextRefusesInitializationWithoutLoadingTheLibrary()
        {
            var context = new SecurityContext(false, "no-such-folder", false);

            var error = Assert.Throws<SecurityClientException>(() => context.Initialize("S-1", "container", "prefix", null));

            Assert.Equal(SecurityResult.SS_RES_DISABLED, error.ErrorCode);
            Assert.Equal("SS_RES_DISABLED", error.Message);
            Assert.False(context.Enabled);
            Assert.False(context.Initialized);
        }
    }
}
