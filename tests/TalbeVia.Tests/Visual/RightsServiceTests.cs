/*
 * Checks that RightsService reports the rights of the member passed to GetCurrentRights rather
 * than those of the member selected in the rights tab. A hand-written tab provider fixes both the
 * selection and the one member allowed to set rights. A Castle DynamicProxy stands in for the
 * displayed folder and answers its calls with default values, so the service can read it without a
 * real document.
 */
namespace TalbeVia.Tests.Visual
{
    using System;
    using Castle.DynamicProxy;
    using TalbeVia.BusinessObjects.Interfaces;
    using TalbeVia.SmartControls.Rights;
    using Xunit;

    public class RightsServiceTests
    {
        /// <summary>A rights tab with one member selected, of whom only one named member may change rights.</summary>
        private sealed class RightsTab : IRightsTabProvider
        {
            private readonly Guid _selected;
            private readonly Guid _onlyMemberWithRights;

            public RightsTab(Guid selected, Guid onlyMemberWithRights)
            {
                _selected = selected;
                _onlyMemberWithRights = onlyMemberWithRights;
            }

            public int MembersCount => 2;
            public bool IsDisabled => false;
            public Guid GetSelectedMemberId() => _selected;
            /// <summary>
            /// Returns true only for the owner's id, not the selected one, so the flag asserted at
            /// the end shows which id the service asked about.
            /// </summary>
            public bool IsOnlyMemberWithRightToSetRights(Guid currentMember) => currentMember == _onlyMemberWithRights;
        }

        /// <summary>Answers every call with the default of its type.</summary>
        private sealed class Defaults : IInterceptor
        {
            public void Intercept(IInvocation invocation)
            {
                var type = invocation.Method.ReturnType;
                // In reflection void counts as a value type but cannot be instantiated, so it is
                // excluded; reference-typed returns are left null.
                if (type.IsValueType && type != typeof(void))
                    invocation.ReturnValue = Activator.CreateInstance(type);
            }
        }

        [Fact]
        public void CurrentRightsAreThoseOfTheAskedMemberWhenAnotherIsSelected()
        {
            var owner = Guid.NewGuid();
            var selected = Guid.NewGuid();
            // The proxy implements both interfaces, so type checks for a runtime project folder
            // succeed on it.
            var folder = (IDocumentViewDocument)new ProxyGenerator().CreateInterfaceProxyWithoutTarget(
                typeof(IDocumentViewDocument), new[] { typeof(IRuntimeDocumentProjectFolder) }, new Defaults());
            var service = new RightsService(new RightsTab(selected, owner)) { DisplayedObject = folder };

            // The owner is asked for while another member is selected.
            var rights = service.GetCurrentRights(owner);

            Assert.Equal(owner, rights.ObjectId);
            Assert.True(rights.IsOnlyMemberWithRightToSetDocFolderRights);
        }
    }
}
