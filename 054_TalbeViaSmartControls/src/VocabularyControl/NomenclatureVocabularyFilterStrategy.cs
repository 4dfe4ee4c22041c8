namespace TalbeVia.SmartControls.VocabularyControl
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Text;
    using Common.Interfaces.CommonTypes.Utils;
    using GuiBase;
    using TalbeVia.BusinessObjects;
    using TalbeVia.BusinessObjects.Base;
    using TalbeVia.BusinessObjects.Interfaces;
    using TalbeVia.BusinessObjects.Utils;
    using TalbeVia.CommonTypes.Utils;
    using TalbeVia.Repository;

    /// <summary>
    /// Фильтр для дерева справочников 
    /// В выбранной вкладке показываются только те элементы, у которых присутствуют документы.
    /// <para> Меняется при смене дерева, смене документа или года. </para>
    /// </summary>
    public class NomenclatureVocabularyFilterStrategy: VocabularyFilterStrategyBase
    {
        public NomenclatureVocabularyFilterStrategy()
            : base("DEPARTMENTS")
        {
            Sort = System.Windows.Forms.SortOrder.Ascending;
        }
        /// <summary>
        /// Creates the filter: DepId equals the selected tree object and the year filter for the action year.
        /// </summary>
        /// <param name="arguments">Args are not null because we check it before</param>
        /// <param name="vocabularyContent"></param>
        /// <returns></returns>
        public override string BuildFilter(IDictionary<string, Object> arguments, DataTable vocabularyContent)
        {
            // Criteria are joined with AND; with no known arguments the filter is an empty string.
            List<string> criteries = new List<string>(arguments.Count);
            object argument;
            if (arguments.TryGetValue("SelectedTreeObject", out argument))
            {
                // The selected tree object is cast to IDocumentViewDocument, so any other type
                // here throws InvalidCastException.
                IConstraint constraint = AttributeConstraint.Equal("DepId", ((IDocumentViewDocument)argument).UID);
                criteries.Add("(" + DataSetTools.BuildFilter(constraint, vocabularyContent) + ")");
            }
            if (arguments.TryGetValue("ActionYear", out argument))
            {
                // ActionYear must hold a boxed int; any other type throws on unboxing.
                int yearToShow = (int)argument;
                criteries.Add(this.BuildYearFilter(yearToShow));
            }

            return string.Join(" AND ", criteries);
        }
        public override string GroupTitle
        {
            get { return TalbeViaResourceManager.Instance.GetString("FormsGroup", "lblGroupTitleDepartment"); }
        }
        public override string GroupedAttribute
        {
            get { return "DepId"; }
        }
        public override IObjectList FilterVocabulary(IObjectList vocabulary, DataTable gridContent, IDictionary<string, object> arguments)
        {
            HashSet<IBusinessObject> resultSet = new HashSet<IBusinessObject>();
            // Without grid content nothing can be checked, so the whole vocabulary is returned
            // unfiltered.
            if (gridContent == null)
                return vocabulary;

            Dictionary<Guid, IBusinessObject> objectsShingle = BuildObjectsShingle(vocabulary);
            //не пытаемся менять переданный нам словарь, а копируем его
            arguments = new Dictionary<string, object>(arguments);
            foreach (IBusinessObject businessObject in vocabulary)
            {
                arguments["SelectedTreeObject"] = businessObject;
                // An element is kept only if at least one grid row matches its department and,
                // when given, the year.
                if (this.HasNomenclature(gridContent, arguments))
                    this.UntwistTree(businessObject, resultSet, objectsShingle);
            }
            IVocabularyList vocabulariesList = ((IObjectManager)ObjectManager.Instance).Vocabularies;
            IEntity vocabulariesEntity = SessionContext.CurrentContext.RepositoryManager.GetEntity(vocabulariesList.ItemObjectType);
            return new ViewableOnlyObjectList(resultSet, vocabulariesList, vocabulariesEntity, SessionContext.CurrentContext.RepositoryManager);
        }
        private void UntwistTree(IBusinessObject businessObject, HashSet<IBusinessObject> resultSet, Dictionary<Guid, IBusinessObject> objectsShingle)
        {
            // Walks up through ParentID until the parent is not in this vocabulary; a root ends
            // the walk.
            for (IBusinessObject currentObject = businessObject; currentObject != null; )
            {
                resultSet.Add(currentObject);
                Guid parentId = currentObject.Attributes.GetGuid("ParentID");
                // A cycle in ParentID would loop for ever, since the set ignores repeats and does
                // not stop the walk.
                currentObject = objectsShingle.ContainsKey(parentId) ? objectsShingle[parentId] : null;
            }
        }
        private bool HasNomenclature(DataTable vocabularyContent, IDictionary<string, object> arguments)
        {
            // One DataTable.Select runs per vocabulary element, so the cost grows with elements
            // times rows.
            DataRow[] findedRows = vocabularyContent.Select(this.BuildFilter(arguments, vocabularyContent));
            return findedRows.Length > 0;
        }
        private static Dictionary<Guid, IBusinessObject> BuildObjectsShingle(IObjectList vocabulary)
        {
            Dictionary<Guid, IBusinessObject> result = new Dictionary<Guid, IBusinessObject>();
            foreach (IBusinessObject businessObject in vocabulary)
            {
                Guid id = businessObject.Attributes.GetGuid("ID");
                // Duplicate IDs overwrite each other; the last element with a given ID wins.
                result[id] = businessObject;
            }
            return result;
        }

        /// <summary>
        /// Мы показываем только 3 типа групп(папок) документов 
        /// 1 Обычная папка (IsTransFolder = '-'): год равен заданному. YEAR — атрибут папки.
        /// 2 Переходящая папка (IsTransFolder = '+'): ГОД ОКОНЧАНИЯ не заполнен или равен «1»,
        /// а ГОД меньше либо равен заданному.
        /// 3 Переходящая папка (IsTransFolder = '+'): ГОД ОКОНЧАНИЯ заполнен и не равен «1»,
        /// заданный год лежит в диапазоне от ГОДА до ГОДА ОКОНЧАНИЯ.
        /// IsTransFolder - атрибут папки. Может принимать значения + или -.
        /// </summary>
        private string BuildYearFilter(int yearToShow)
        {
            // Years are compared as quoted strings, which orders correctly only while all years
            // have four digits. For 2024: an ordinary folder needs Year 2024; a transferring
            // folder with YearEnd null or '1' needs Year up to 2024; one with YearEnd 2026 and
            // Year 2022 matches.
            return string.Format(
                "((IsTransFolder = '-' AND Year = '{0}') OR " + 
                "(IsTransFolder = '+' AND " + 
                "((ISNULL(YearEnd,'1') = '1' AND Year <= '{0}') OR " + 
                "(ISNULL(YearEnd,'1') <> '1' AND Year <= '{0}' AND YearEnd >= '{0}'))))",
                yearToShow);
        }
    }
}
