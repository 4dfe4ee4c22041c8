using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.Contracts;
using System.Linq;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Client.CommonTypes.Interfaces.ServiceParameters;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Security;

namespace TalbeVia.BusinessObjects.Utils
{
    using BusinessObjects.Instructions;

    /// <summary>
    /// Used for creating viewable .NET objects that contain all information
    /// necessary to display Main and CoExec messages and corresponding Responses and Acknowledgements
    /// received by the ACTUAL receiver defined by UserId property, including messages send to groups, of which
    /// he is the member.   
    /// </summary>
    public class InstructionTreeDataSourceCreatorDisplayOnlyHeads : InstructionTreeDataSourceCreator
    {

        /// <summary>
        /// Initializes a new instance of the InstructionTreeDataSourceCreatorDisplayOnlyHeads class
        /// </summary>
        ///<param name="maxInMinute">Number of InstructionMeta to fetch form server in 1 minute</param>
        /// <param name="maxInIdsGroup">Number of InstructionMeta to fetch form server in 1 request</param>
        /// <param name="minReuseNMin">Number of minutes to reuse cache for requested id</param>
        public InstructionTreeDataSourceCreatorDisplayOnlyHeads(int maxInMinute, int maxInIdsGroup, int minReuseNMin)
            : base(maxInMinute, maxInIdsGroup, minReuseNMin)
        {
        }

        /// <summary>
        /// Initializes a new instance of the InstructionTreeDataSourceCreatorDisplayOnlyHeads class
        /// </summary>
        ///<param name="maxInMinute">Number of InstructionMeta to fetch form server in 1 minute</param>
        /// <param name="maxInIdsGroup">Number of InstructionMeta to fetch form server in 1 request</param>
        /// <param name="minReuseNMin">Number of minutes to reuse cache for requested id</param>
        /// <param name="instructionCache">Custom IInstructionCache</param>
        public InstructionTreeDataSourceCreatorDisplayOnlyHeads(int maxInMinute, int maxInIdsGroup, int minReuseNMin, IInstructionCache instructionCache)
            : base(maxInMinute, maxInIdsGroup, minReuseNMin, instructionCache)
        {
        }

        /// <summary>
        /// Fetches heads in packs of 100 ids per service call and appends one row per head, plus
        /// extra rows for each id that ProcessInstruction collected for it.
        /// </summary>
        protected override DataTable CreateTreeDataTable(IObjectList instructionsList, IInstructionTreeInfoProvider info, bool fullRebuild)
        {
            DataTable data1 = null;

            IEntity instructionEntity = SessionContext.CurrentContext.RepositoryManager.GetEntity(InstructionInit.Manager.InstructionTableName);

            // Packing bounds the size of each GetInstructionIntermediatesForIds request.
            IList<IList<OrgLink>> listOfList = instructionsList.PackList(100);
            bool isNullData = true;
            foreach (IList<OrgLink> orgLinks in listOfList)
            {
                InstructionMeta[] headResults =
                    base.InstanceOfIInstructionService().GetInstructionIntermediatesForIds(SessionContext.CurrentContext.UserId,
                                GetInstructionIntermediatesForIdsParams.FromOrgLinks(orgLinks, null, false, null, false));
                // The table is built lazily on the first pack, so an empty list falls through to
                // the fallback below.
                if (isNullData)
                {
                    data1 = CreateEmptyTable(instructionEntity);
                    // With fullRebuild the info provider is cleared once per call, on the first pack.
                    if (fullRebuild)
                        info.Clear();
                    isNullData = false;
                }
                Type indexColumnType = data1.Columns[TreeListDataSourceCreatorBase.IdColumnName].DataType;
                // Filled by ProcessInstruction with id to parent id pairs; a fresh map per pack.
                Dictionary<long, long> processedIds = new Dictionary<long, long>();

                foreach (InstructionMeta instruction in headResults)
                {
                    HashSet<long> earlierIds = new HashSet<long>(processedIds.Keys);
                    // True means the instruction needs no row of its own.
                    if (this.ProcessInstruction(instructionEntity, info, instruction, processedIds))
                        continue;
                    DataRow row1 = data1.NewRow();
                    this.FillRowWithValues(data1, row1, instruction, indexColumnType, info);
                    row1.EndEdit();
                    data1.Rows.Add(row1);
                    // Each pair becomes a copy of the head row re-keyed to the pair's id and
                    // parent, so the head shows up under several parents. Only pairs collected for
                    // this head are used.
                    foreach (KeyValuePair<long, long> pair in processedIds)
                    {
                        // A parent id of int.MaxValue or more gets no extra row.
                        if (pair.Value >= int.MaxValue || earlierIds.Contains(pair.Key))
                        {
                            continue;
                        }
                        DataRow row2 = data1.NewRow();
                        this.FillRowWithValues(data1, row2, instruction, indexColumnType, info);
                        row2[TreeListDataSourceCreatorBase.IdColumnName] = pair.Key;
                        row2[TreeListDataSourceCreatorBase.ParentIdColumnName] = pair.Value;
                        row2.EndEdit();
                        data1.Rows.Add(row2);
                    }
                }
            }
            if (data1 == null)
                data1 = CreateEmptyTable(instructionEntity);

            // Keeps only rows with an ID; if none match, an empty table is returned (see
            // ApplyFilterToTable).
            return ApplyFilterToTable(data1, String.Format("{0} IS NOT NULL", TreeListDataSourceCreatorBase.IdColumnName));
        }

        #region Overrides of InstructionTreeDataSourceCreator

        /// <summary>
        /// Use method(s) from input collection, to create a tree
        /// </summary>
        /// <param name="handlingMethods">IEnumerable of methods, that handle tree creation</param>
        /// <returns>IObjectList of Instructions</returns>
        protected override IObjectList CreateInstructionTreeFromCollection(IEnumerable<ObjectTreeCreateFromFieldDelegate> handlingMethods)
        {
            // The handling methods are required but unused; a single tree is always built.
            Contract.Requires(handlingMethods != null);

            return CreateInstructionTreeForSingle();
        }
        #endregion
    }
}
