/*
 * Checks that an AuthenticationException survives a BinaryFormatter round trip through a memory
 * stream with its formatted message and its fault sub-code kept.
 */
namespace TalbeVia.Tests.CommonTypes
{
    using System.IO;
    using System.Runtime.Serialization.Formatters.Binary;
    using log4net;
    using TalbeVia.Common.Interfaces.Exceptions;
    using Xunit;

    public class AuthenticationExceptionTests
    {
        [Fact]
        public void SerializedExceptionComesBackWithItsSubCode()
        {
            // No logger is given; the message is a format string with one argument filled in.
            var sent = new AuthenticationException((ILog)null, AuthenticationFaultSubCodes.IncorrectUserData, "Login {0} refused", "ivanov");
            var formatter = new BinaryFormatter();
            var stream = new MemoryStream();
            formatter.Serialize(stream, sent);
            stream.Position = 0;

            var received = (AuthenticationException)formatter.Deserialize(stream);

            Assert.Equal("Login ivanov refused", received.Message);
            // The sub-code comes back as the enum member's name under the FaultSubCode key of
            // Data.
            Assert.Equal("IncorrectUserData", received.Data[AuthorizationConstants.FaultSubCode]);
        }
    }
}
