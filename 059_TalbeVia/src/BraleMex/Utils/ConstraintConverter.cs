/*
 * Converts a web-service constraint tree into repository constraint objects. A ConstraintGroups
 * holds two parallel arrays: Items carries the payload and ItemsElementName carries the choice tag
 * for each entry. The group method pairs the two by index and passes each pair to the per-item
 * method. That method switches on the tag, casts the payload to the type the tag implies, and
 * resolves field names through WebRepositoryManager against the INSTRUCTION entity. NOT, AND, OR
 * and INQUERY entries call back into the group method, so the output nests as deeply as the input.
 */
using System;
using System.Linq;
using System.Reflection;
using TalbeVia.Repository;
using TalbeVia.WebServices.Server.Interfaces;
using TalbeVia.CommonTypes.Utils;
using log4net;
using TalbeVia.Web.BusinessLogic.Exceptions.Documents;
using TalbeVia.Web.BusinessLogic.Instructions;
using ConstraintGroups = TalbeVia.WebServices.Server.Interfaces.ConstraintGroups;

namespace BraleMex.Utils 
{
    public static class ConstraintConverter
    {
        /// <summary>
        /// The logger is handed to each InvalidArgumentFault thrown below.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Returns an empty GroupConstraint when the group has no entries, and throws when the two
        /// parallel arrays cannot be paired.
        /// </summary>
        public static GroupConstraint ToBMServiceConstraint(ConstraintGroups filter)
        {
            var result = new GroupConstraint();
            // A group where both arrays are absent counts as empty rather than malformed.
            if (filter.Items == null && filter.ItemsElementName == null)
            {
                return result;
            }
            // Only one array is null here, so the entries cannot be paired with their tags.
            if (filter.Items == null || filter.ItemsElementName == null)
            {
                throw new InvalidArgumentFault(log, "Число элементов группы не совпадает с числом их типов");
            }
            // Two zero-length arrays return the same empty group as two null arrays.
            if (filter.Items.Length == 0 && filter.ItemsElementName.Length == 0)
            {
                return result;
            }
            // For example, three items with two tags leaves one item without a type, so this
            // throws before any conversion starts.
            if (filter.Items.Length != filter.ItemsElementName.Length)
            {
                throw new InvalidArgumentFault(log, "Число элементов группы не совпадает с числом их типов");
            }
            // Sub-constraints are added in array order, with tag i always paired with item i.
            for (int i = 0; i < filter.ItemsElementName.Length; i++)
            {
                result.AddSubConstraint(ToBMServiceConstraint(filter.ItemsElementName[i], filter.Items[i]));
            }
            return result;
        }

        /// <summary>
        /// The tag alone selects the payload type that Cast expects, so a payload must match its
        /// tag.
        /// </summary>
        public static IConstraint ToBMServiceConstraint(ItemsChoiceType itemChoice, object item)
        {
            switch (itemChoice)
            {
                case ItemsChoiceType.ISNOTNULL:
                case ItemsChoiceType.ISNULL:
                    // Null checks carry only a field name, so the constraint gets null as its
                    // value.
                    var sConstraint = item.Cast<ConstraintAttribute>();
                    var attr = WebRepositoryManager.GetAttribute("INSTRUCTION", sConstraint.Field);
                    return new AttributeConstraint(
                       WebEnumHelper.ToBMServiceConstraintOperation(itemChoice),
                       attr,
                       null
                        );
                case ItemsChoiceType.EQUAL:
                case ItemsChoiceType.GREAT:
                case ItemsChoiceType.IN:
                case ItemsChoiceType.LESS:
                case ItemsChoiceType.LIKE:
                case ItemsChoiceType.NOTEQUAL:
                case ItemsChoiceType.NOTGREAT:
                case ItemsChoiceType.NOTLESS:
                    // All eight comparison tags share one payload shape, and the operation is
                    // derived from the tag.
                    var comparisonConstraint = item.Cast<ConstraintComparison>();
                    var attr2 = WebRepositoryManager.GetAttribute("INSTRUCTION", comparisonConstraint.Field);
                    return new AttributeConstraint(
                       WebEnumHelper.ToBMServiceConstraintOperation(itemChoice),
                       attr2,
                       comparisonConstraint.Value
                        );
                case ItemsChoiceType.INQUERY:
                    var inConstraint = item.Cast<ConstraintInQuery>();
                    var attribute = WebRepositoryManager.GetAttribute("INSTRUCTION", inConstraint.Field);
                    // The object name is looked up twice, once as an entity and once as the owner
                    // of ObjectField.
                    var objEntity = WebRepositoryManager.GetEntity(inConstraint.ObjectName);
                    var objAttr = WebRepositoryManager.GetAttribute(inConstraint.ObjectName, inConstraint.ObjectField);
                    var result = new InQueryConstraint(attribute, objEntity, objAttr)
                                     {
                                         Constraint = ToBMServiceConstraint(inConstraint.CONSTRAINTS)
                                     };
                    return result;
                case ItemsChoiceType.FILTER:
                    var filterConstraint = item.Cast<ConstraintFilter>();
                    var constr = new FilterConstraint("INSTRUCTION", filterConstraint.FilterID);
                    // The null check sits in the loop condition, so a filter with no PARAMETERS
                    // gets no parameters.
                    for (int i = 0; filterConstraint.PARAMETERS != null && i < filterConstraint.PARAMETERS.Length; i++)
                    {
                        constr.Parameters.Add(filterConstraint.PARAMETERS[i].name, filterConstraint.PARAMETERS[i].value);
                    }

                    return constr;
                case ItemsChoiceType.NOT:
                    var notConstraint = item.Cast<ConstraintGroups>();
                    // NOT wraps the whole converted group, not a single item.
                    var notChildConstraint = ToBMServiceConstraint(notConstraint);
                    return new NotConstraint(notChildConstraint);
                case ItemsChoiceType.AND:
                case ItemsChoiceType.OR:
                    var groupConstraint = ToBMServiceConstraint(item as ConstraintGroups);
                    // The group is built as AND; an OR group takes its sub-constraints into an OR group.
                    return itemChoice == ItemsChoiceType.OR
                        ? new GroupConstraint(TalbeVia.Repository.ConstraintGroups.Or, groupConstraint.SubConstraints.ToArray())
                        : groupConstraint;
                default:
                    // Any tag not listed above ends here.
                    throw new InvalidOperationException("Неизвестное значение перечисления ItemsChoiceType");
            }
        }    
    }
}
