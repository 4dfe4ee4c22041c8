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
    }
}
