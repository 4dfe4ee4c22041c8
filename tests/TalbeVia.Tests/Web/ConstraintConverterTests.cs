/*
 * Tests ConstraintConverter.ToBMServiceConstraint, which turns web filter groups and single
 * comparisons into repository constraints. The first test works on plain objects alone. The second
 * registers a temporary module with an INSTRUCTION entity and a Subject attribute in the shared
 * web repository before converting, and removes the module afterwards.
 */
using BraleMex.Utils;
using TalbeVia.CommonConstants.System;
using TalbeVia.Repository;
using TalbeVia.WebServices.Server.Interfaces;
using Xunit;
using WebGroup = TalbeVia.WebServices.Server.Interfaces.ConstraintGroups;

namespace TalbeVia.Tests.Web
{
    /// <summary>
    /// A web filter is turned into repository constraints; an OR group of conditions stays an OR group,
    /// and a LIKE condition becomes a LIKE constraint.
    /// </summary>
    public class ConstraintConverterTests
    {
        [Fact]
        public void OrGroupBecomesAnOrGroupOfItsConditions()
        {
            // Items and ItemsElementName are parallel arrays: entry i of ItemsElementName names
            // the kind of Items[i], here two FILTER conditions with ids 3 and 4.
            var or = new WebGroup
            {
                Items = new object[] { new ConstraintFilter { FilterID = 3 }, new ConstraintFilter { FilterID = 4 } },
                ItemsElementName = new[] { ItemsChoiceType.FILTER, ItemsChoiceType.FILTER }
            };
            // The outer filter holds one item, the OR group, tagged OR in the same parallel-array
            // way.
            var filter = new WebGroup { Items = new object[] { or }, ItemsElementName = new[] { ItemsChoiceType.OR } };

            var result = ConstraintConverter.ToBMServiceConstraint(filter);

            // The top level comes back as an AND group wrapping the single OR group, although the
            // web filter names no AND.
            Assert.Equal(TalbeVia.Repository.ConstraintGroups.And, result.GroupType);
            var group = Assert.IsType<GroupConstraint>(Assert.Single(result.SubConstraints));
            Assert.Equal(TalbeVia.Repository.ConstraintGroups.Or, group.GroupType);
            // Both conditions keep their order, so the ids read back as 3 then 4.
            Assert.Equal(new long[] { 3, 4 }, new[] { ((FilterConstraint)group.SubConstraints[0]).ID, ((FilterConstraint)group.SubConstraints[1]).ID });
        }

        [Fact]
        public void LikeConditionBecomesALikeConstraintOnTheInstructionField()
        {
            // The module name is the key used again by RemoveModule in the finally block.
            var module = new RepositoryModule("WEBLIKE");
            Entity instruction = module.AddEntity("INSTRUCTION", false, "Instructions", "i", "", "", "Поручение", null, null,
                false, true, MemberUsage.Default);
            instruction.AddAttribute("Subject", DataTypes.String, "Main", "Subject", false, false, false, false, null, null,
                SortModes.None, "Subject", "", 100, "1", "", 0, "");
            // The repository comes from the WebRepositoryManager singleton and is shared, so the
            // module is removed in finally even when an assertion fails.
            var repository = (RepositoryClass)WebRepositoryManager.Instance.CurrentRepository;
            repository.AddModule(module, GenerationRepositoryEnum.GenerationClient);
            repository.UpdateData(true);
            try
            {
                var like = new ConstraintComparison { Field = "Subject", Value = "report%" };

                // Here the LIKE kind is passed beside the comparison instead of through an
                // ItemsElementName array.
                var result = Assert.IsType<AttributeConstraint>(ConstraintConverter.ToBMServiceConstraint(ItemsChoiceType.LIKE, like));

                Assert.Equal(ConstraintOperations.Like, result.Operation);
                Assert.Equal("Subject", result.AttributeName);
                Assert.Equal("report%", result.Value);
            }
            finally
            {
                repository.RemoveModule("WEBLIKE");
            }
        }
    }
}
