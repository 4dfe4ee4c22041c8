/*
 * Checks that TLDLblEditBtn.TryDefineAutoSearchMode accepts FilterAutoSearchMode.On without
 * yielding Deny, and turns Contains into AutoSearchMode.Contains.
 */
namespace TalbeVia.Tests.Visual
{
    using System;
    using System.Runtime.Serialization;
    using TalbeVia.BusinessObjects.Interfaces;
    using TalbeVia.CommonTypes;
    using TalbeVia.SmartControls;
    using Xunit;

    public class FilterParameterEditTests
    {
        [Fact]
        public void AnExplicitlyEnabledAutoSearchIsNotDeniedAndKeepsItsKind()
        {
            // The edit is never shown, so it is made without its constructor, which needs a display.
            var edit = (TLDLblEditBtn)FormatterServices.GetUninitializedObject(typeof(TLDLblEditBtn));
            // The object's constructor never ran, so its finalizer is kept from running on fields
            // that were never set.
            GC.SuppressFinalize(edit);
            AutoSearchMode mode;

            // The same out variable is reused, so each assertion reads the mode from the call just
            // before it.
            Assert.True(edit.TryDefineAutoSearchMode(new FilterParameterInfo { AutoSearch = FilterAutoSearchMode.On }, out mode));
            Assert.NotEqual(AutoSearchMode.Deny, mode);
            Assert.True(edit.TryDefineAutoSearchMode(new FilterParameterInfo { AutoSearch = FilterAutoSearchMode.Contains }, out mode));
            Assert.Equal(AutoSearchMode.Contains, mode);
        }
    }
}
