/*
 * Builds a Session on dynamic-proxy fakes that answer every call with a default, then closes it.
 * It checks that a closed session stays invalid after UpdateAccessTime and becomes valid again
 * only through RestoreAccessTime.
 */
namespace TalbeVia.Tests.Server
{
    using System;
    using Castle.DynamicProxy;
    using TalbeVia.Server;
    using TalbeVia.Server.DataLayer;
    using TalbeVia.Server.PrivateConfiguration;
    using Xunit;

    public class SessionTests
    {
        /// <summary>
        /// Answers every call of an interface with the default of its return type.
        /// </summary>
        private class Defaults : IInterceptor
        {
            public void Intercept(IInvocation invocation)
            {
                var type = invocation.Method.ReturnType;
                // Value types other than void get a new default instance; reference types and void
                // get null.
                invocation.ReturnValue = type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
            }
        }

        private static T Fake<T>() where T : class
        {
            return new ProxyGenerator().CreateInterfaceProxyWithoutTarget<T>(new Defaults());
        }

        [Fact]
        public void ClosedSessionStaysInvalidUntilItsAccessTimeIsRestored()
        {
            var session = new Session(Fake<IUserData>(), Fake<IObjectContainer>(), 7, Guid.NewGuid(),
                new Version(1, 0), new UserOverwrites(UserIdsType.Physical));
            Assert.True(session.IsValid());

            session.Close();
            // Updating the access time after Close must not reopen the session.
            session.UpdateAccessTime();

            Assert.False(session.IsValid());
            Assert.True(session.IsClosed());
            // The deletion time of the closed session is expected to fall within an hour from now.
            Assert.True(session.DeleteTime < DateTime.Now.AddHours(1));

            session.RestoreAccessTime(DateTime.Now);

            Assert.True(session.IsValid());
            Assert.False(session.IsClosed());
        }
    }
}
