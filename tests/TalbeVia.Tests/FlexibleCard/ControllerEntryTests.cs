/*
 * Checks that a ControllerEntry built for a controller type returns null instead of a controller
 * when the type's static CheckCompatibility rejects the view. NoViewController is that type. Its
 * check returns false for any view, and its constructor takes a view and ignores it. Its other
 * members return false or throw NotSupportedException, so none of them can stand in for real
 * controller work.
 */
namespace TalbeVia.Tests.FlexibleCard
{
    using System;
    using TalbeVia.BusinessObjects.Interfaces;
    using TalbeVia.FlexibleCard.Base;
    using TalbeVia.VisualControls.Interfaces;
    using Xunit;

    /// <summary>A controller type that fits no view.</summary>
    public class NoViewController : IController
    {
        /// <summary>
        /// The compatibility check the entry is built around; returning false for every view, null
        /// included, is what should make the entry give no controller.
        /// </summary>
        public static bool CheckCompatibility(IControlledView view)
        {
            return false;
        }

        /// <summary>
        /// Takes the view and ignores it.
        /// </summary>
        public NoViewController(IControlledView view)
        {
        }

        public IViewableObject BusinessObject { get; set; }
        public ICurrentUser CurrentUser { get; set; }
        public IObjectListContainer VocabulariesList { get; set; }
        public bool Editable { get { return false; } }
        public bool HasChanges { get { return false; } }
        public bool InEditMode { get { return false; } }
        public string CheckRequiredAttribute() { throw new NotSupportedException(); }
        public bool ApplyChanges() { throw new NotSupportedException(); }
        public void BeginEdit() { throw new NotSupportedException(); }
        public bool EndEdit(bool applyChanges) { throw new NotSupportedException(); }
        public void Initialize(bool editMode) { throw new NotSupportedException(); }
        public void RefreshCard() { throw new NotSupportedException(); }
        public object GetControllerValueByName(string Name) { throw new NotSupportedException(); }
        public bool ValidateData() { throw new NotSupportedException(); }
    }

    public class ControllerEntryTests
    {
        [Fact]
        public void NoControllerIsBuiltForAViewItsTypeDoesNotFit()
        {
            var entry = new ControllerEntry(typeof(NoViewController));

            // A null view is passed; since the check rejects every view, the result must be null
            // and no exception is expected.
            Assert.Null(entry.CreateController(null));
        }
    }
}
