/*
 * Holds the filter state for one tree node and turns it into a single query constraint for an
 * entity. BuildFilterConstraint ANDs together whichever date, read, user and search-folder filters
 * are enabled, plus State limits that hide deleted records. It returns null when nothing applies,
 * and it wraps the result in a shortcut lookup for shortcut folders. Settings are saved and loaded
 * by node name. Loading ordinary settings disables the search-folder filter, and loading
 * search-folder settings disables the other three, so after a load only one mode is active.
 */
using System;
using System.Data;
using System.Windows.Forms;

using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects
{
    public class FilterManager
    {
        #region Public Properties

        public DateFilterStructure DateFilter { get; private set; }

        public ReadFilterStructure ReadFilter { get; private set; }

        public UserFilterStructure UserFilter { get; private set; }

        public UserFilterStructure SearchFolderFilter { get; private set; }

        public bool ShowLogicalDeleted { get; set; }

        public bool ShowDeletedInstructions { get; set; }

        #endregion


        #region .Ctors

        /// <summary>
        /// The date filter starts without a limit. ShowLogicalDeleted keeps its default of false
        /// while ShowDeletedInstructions is set to true, so by default deleted non-instruction
        /// records are hidden but deleted instructions are shown.
        /// </summary>
        public FilterManager()
        {
            DateFilter = new DateFilterStructure(DateFilterType.WithoutLimit);
            ReadFilter = new ReadFilterStructure();
            UserFilter = new UserFilterStructure(FilterTypes.UserFilter);
            SearchFolderFilter = new UserFilterStructure(FilterTypes.SearchFolderFilter);
            //по умолчанию показываем удаленных исполнителей
            ShowDeletedInstructions = true;
        }

        #endregion

        #region Public Methods

        public IConstraint BuildFilterConstraint(IEntity container, IEntity entity)
        {
            // AND grouping means a row must satisfy every sub-constraint added below, so each
            // enabled filter narrows the result further.
            GroupConstraint result = new GroupConstraint(ConstraintGroups.And);

            IConstraint tempConstraint;

            if (DateFilter.Enabled)
            {
                tempConstraint = DateFilter.TranslateToConstraint(entity);
                // An enabled filter whose translation yields null is skipped with a log entry, so
                // the remaining filters still apply.
                if (tempConstraint == null)
                    log.Info(
                        "BuildFilterConstraint: Ограничение по дате для текущего узла пусто и не может быть применено");
                else
                {
                    result.AddSubConstraint(tempConstraint);
                }
            }
            else
            {
                log.Info("BuildFilterConstraint: Ограничение по дате для текущего узла отключено");
            }

            if (ReadFilter.Enabled)
            {
                tempConstraint = ReadFilter.TranslateToConstraint(entity);
                if (tempConstraint == null)
                    log.Info(
                        "BuildFilterConstraint: Ограничение по факту прочтения для текущего узла пусто и не может быть применено");
                else
                {
                    result.AddSubConstraint(tempConstraint);
                }
            }
            else
            {
                log.Info("BuildFilterConstraint: Фильтр по факту прочтения для текущего узла отключён");
            }

            // For every entity except INSTRUCTION, hiding deleted records keeps State below 6. For
            // example, State 5 passes and State 6 is excluded. Entities without a State attribute
            // get no such limit.
            if (!ShowLogicalDeleted && entity.Name != "INSTRUCTION")
            {
                IAttribute stateAttribute = entity.GetAttribute("State");
                if (stateAttribute != null)
                {
                    var logicalDeleteConstraint = new AttributeConstraint(ConstraintOperations.Less,
                        stateAttribute, 6, true, false);
                    result.AddSubConstraint(logicalDeleteConstraint);
                }
            }

            // Instructions use a threshold of 5 instead, so State 4 is kept and State 5 is
            // dropped. The entity-name checks make this branch and the one above mutually
            // exclusive.
            if (!ShowDeletedInstructions && entity.Name == "INSTRUCTION")
            {
                IAttribute stateAttribute = entity.GetAttribute("State");
                if (stateAttribute != null)
                {
                    var logicalDeleteConstraint = new AttributeConstraint(ConstraintOperations.Less,
                        stateAttribute, 5, true, false);
                    result.AddSubConstraint(logicalDeleteConstraint);
                }
            }

            if (UserFilter.Enabled)
            {
                // The user filter and the search-folder filter below follow the same enabled/null
                // pattern as the date and read filters.
                IConstraint filterConstraint = UserFilter.TranslateToConstraint(entity);
                if (filterConstraint == null)
                    log.Info(
                        "BuildFilterConstraint: Пользовательский фильтр для текущего узла пуст и не может быть применён");
                else
                {
                    result.AddSubConstraint(filterConstraint);
                }
            }
            else
            {
                log.Info("BuildFilterConstraint: Пользовательский фильтр для текущего узла отключён");
            }

            if (SearchFolderFilter.Enabled)
            {
                IConstraint filterConstraint = SearchFolderFilter.TranslateToConstraint(entity);
                if (filterConstraint == null)
                    log.Info(
                        "BuildFilterConstraint: Пользовательский фильтр для текущего узла пуст и не может быть применён");
                else
                {
                    result.AddSubConstraint(filterConstraint);
                }
            }
            else
            {
                log.Info("BuildFilterConstraint: Текущий узел не является папкой поиска");
            }

            //перепроверка наложенных на узел ограничений
            bool isShortcutFolder = container != null && container.Name == "DOCUMENTPROJECTFOLDER";
            // Returning null signals no restriction at all. Shortcut folders skip this early
            // return because they still need the shortcut lookup even when no filter is active.
            if (result.SubConstraints.Count == 0 && !isShortcutFolder)
            {
                log.Info(
                    "BuildFilterConstraint: На текущий узел не наложено ни одного ограничения! Возвращаем пустой констрейнт!");
                return null;
            }

            // Shortcut folders hold references to documents, not the documents themselves. The
            // filter group is moved inside a query that keeps only entities whose ID appears in
            // DOCUMENTSHORTCUT.DocID. With no filters at all the shortcut query is still built,
            // without an inner filter group.
            if (isShortcutFolder)
            {
                // The repository is taken from the current session context, and the
                // DOCUMENTSHORTCUT entity and its DocID reference are dereferenced without null
                // checks.
                IReferenceAttribute refAttribute = ((IRepositoryManager)SessionContext.CurrentContext.RepositoryManager).CurrentRepository.GetEntity("DOCUMENTSHORTCUT").GetReference("DocID");
                IAttribute iAttribute = entity.GetAttribute("ID");
                return new InQueryConstraint(refAttribute, entity, iAttribute) { Constraint = result.SubConstraints.Count == 0 ? null : result};
            }
            return result;
        }

        /// <summary>
        /// The search-folder filter is not saved here; it has its own method,
        /// SaveSearchFolderSettings.
        /// </summary>
        public void SaveFilterSettings(string nodeName)
        {
            DateFilter.SaveSettings(nodeName);
            ReadFilter.SaveSettings(nodeName);
            UserFilter.SaveSettings(nodeName);
        }

        public void SaveSearchFolderSettings(string nodeName)
        {
            SearchFolderFilter.SaveSettings(nodeName);
        }

        /// <summary>
        /// The needToApplyDateFilterByDefault flag is passed to the read and user filters as well,
        /// not only to the date filter.
        /// </summary>
        public void GetFilterSettings(string nodeName, bool needToApplyDateFilterByDefault)
        {
            DateFilter.GetSettings(nodeName, needToApplyDateFilterByDefault);
            ReadFilter.GetSettings(nodeName, needToApplyDateFilterByDefault);
            UserFilter.GetSettings(nodeName, needToApplyDateFilterByDefault);
            SearchFolderFilter.Enabled = false;
        }

        /// <summary>
        /// The decimal key is converted to a Guid and then resolved through the Guid overload.
        /// </summary>
        public static Filter GetFilter(decimal filterID)
        {
            return GetFilter(GuidHelper.GetGuid(filterID));
        }

        public static Filter GetFilter(Guid filterID)
        {
            // The object is requested under the FILTER type name. The direct cast below throws if
            // the returned object is not a Filter.
            IBusinessObject obj = ((IBusinessObjectFactory)ObjectManager.Instance).GetBusinessObject((CompoundKey)filterID, "FILTER");
            return (Filter) obj;
        }

        /// <summary>
        /// This mirrors GetFilterSettings. It switches off the three ordinary filters so that only
        /// the search-folder filter can contribute to BuildFilterConstraint.
        /// </summary>
        public void GetSearchFolderSettings(string nodeName, bool needToApplyDateFilterByDefault)
        {
            DateFilter.Enabled = false;
            ReadFilter.Enabled = false;
            UserFilter.Enabled = false;
            SearchFolderFilter.GetSettings(nodeName, needToApplyDateFilterByDefault);
        }
        #endregion

        /// <summary>
        /// The UserFilter and SearchFolderFilter values are passed to the two UserFilterStructure
        /// instances to tell them apart.
        /// </summary>
        public enum FilterTypes
        {
            UserFilter,

            DefaultFilter,

            SearchFolderFilter
        }

        /// <summary>
        /// A single shared logger, named after the declaring type, records why each filter was or
        /// was not applied.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
