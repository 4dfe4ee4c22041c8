/*
 * Exercises how constraints are built and persisted. AttributeConstraint.In and
 * GroupConstraint.Combine shape constraints and Clone copies a group. Output from ConstraintSaver
 * is then read back by ConstraintLoader to confirm that the operation and value survive, including
 * under a culture whose decimal separator is a comma.
 */
namespace TalbeVia.Tests.Repository
{
    using TalbeVia.Repository;
    using Xunit;

    public class ConstraintTests
    {
        [Fact]
        public void InOfOneKeyIsEqualAndAnOrGroupKeepsEachConstraintOnceAndClonesItsParts()
        {
            // An In with one element collapses to Equal, with that single item as its value; with
            // two elements the In operation is kept.
            var single = (AttributeConstraint)AttributeConstraint.In("Status", new[] { 5 });
            var list = (AttributeConstraint)AttributeConstraint.In("Status", new[] { 5, 7 });
            Assert.Equal(ConstraintOperations.Equal, single.Operation);
            Assert.Equal(5, single.Value);
            Assert.Equal(ConstraintOperations.In, list.Operation);

            // Combine skips the null argument and, left with one constraint, returns that same
            // instance instead of a group.
            Assert.Same(single, GroupConstraint.Combine(ConstraintGroups.Or, null, single));
            // Passing single twice yields a group of two: the repeated instance is kept once, in
            // the order it was first seen.
            var group = (GroupConstraint)GroupConstraint.Combine(ConstraintGroups.Or, single, list, single);
            Assert.Equal(ConstraintGroups.Or, group.GroupType);
            Assert.Equal(new IConstraint[] { single, list }, group.SubConstraints);

            var clone = (GroupConstraint)group.Clone();
            Assert.Equal(2, clone.SubConstraints.Count);
            // The clone holds new sub-constraint objects that keep the same attribute name.
            Assert.NotSame(single, clone.SubConstraints[0]);
            Assert.Equal("Status", ((AttributeConstraint)clone.SubConstraints[0]).AttributeName);
        }

        [Fact]
        public void AStartsWithConstraintSavedToXmlLoadsBackAsStartsWith()
        {
            Entity entity = new RepositoryModule("MAIN").AddEntity("Document", false, "Documents", "d", "", "", "Документ",
                null, null, false, true, MemberUsage.Default);
            entity.AddAttribute("Title", DataTypes.String, "Main", "Title", false, false, false, false, null, null,
                SortModes.None, "Title", "", 100, "1", "", 0, "");
            var saved = ConstraintSaver.ConstraintSave(
                new AttributeConstraint(ConstraintOperations.StartsWith, entity.GetOnlyThisEntityAttribute("Title"), "Ab"));
            var loaded = (AttributeConstraint)ConstraintLoader.LoadXmlConstraints(saved);
            Assert.Equal(ConstraintOperations.StartsWith, loaded.Operation);
            Assert.Equal("Ab", loaded.Value);
        }

        [Fact]
        public void FractionsAreSavedWithAPointUnderARussianCultureSoAnInListLoadsBackItemForItem()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // Under ru-RU, 1.5 formats as 1,5. The saved form is expected to use a point, and the
            // previous culture is restored in finally.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("ru-RU");
            try
            {
                var saved = ConstraintSaver.ConstraintSave(AttributeConstraint.In("Sum", new[] { 1.5m, 2.25m }));
                var loaded = (AttributeConstraint)ConstraintLoader.LoadXmlConstraints(saved);
                Assert.Equal(new[] { "1.5", "2.25" }, loaded.Value);

                saved = ConstraintSaver.ConstraintSave(AttributeConstraint.Equal("Sum", 1.5m));
                Assert.Equal("1.5", ((AttributeConstraint)ConstraintLoader.LoadXmlConstraints(saved)).Value);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
