/*
 * Checks that UserContext reads the signed-in user, the delegating user and the rights from the
 * claims of the thread's current principal. SignIn replaces Thread.CurrentPrincipal, so the test
 * saves the previous principal first and restores it in finally, and later code on the same thread
 * does not see the test's principal.
 */
namespace TalbeVia.Tests.Client
{
    using System.Security.Principal;
    using System.Threading;
    using TalbeVia.CommonTypes.Authorization;
    using TalbeVia.Offline.Common;
    using Xunit;
    using Claim = System.Security.Claims.Claim;
    using ClaimsIdentity = Microsoft.IdentityModel.Claims.ClaimsIdentity;

    public class UserContextTests
    {
        private const string NameIdentifier = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier";

        /// <summary>
        /// Builds one name-identifier claim and one delegating-user claim, then adds one rights
        /// claim for each entry in rights; the null roles array gives the principal no roles.
        /// </summary>
        private static void SignIn(string userId, string delegatingUserId, params string[] rights)
        {
            var identity = new ClaimsIdentity(new[] { new Claim(NameIdentifier, userId), new Claim(TalbeViaClaimTypes.DelegatingUserID.OriginalString, delegatingUserId) }, "test");
            foreach (string right in rights)
                identity.AddClaim(new Claim(TalbeViaClaimTypes.Rights.OriginalString, right));
            Thread.CurrentPrincipal = new GenericPrincipal(identity, null);
        }

        [Fact]
        public void DeputyModeAndRightsComeFromTheSignInClaims()
        {
            // The principal is saved before any SignIn so the finally block can restore it even
            // when an assertion fails.
            IPrincipal saved = Thread.CurrentPrincipal;
            try
            {
                // A blank delegating user: the user works for himself.
                SignIn("7", " ", "3", "15");
                Assert.Equal(7, UserContext.PhysicalUserID);
                Assert.False(UserContext.IsDeputyMode);
                Assert.True(UserContext.IsUserHasRight(15));
                Assert.False(UserContext.IsUserHasRight(4));

                // The delegating-user claim names another user than the signed-in one: deputy mode.
                SignIn("9", "7");
                Assert.Equal(9, UserContext.CurrentUserID);
                Assert.Equal(7, UserContext.PhysicalUserID);
                Assert.True(UserContext.IsDeputyMode);
                Assert.Empty(UserContext.Rights);
            }
            finally
            {
                Thread.CurrentPrincipal = saved;
            }
        }
    }
}
