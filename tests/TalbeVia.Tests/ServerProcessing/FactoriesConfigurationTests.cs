/*
 * Checks that the shipped factory configuration sends client requests to the right processors.
 * Each test loads every FACTORY element of that XML into an IProcessorFactory and asks which
 * processor type a factory creates for an IServerEntity. The entities are Castle DynamicProxy
 * interface proxies without a target, and their interceptors answer only a few getters. The first
 * test runs the lock and unlock actions built by RequestBuilder. The second checks that an entity
 * whose parent is DOCUMENT gets the document's sign and update processors.
 */
namespace TalbeVia.Tests.ServerProcessing
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Xml;
    using Castle.DynamicProxy;
    using TalbeVia.CommonTypes;
    using TalbeVia.DataLayer;
    using TalbeVia.Server.Processing;
    using TalbeVia.Server.Processing.Locking;
    using TalbeVia.Server.Processing.Sign;
    using TalbeVia.Server.Processing.Writing;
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
                        // Every other call returns the default of its return type: a zeroed value
                        // for value types, so flags read false, and null for reference types and
                        // void. A null ReturnValue on a value-type return makes the proxy throw.
                        invocation.ReturnValue = type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
                        break;
                }
            }
        }

        /// <summary>
        /// A not abstract entity with the given name and parents (null for a root, as after the
        /// repository has resolved its parents).
        /// </summary>
        private class Kind : IInterceptor
        {
            private readonly string _name;
            /// <summary>
            /// For a root, new Kind("DOCUMENT", null) binds the params array itself to null, so
            /// get_Parents answers null and not an empty array.
            /// </summary>
            private readonly IServerEntity[] _parents;

            public Kind(string name, params IServerEntity[] parents)
            {
                _name = name;
                _parents = parents;
            }

            public void Intercept(IInvocation invocation)
            {
                switch (invocation.Method.Name)
                {
                    case "get_Name": invocation.ReturnValue = _name; break;
                    case "get_Parents": invocation.ReturnValue = _parents; break;
                    default:
                        var type = invocation.Method.ReturnType;
                        invocation.ReturnValue = type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
                        break;
                }
            }
        }

        /// <summary>
        /// CallerFilePath fills here with this source file's path at build time. The config is
        /// therefore found three folders up and then inside the processing project, relative to the
        /// source tree and not to the test output folder.
        /// </summary>
        private static string ShippedFactories([CallerFilePath] string here = null)
        {
            return Path.Combine(Path.GetDirectoryName(here), "..", "..", "..", "045_TalbeViaServerProcessing", "config", "Factories.xml");
        }

        private static List<IProcessorFactory> LoadShippedFactories()
        {
            var doc = new XmlDocument();
            doc.Load(ShippedFactories());
            return doc.GetElementsByTagName("FACTORY").Cast<XmlElement>().Select(node =>
            {
                // The class attribute is looked up only in the assembly holding ProcessorFactory,
                // case-sensitively. CreateInstance returns null for an unknown name, and the
                // LoadConfiguration call below then fails.
                var factory = (IProcessorFactory)typeof(ProcessorFactory).Assembly.CreateInstance(node.GetAttribute("class"), false);
                factory.LoadConfiguration(node);
                return factory;
            }).ToList();
        }

        [Fact]
        public void LockAndUnlockActionsOfTheClientsRequestFindTheLockingProcessor()
        {
            var factories = LoadShippedFactories();
            var entity = new ProxyGenerator().CreateInterfaceProxyWithoutTarget<IServerEntity>(new LockableDocument());

            var builder = new RequestBuilder(1, null, null);
            builder.CreateLockAction("DOCUMENT", new CompoundKey(5L));
            builder.CreateUnlockAction("DOCUMENT", new CompoundKey(5L));
            // Each child element of the built request is one action, and its element name is
            // matched against ActionType. The loop casts every child to XmlElement.
            foreach (XmlElement action in builder.RequestDocument.DocumentElement.ChildNodes)
            {
                // A factory is chosen only when both its action type and AcceptObject agree. The
                // first such factory in file order wins.
                var factory = factories.FirstOrDefault(f => f.ActionType == action.Name && f.AcceptObject(entity));
                Assert.True(factory != null, "no factory for " + action.Name);
                // The processor is created with no parent processor.
                Assert.IsType<LockingProcessor>(factory.CreateProcessor(entity, null));
            }
        }

        [Fact]
        public void SignAndUpdateOfADocumentSubtypeFindTheProcessorsOfTheRootDocument()
        {
            var factories = LoadShippedFactories();
            var proxies = new ProxyGenerator();
            var document = proxies.CreateInterfaceProxyWithoutTarget<IServerEntity>(new Kind("DOCUMENT", null));
            // The subtype's only parent is the DOCUMENT proxy. The asserts show that the SIGN and
            // UPDATE factories give this subtype the processors of its root document.
            var registered = proxies.CreateInterfaceProxyWithoutTarget<IServerEntity>(new Kind("REGISTEREDDOCUMENT", document));

            // First throws if no factory has the action. AcceptObject is not consulted here, so
            // the first SIGN and UPDATE factories in file order are the ones used.
            Assert.IsType<SignDocumentProcessor>(factories.First(f => f.ActionType == "SIGN").CreateProcessor(registered, null));
            Assert.IsType<WriteDocProcessor>(factories.First(f => f.ActionType == "UPDATE").CreateProcessor(registered, null));
        }
    }
}
