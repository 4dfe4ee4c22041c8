/*
 * Checks WatchDogInterceptor on a call to the 32-bit local service. The call passes through, and
 * the timer registered during it asks for shutdown when it fires with a time two days later. After
 * that, calls are answered with a ShutdownRequest fault without reaching the next handler, except
 * a call to Exit. The service is a Castle proxy whose interceptor keeps the shutdown flag and the
 * timer as plain fields. Call is a minimal invocation that also serves as its own method return.
 */
namespace TalbeVia.Tests.Server
{
    using System;
    using System.Reflection;
    using System.ServiceModel;
    using Castle.DynamicProxy;
    using Microsoft.Practices.Unity.InterceptionExtension;
    using TalbeVia.Server.DataLayer.Interfaces.x86;
    using TalbeVia.Server.Subsystem32;
    using TalbeVia.Server.Subsystem32.Unity;
    using Xunit;

    public class WatchDogInterceptorTests
    {
        /// <summary>
        /// The 32-bit service: keeps its shutdown flag and the one timer registered with it.
        /// </summary>
        private class Service : IInterceptor
        {
            public bool ShutdownRequested;
            public ITimerCallback Timer;
            /// <summary>
            /// -1 marks that no timer has been unregistered yet.
            /// </summary>
            public long Unregistered = -1;

            public void Intercept(IInvocation invocation)
            {
                switch (invocation.Method.Name)
                {
                    case "get_ShutdownRequested":
                        invocation.ReturnValue = ShutdownRequested;
                        break;
                    case "set_ShutdownRequested":
                        ShutdownRequested = (bool)invocation.Arguments[0];
                        break;
                    case "RegisterTimer":
                        Timer = (ITimerCallback)invocation.Arguments[0];
                        // 17 is the id handed back for the timer; the test later checks that this
                        // same id is unregistered.
                        invocation.ReturnValue = 17L;
                        break;
                    case "UnregisterTimer":
                        Unregistered = (long)invocation.Arguments[0];
                        break;
                }
            }
        }

        private class Call : IMethodInvocation, IMethodReturn
        {
            public Call(object target, string method)
            {
                Target = target;
                // The method is looked up by name on Call itself, so only the names of Call's
                // public methods, here CreateReport and Exit, can be used.
                MethodBase = typeof(Call).GetMethod(method);
            }

            public MethodBase MethodBase { get; private set; }
            public object Target { get; private set; }
            public object ReturnValue { get; set; }
            public Exception Exception { get; set; }

            public IMethodReturn CreateMethodReturn(object returnValue)
            {
                // A new Call with the same target and method carries the result, leaving this
                // invocation unchanged.
                return new Call(Target, MethodBase.Name) { ReturnValue = returnValue };
            }

            public IMethodReturn CreateExceptionMethodReturn(Exception ex)
            {
                return new Call(Target, MethodBase.Name) { Exception = ex };
            }

            public void CreateReport()
            {
            }

            public void Exit()
            {
            }
        }

        [Fact]
        public void OverdueCallAsksForShutdownAndLaterCallsExceptExitAreRefused()
        {
            var state = new Service();
            var service = new ProxyGenerator().CreateInterfaceProxyWithoutTarget<ILocalService>(state);
            var watchDog = new WatchDogInterceptor();
            int calls = 0;
            // The next handler counts how often it is reached and answers with report.
            GetNextHandlerDelegate next = () => (input, getNext) => { calls++; return input.CreateMethodReturn("report"); };

            Assert.Equal("report", watchDog.Invoke(new Call(service, "CreateReport"), next).ReturnValue);
            // The timer is already unregistered when the call returns, and firing it now does not
            // ask for shutdown.
            Assert.Equal(17L, state.Unregistered);
            Assert.False(state.Timer.OnTimer(DateTime.Now));
            Assert.False(state.ShutdownRequested);
            Assert.True(state.Timer.OnTimer(DateTime.Now.AddDays(2)));
            Assert.True(state.ShutdownRequested);

            IMethodReturn refused = watchDog.Invoke(new Call(service, "CreateReport"), next);
            Assert.IsType<FaultException<ShutdownRequest>>(refused.Exception);
            Assert.Equal(1, calls);
            watchDog.Invoke(new Call(service, "Exit"), next);
            Assert.Equal(2, calls);
        }
    }
}
