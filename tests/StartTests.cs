/*
 * Checks that a signed-out visitor opening a protected page is sent to sign-in, with the original
 * path passed URL-encoded as redirectUrl.
 */
namespace Evberel.ChannelPortal.Tests;

public class StartTests : PortalTest
{
    [Fact]
    public void SignedOutVisitorOfProtectedPageLandsOnSignIn()
    {
        var app = Open("/agent/bookings");

        // Both assertions are retried until they pass together or ten seconds elapse.
        app.WaitForAssertion(() =>
        {
            Assert.EndsWith("/sign-in?redirectUrl=%2Fagent%2Fbookings", Navigation.Uri);
            Assert.NotNull(app.Find("input#email"));
        }, TimeSpan.FromSeconds(10));
    }
}
