using System;
using System.Data;
using System.Linq;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes.Utils;
using log4net;
using System.Reflection;

namespace TalbeVia.BusinessObjects.InstructionFolderStrategy
{
    /// <summary>
    /// Strategy for a consolidated instruction folder, whose content is described by a saved search
    /// filter.
    /// </summary>
    class ConsolidatedInstructionFolderStrategy : InstructionFolder.InstructionFolderStrategyBase
    {
        public ConsolidatedInstructionFolderStrategy(InstructionFolder folder):base(folder)
        {
        }

        public override TalbeVia.BusinessObjects.Filter Filter
        {
            get
            {
                Guid baseFolderTableID = Guid.Empty;
                long instructionFolderTableID;
                Filter filter = null;

                // The folder UID must convert to long; otherwise no filter is returned.
                if (!CommonUtils.TryConvertTo<long>(Folder.UID.ToString(), out instructionFolderTableID)) return null;

                baseFolderTableID = Folder.GetBaseFolderTableID();

                // The base folder table is addressed by its ID converted to long. Its TABLEFILTERS
                // list holds the saved filters.
                AbstractTable table = new AbstractTable(CommonTools.ConvertToLong(baseFolderTableID));
                if (((ObjectListContainer)table)["TABLEFILTERS"]._GetContent() == null)
                    table.Load("AllAttributes", table.ListFilterConstraint());
                table.Load("AllAttributes", table.ListFilterConstraint());

                DataTable filters = ((ObjectListContainer)table)["TABLEFILTERS"]._GetContent();
                if (filters != null)
                {
                    // Rows are matched against the folder's FILTER attribute read as long, and
                    // only the first match is used.
                    var filterRows =
                        filters.Select().Where(x => DataSetTools.AsLong(x, "ID") == Folder.Attributes.GetLong("FILTER"))
                            .ToArray();
                    if (filterRows.Length > 0)
                    {
                        var filterID = GuidHelper.GetGuid(filterRows[0]["ID"]);
                        // An empty ID yields no filter, so the result stays null.
                        if (filterID != Guid.Empty)
                        {
                            // The filter is loaded fully before it is returned.
                            filter = FilterManager.GetFilter(filterID);
                            filter.Load();
                        }
                    }
                }

                // Null when there is no filter list, no matching row or an empty filter ID.
                return filter;
            }
        }

        public override void FillReadObjectNode(IObjectBuilder objectNode, string loadMode)
        {
            base.FillReadObjectNode(objectNode, loadMode);
            // FILTER is always sent, even when the filter reference itself is not requested.
            objectNode["FILTER"] = Folder.Attributes.GetGuid("FILTER");

            // При запросе содержимого папки поручений запрашиваем фильтр только при указании режима его загрузки.
            string filterLoadMode = GetFilterLoadMode(loadMode);
            if (string.IsNullOrEmpty(filterLoadMode)) return;

            IObjectBuilder filterNode = CreateFilterRelation(objectNode);
            FillFilterRelation(filterNode, filterLoadMode);
        }

        protected IObjectBuilder CreateFilterRelation(IObjectBuilder objectSource)
        {
            log.Debug(@"Метод CreateFilterRelation");
            // The reference name must be FILTER to line up with the attribute set in
            // FillReadObjectNode.
            return objectSource.CreateReference(@"FILTER");
        }

        protected void FillFilterRelation(IObjectBuilder filterNode, string loadMode)
        {
            log.Debug(@"Метод FillFilterRelation, вход");
            filterNode.TableName = @"FILTER";
            filterNode.LoadMode = loadMode;
            log.Debug(@"Метод FillFilterRelation, выход");
        }

        public override void AdjustRequestOptions(IRequestBuilder requestBuilder)
        {
            // Adds the flag with OR so that options already set by the request builder are kept.
            requestBuilder.Options |= RequestOptions.DontLogReadingActions;
        }

        /// <summary> Возвращает режим загрузки фильтра </summary>
        /// <param name="loadMode"> Режим загрузки </param>
        /// <returns> Режим загрузки объекта, описывающего фильтр </returns>
        /// <remarks> Режим загрузки фильтра может отличаться от режима загрузки прикреплённого к нему объекта.
        /// Например, при удалении прикреплённых документов в режиме AllAttributes загружается документ с его полной
        /// информацией, при этом и для фильтра может быть задан режим AllAttributes,
        /// т.к. метод быстродейсвтия загрузки фильтра грузит только сам фильтр, без условий поиска. </remarks>
        protected string GetFilterLoadMode(string loadMode)
        {
            // Ignores loadMode and always answers AllAttributes.
            log.Debug(@"Метод GetFilterLoadMode");
            return @"AllAttributes";
        }

        private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
