namespace TalbeVia.Tests.Repository
{
    using TalbeVia.Repository;
    using Xunit;

    public class ConstraintTests
    {
        [Fact]
        public void InOfOneKeyIsEqualAndAnOrGroupKeepsEachConstraintOnceAndClonesItsParts()
        {
            var single = (AttributeConstraint)AttributeConstraint.In("Status", new[] { 5 });
            var list = (AttributeConstraint)AttributeConstraint.In("Status", new[] { 5, 7 });
            Assert.Equal(ConstraintOperations.Equal, single.Operation);
            Assert.Equal(5, single.Value);
            Assert.Equal(ConstraintOperations.In, list.Operation);

            Assert.Same(single, GroupConstraint.Combine(ConstraintGroups.Or, null, single));
            var group = (GroupConstraint)GroupConstraint.Combine(ConstraintGroups.Or, single, list, single);
            Assert.Equal(ConstraintGroups.Or, group.GroupType);
            Assert.Equal(new IConstraint[] { single, list }, group.SubConstraints);

            var clone = (GroupConstraint)group.Clone();
            Assert.Equal(2, clone.SubConstraints.Count);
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
    }
}
