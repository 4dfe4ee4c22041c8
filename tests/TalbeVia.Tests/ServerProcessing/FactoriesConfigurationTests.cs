namespace TalbeVia.Tests.ServerProcessing
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Xml;
    using Castle.DynamicProxy;
    using TalbeVia.CommonTypes;
    using TalbeVia.DataLayer;
    using TalbeVia.Server.Processing;
    using TalbeVia.Server.Processing.Locking;
    using TalbeVia.Server.Repository.Interfaces;
    using Xunit;

    public class FactoriesConfigurationTests
    {
        /// <summary>
        /// A lockable, not abstract entity named DOCUMENT.
        /// </summary>
        private class LockableDocument : IInterceptor
        {
            public void Intercept(IInvocation invocation)
            {
                switch (invocation.Method.Name)
                {
                    case "get_Name": invocation.ReturnValue = "DOCUMENT"; break;
                    case "get_IsLockable": invocation.ReturnValue = true; break;
                    default:
                        var type = invocation.Method.ReturnType;
                        invocation.ReturnValue = type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
                        break;
                }
            }
        }

        private static string ShippedFactories([CallerFilePath] string here = null)
        {
            return Path.Combine(Path.GetDirectoryName(here), "..", "..", "..", "045_TalbeViaServerProcessing", "config", "Factories.xml");
        }

        [Fact]
        public void LockAndUnlockActionsOfTheClientsRequestFindTheLockingProcessor()
        {
            var doc = new XmlDocument();
            doc.Load(ShippedFactories());
            var factories = doc.GetElementsByTagName("FACTORY").Cast<XmlElement>().Select(node =>
            {
                var factory = (IProcessorFactory)typeof(ProcessorFactory).Assembly.CreateInstance(node.GetAttribute("class"), false);
                factory.LoadConfiguration(node);
                return factory;
            }).ToList();
            var entity = new ProxyGenerator().CreateInterfaceProxyWithoutTarget<IServerEntity>(new LockableDocument());

            var builder = new RequestBuilder(1, null, null);
            builder.CreateLockAction("DOCUMENT", new CompoundKey(5L));
            builder.CreateUnlockAction("DOCUMENT", new CompoundKey(5L));
            foreach (XmlElement action in builder.RequestDocument.DocumentElement.ChildNodes)
            {
                var factory = factories.FirstOrDefault(f => f.ActionType == action.Name && f.AcceptObject(entity));
                Assert.True(factory != null, "no factory for " + action.Name);
                Assert.IsType<LockingProcessor>(factory.CreateProcessor(entity, null));
            }
        }
    }
}
