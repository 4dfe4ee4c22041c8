/*
 * Checks how ProcessorFactory reads a FACTORY element. The action attribute becomes ActionType,
 * and each PROCESSOR child maps an objectType to a class loaded by assembly file name and full
 * class name. The class must carry ProcessorActivatorAttribute, and the activator type named there
 * builds the instances. The tests cover matching by object type, new versus shared instances, a
 * class without an activator, and a processor list that is not the first child.
 */
namespace TalbeVia.Tests.ServerProcessing
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using TalbeVia.Common.Interfaces.Exceptions;
    using TalbeVia.Server;
    using TalbeVia.Server.DataLayer;
    using TalbeVia.Server.Processing;
    using TalbeVia.Server.Repository.Interfaces;
    using Castle.DynamicProxy;
    using Xunit;

    public class ProcessorFactoryTests
    {
        private class Activator : IProcessorActivator
        {
            /// <summary>
            /// processorClass is ignored, so every instance made through this activator is a
            /// TestProcessor, whatever class the configuration names.
            /// </summary>
            public IProcessor CreateProcessorInstance(Type processorClass, IProcessor parent)
            {
                return new TestProcessor(parent);
            }
        }

        [ProcessorActivator(typeof(Activator))]
        public class TestProcessor : IProcessor
        {
            public TestProcessor(IProcessor parent)
            {
                ParentProcessor = parent;
            }

            public ActionInfo Action { get; set; }
            public void ProcessRequest(RequestInfo request) { }
            public IProcessor ParentProcessor { get; private set; }
            public ITransactionEntry Transaction { get; set; }
            public IObjectContainer Container { get; set; }
            public IList<System.Action> AdditionalActions { get { return null; } }
        }

        /// <summary>
        /// The '+' joins the nested TestProcessor to its declaring class, as reflection writes
        /// nested type names, so the class attribute must use this exact form.
        /// </summary>
        private const string ProcessorClass = "TalbeVia.Tests.ServerProcessing.ProcessorFactoryTests+TestProcessor";

        private static ProcessorFactory Load(string processors)
        {
            var doc = new XmlDocument();
            // Every factory built by Load has the action READ.
            doc.LoadXml("<FACTORY action='READ'>" + processors + "</FACTORY>");
            var factory = new ProcessorFactory();
            factory.LoadConfiguration(doc.DocumentElement);
            return factory;
        }

        /// <summary>
        /// An entity that only answers its name, which is all the factory reads.
        /// </summary>
        private class NamedEntity : IInterceptor
        {
            private readonly string _name;

            public NamedEntity(string name)
            {
                _name = name;
            }

            public void Intercept(IInvocation invocation)
            {
                // Every other member keeps ReturnValue null. A call to a member with a value-type
                // return would make the proxy throw.
                if (invocation.Method.Name == "get_Name")
                    invocation.ReturnValue = _name;
            }
        }

        private static IServerEntity NewEntity(string name)
        {
            return new ProxyGenerator().CreateInterfaceProxyWithoutTarget<IServerEntity>(new NamedEntity(name));
        }

        [Fact]
        public void ProcessorIsLoadedByAssemblyFileNameAndClassForItsObjectType()
        {
            var factory = Load("<PROCESSORS><PROCESSOR objectType='DOCUMENT' assembly='TalbeVia.Tests.dll' class='" + ProcessorClass + "' /></PROCESSORS>");

            Assert.Equal("READ", factory.ActionType);
            Assert.True(factory.AcceptObject(NewEntity("DOCUMENT")));
            Assert.False(factory.AcceptObject(NewEntity("FOLDER")));
            Assert.IsType<TestProcessor>(factory.CreateProcessor(NewEntity("DOCUMENT"), null));
        }

        [Fact]
        public void BoundedProcessorIsNewPerCallAndUnboundedOneIsShared()
        {
            var factory = Load("<PROCESSORS>" +
                "<PROCESSOR objectType='DOCUMENT' assembly='TalbeVia.Tests.dll' class='" + ProcessorClass + "' />" +
                "<PROCESSOR objectType='FOLDER' assembly='TalbeVia.Tests.dll' class='" + ProcessorClass + "' contextBounded='false' />" +
                "</PROCESSORS>");
            var document = NewEntity("DOCUMENT");
            var folder = NewEntity("FOLDER");

            Assert.NotSame(factory.CreateProcessor(document, null), factory.CreateProcessor(document, null));
            Assert.Same(factory.CreateProcessor(folder, null), factory.CreateProcessor(folder, null));
        }

        [Fact]
        public void ClassWithoutProcessorActivatorFailsTheLoad()
        {
            // The named class is this test class, which has no ProcessorActivator attribute, so
            // the failure comes from LoadConfiguration itself.
            Assert.Throws<LoggedException>(() => Load("<PROCESSORS><PROCESSOR objectType='DOCUMENT' assembly='TalbeVia.Tests.dll' class='TalbeVia.Tests.ServerProcessing.ProcessorFactoryTests' /></PROCESSORS>"));
        }

        [Fact]
        public void ProcessorListMustBeTheFirstChild()
        {
            // The leading comment node makes PROCESSORS the second child. ActionType is still
            // read, but no object type is registered, so even DOCUMENT is refused.
            var factory = Load("<!-- list --><PROCESSORS><PROCESSOR objectType='DOCUMENT' assembly='TalbeVia.Tests.dll' class='" + ProcessorClass + "' /></PROCESSORS>");

            Assert.Equal("READ", factory.ActionType);
            Assert.False(factory.AcceptObject(NewEntity("DOCUMENT")));
        }
    }
}
