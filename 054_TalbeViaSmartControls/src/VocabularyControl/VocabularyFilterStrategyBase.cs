/*
 * Defines the common base for vocabulary filter strategies. A derived class passes the group
 * vocabulary's name to the constructor and supplies the row-filter text, the group title and the
 * grouped attribute. The base loads that vocabulary by name. It also gives defaults for the
 * optional hooks. Sort starts at SortOrder.None unless a derived constructor sets it.
 */
namespace TalbeVia.SmartControls.VocabularyControl
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Windows.Forms;
    using Common.Interfaces.CommonTypes.Utils;
    using CommonTypes.ServerTypes;
    using GuiBase;
    using TalbeVia.BusinessObjects;
    using TalbeVia.BusinessObjects.Interfaces;
    using TalbeVia.BusinessObjects.Utils;
    using TalbeVia.CommonTypes.Utils;

    public abstract class VocabularyFilterStrategyBase: IVocabularyFilterStrategy
    {
        protected string GroupVocabularyTitle { get; set; }
        public SortOrder Sort { get; set; }
        public abstract string BuildFilter(IDictionary<string, Object> arguments, DataTable table);
        public abstract string GroupTitle { get; }
        public abstract string GroupedAttribute { get; }
        protected VocabularyFilterStrategyBase(string groupVocabularyTitle)
        {
            GroupVocabularyTitle = groupVocabularyTitle;
        }
        /// <summary>
        /// Looks up the list by the title given to the constructor and loads it with child links.
        /// It then returns that same list instance.
        /// </summary>
        public IObjectList LoadVocabulary()
        {
            IRuntimeObjectList groupVocabularyElements = VocabulariesLists.Instance[this.GroupVocabularyTitle];
            groupVocabularyElements.LoadGeneric(GroupAttributes.AttributeWithChildLinks);
            return groupVocabularyElements;
        }
        /// <summary>
        /// By default no element is removed. Derived strategies override this to prune the tree.
        /// </summary>
        public virtual IObjectList FilterVocabulary(IObjectList vocabulary, DataTable gridContent, IDictionary<string, Object> arguments)
        {
            return vocabulary;
        }
        public virtual string MainVocabularyName
        {
            get { return string.Empty; }
        }
    }
}
