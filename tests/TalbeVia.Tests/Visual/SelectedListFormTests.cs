namespace TalbeVia.Tests.Visual
{
    using System.Collections.Generic;
    using System.Reflection;
    using System.Runtime.Serialization;
    using TalbeVia.VisualControls;
    using TalbeVia.VisualControls.Interfaces;
    using Xunit;

    /// <summary>In multi-select mode the selected id is the first chosen entry, not one still available.</summary>
    public class SelectedListFormTests
    {
        [Fact]
        public void MultiSelectGivesTheIdOfTheFirstChosenEntry()
        {
            // The form is never shown, so it is made without its constructor, which needs a display.
            var form = (SelectedListForm)FormatterServices.GetUninitializedObject(typeof(SelectedListForm));
            form.LoadMode = new LoadModeStruct { MultiSelectMode = true };
            SetList(form, "AvailableItems", new List<AttributeValue> { new AttributeValue(5L, "Left") });
            SetList(form, "SelectedItems", new List<AttributeValue> { new AttributeValue(9L, "Chosen") });

            Assert.Equal("9", form.GetSelectedID());

            // After "select all" nothing is left to choose from.
            SetList(form, "AvailableItems", new List<AttributeValue>());
            Assert.Equal("9", form.GetSelectedID());
        }

        private static void SetList(SelectedListForm form, string name, List<AttributeValue> items)
        {
            typeof(SelectedListForm).GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form, items);
        }
    }
}
