/*
 * These tests build constraints against a repository module of hand-made entities, each with an
 * integer ID attribute, inside a SessionStandIn that carries the module. The first checks that a
 * shortcut folder still restricts documents through the shortcut's DocID reference when no other
 * filter is left. The second checks that a custom date period whose end is DateTime.MaxValue
 * produces only a lower bound.
 */
namespace TalbeVia.Tests.BusinessObjects
{
    using System;
    using TalbeVia.BusinessObjects;
    using TalbeVia.Repository;
    using Xunit;

    public class FilterManagerTests
    {
        /// <summary>
        /// Creates an entity that uses the given name for all of its name arguments and gives it an
        /// integer ID attribute, which the constraint assertions refer to.
        /// </summary>
        private static Entity AddEntity(RepositoryModule module, string name)
        {
            Entity entity = module.AddEntity(name, false, name, name, "", "", name, null, null, false, true, MemberUsage.Default);
            entity.AddAttribute("ID", DataTypes.Integer, "Main", "ID", true, true, false, false, null, null,
                SortModes.None, "ID", "", 100, "1", "", 0, "");
            return entity;
        }

        [Fact]
        public void AShortcutFolderWithNoFilterStillListsOnlyTheDocumentsItReferences()
        {
            var module = new RepositoryModule("MAIN");
            Entity document = AddEntity(module, "DOCUMENT");
            document.AddAttribute("State", DataTypes.Integer, "Main", "State", false, false, false, false, null, null,
                SortModes.None, "State", "", 100, "1", "", 0, "");
            Entity shortcut = AddEntity(module, "DOCUMENTSHORTCUT");
            // The DocID reference from DOCUMENTSHORTCUT to DOCUMENT is what the shortcut-folder
            // constraint is built from.
            shortcut.AddReference("DocID", "Main", "DocID", false, false, false, false, null, null, "DOCUMENT", "1", "", 0, "");
            Entity shortcutFolder = AddEntity(module, "DOCUMENTPROJECTFOLDER");
            Entity folder = AddEntity(module, "DOCUMENTFOLDER");

            using (new SessionStandIn((method, args) => throw new NotSupportedException(method), module))
            {
                // Showing deleted documents leaves no filter at all.
                var manager = new FilterManager { ShowLogicalDeleted = true };
                // For a plain folder, with deleted documents shown, BuildFilterConstraint returns
                // null.
                Assert.Null(manager.BuildFilterConstraint(folder, document));

                // The shortcut folder still yields an InQueryConstraint that links DocID to
                // DOCUMENT by its ID attribute. Its inner Constraint stays null because there is
                // no other filter to nest.
                var shortcuts = Assert.IsType<InQueryConstraint>(manager.BuildFilterConstraint(shortcutFolder, document));
                Assert.Equal("DocID", shortcuts.AttributeName);
                Assert.Equal("DOCUMENT", shortcuts.EntityName);
                Assert.Equal("ID", shortcuts.EntityAttributeName);
                Assert.Null(shortcuts.Constraint);
            }
        }

        [Fact]
        public void ACustomPeriodWithAnEmptySavedEndDateIsOpenAtTheEnd()
        {
            var module = new RepositoryModule("MAIN");
            Entity folder = AddEntity(module, "DOCUMENTFOLDER");
            folder.AddAttribute("CreateDateTime", DataTypes.DateTime, "Main", "CreateDateTime", false, false, false, false, null, null,
                SortModes.None, "CreateDateTime", "", 100, "1", "", 0, "");

            using (new SessionStandIn((method, args) => throw new NotSupportedException(method), module))
            {
                // As GetSettings leaves a custom period saved with a start date and no end date.
                var filter = new DateFilterStructure(DateFilterType.CustomDaysPeriod)
                {
                    Enabled = true, StartDate = new DateTime(2024, 3, 1), EndDate = DateTime.MaxValue
                };

                // Because EndDate is MaxValue, the group holds exactly one sub-constraint: a
                // NotLess comparison on the start date, with no upper bound.
                var range = Assert.IsType<GroupConstraint>(filter.TranslateToConstraint(folder));
                var start = Assert.IsType<AttributeConstraint>(Assert.Single(range.SubConstraints));
                Assert.Equal(ConstraintOperations.NotLess, start.Operation);
                Assert.Equal(new DateTime(2024, 3, 1), start.Value);
            }
        }
    }
}
