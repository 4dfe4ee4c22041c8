/*
 * Builds a DataTable row-filter string for organization grid rows, grouped by organization group.
 * The constructor passes "ORGANIZATIONSGROUPS" to the base, which uses it as the name for
 * LoadVocabulary. BuildFilter joins an optional OrgGroupID condition and a StateID condition with
 * AND. This class does not override FilterVocabulary, so the vocabulary is returned unchanged.
 */
namespace TalbeVia.SmartControls.VocabularyControl
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Windows.Forms;
    using GuiBase;
    using Common.Interfaces.CommonTypes.Utils;
    using TalbeVia.CommonTypes.Utils;
    using TalbeVia.Repository;
    public class OrganizationsGroupsVocabularyFilterStrategy: VocabularyFilterStrategyBase
    {
        public OrganizationsGroupsVocabularyFilterStrategy()
            : base("ORGANIZATIONSGROUPS")
        {}
        public override string BuildFilter(IDictionary<string, Object> arguments, DataTable table)
        {
            List<string> argsList = new List<string>(arguments.Count);
            object currentArgument;
            if (arguments.TryGetValue("SelectedTreeObject", out currentArgument))
            {
                // The selected tree object is cast to IDocumentViewDocument, so an argument of
                // another type throws here. Its UID is matched against OrgGroupID.
                IConstraint groupConstraint = AttributeConstraint.Equal("OrgGroupID", 
                                                                        ((TalbeVia.BusinessObjects.Interfaces.IDocumentViewDocument)currentArgument).UID);
                argsList.Add("(" + DataSetTools.BuildFilter(groupConstraint, table) + ")");
            }
            //показываем только закрытые/скрываем закрытые
            string stateConditionFormat = arguments.TryGetValue("ShowClosed", out currentArgument) ? "({0} = {1})" : "({0} <> {1})";
            // The state condition is always added, so the result is never empty. With no arguments
            // it is "(StateID <> 5)". Only the presence of a ShowClosed key matters, not its
            // value; when the key is present the condition becomes "(StateID = 5)".
            argsList.Add(string.Format(stateConditionFormat, "StateID", 5));
            return String.Join(" AND ", argsList);

        }
        public override string GroupTitle
        {
            get { return TalbeViaResourceManager.Instance.GetString("FormsGroup", "lblGroupTitleOrgGroup"); }
        }
        public override string GroupedAttribute
        {
            get { return "OrgGroupID"; }
        }
    }
}
