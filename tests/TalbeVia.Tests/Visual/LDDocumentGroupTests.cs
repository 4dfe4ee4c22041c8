namespace TalbeVia.Tests.Visual
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Runtime.Remoting.Proxies;
    using System.Runtime.Serialization;
    using TalbeVia.SmartControls.InstructionSmartControls;
    using TalbeVia.SmartControls.Interfaces;
    using TalbeVia.Tests.BusinessObjects;
    using Xunit;

    public class LDDocumentGroupTests
    {
        [Fact]
        public void UpdatingFileVersionsWithNoAttachedDocumentChangesNothing()
        {
            // The group is never shown, so it is made without its constructor, which needs a display.
            var group = (LDDocumentGroup)FormatterServices.GetUninitializedObject(typeof(LDDocumentGroup));
            GC.SuppressFinalize(group);
            // The session stand-in's call proxy answers every provider call with null: no attached document.
            var proxyType = typeof(SessionStandIn).GetNestedType("CallProxy", BindingFlags.NonPublic);
            var proxy = (RealProxy)Activator.CreateInstance(proxyType, typeof(IInstructionFormDataProvider), (Func<string, object[], object>)((name, args) => null));
            typeof(LDUserControl).GetField("instructionDataProvider", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(group, proxy.GetTransparentProxy());

            group.OnDocumentChanged(new List<long> { 1 }, false);
        }
    }
}
