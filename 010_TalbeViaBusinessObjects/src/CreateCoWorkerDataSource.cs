/*
 * Builds one flat DataTable of instructions for the co-worker forms, starting from a context
 * instruction together with its parent and child sheaf lists. CreateFromObjectList collects these
 * instructions into _idToInstructionMap, climbs from each one to its top-most parent, and adds
 * that root's whole subtree depth-first through AddInstructionToTable. A row that is already in
 * the table is only updated, so a subtree shared by several roots is added once. CheckStructure
 * then runs over the rows. It moves execution-report data into the parent rows, counts repeats
 * under base-of-control sheaves, rewires reference rows and drops rows used only as carriers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Windows.Forms;

using log4net;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.GuiBase;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.BusinessObjects
{
    public sealed class CreateCoWorkerDataSource
    {
        private const long ExecReportInstructionTypeId = 132L;
        /// <summary>
        /// These ints are never compared directly; GuidHelper.GetGuid turns them into Guids, which
        /// are compared with the Guids in the SheafTypeParent and SheafTypeChild columns.
        /// </summary>
        private const int SheafTypeBaseOfControl = 13;
        private const int SheafTypeRef = 2;

        /// <summary>
        /// CreateFromObjectList replaces this map on every call, so it holds only the instructions
        /// gathered for the latest context instruction.
        /// </summary>
        private Dictionary<long, Instruction> _idToInstructionMap = new Dictionary<long, Instruction>();
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Создает дерево поручений для форм соисполнителя.
        /// </summary>
        /// <param name="instruction">
        /// Входящее порнучение попавшее в форму в качестве контекстного. От него строится дерево показа.
        /// </param>
        /// <returns></returns> 
        public DataTable CreateFromObjectList(Instruction instruction)
        {
            log.Debug("CreateFromObjectList. Вход");

            IObjectList parents = instruction["PARENTSHEAFS"];
            IObjectList childs = instruction["CHILDSHEAFS"];

            // The child list comes first and the parent list second, so when the same ID is in
            // both lists the entry from the parent list is the one kept.
            _idToInstructionMap = GetInstructionsList(childs, parents);
            _idToInstructionMap.Add(instruction.ID, instruction);

            // Clone copies only the schema of the INSTRUCTION table and no rows, so the result
            // starts empty.
            DataTable resultTable = instruction.InstructionData.Tables["INSTRUCTION"].Clone();
            resultTable = AddColumnsToResultTable(resultTable);
            foreach (KeyValuePair<long, Instruction> kvp in _idToInstructionMap)
            {
                // Several instructions in the map can share one root; the second and later
                // additions of that root hit the existing-row branch of AddInstructionToTable and
                // stop there, so its subtree is not duplicated.
                Instruction root = FindRootInstruction(kvp.Value);
                // Roots are added with a ParentID of 0; CheckStructure later rewrites or clears
                // ParentID.
                AddInstructionToTable(root, 0, resultTable);
            }

            log.Debug("CreateFromObjectList. Выход");

            return CheckStructure(resultTable);
        }

        /// <summary>
        /// Добавляем в результирующую таблицу столбец для ID шнура
        /// </summary>
        /// <param name="resultTable"></param>
        /// <returns></returns>
        private static DataTable AddColumnsToResultTable(DataTable resultTable)
        {
            // The Contains checks avoid a duplicate-column exception when the INSTRUCTION schema
            // already has a column. Columns added without a type get the DataColumn default of
            // string. InstructionRepeatCount is typed int because CheckStructure tests it with "is
            // int".
            if (!resultTable.Columns.Contains("SheafTypeParent"))
                resultTable.Columns.Add("SheafTypeParent");
            if (!resultTable.Columns.Contains("SheafTypeChild"))
                resultTable.Columns.Add("SheafTypeChild");
            if (!resultTable.Columns.Contains("SheafChildID"))
                resultTable.Columns.Add("SheafChildID");
            if (!resultTable.Columns.Contains("ReportExecutionDate"))
                resultTable.Columns.Add("ReportExecutionDate");
            if (!resultTable.Columns.Contains("ReportDocument"))
                resultTable.Columns.Add("ReportDocument");
            if (!resultTable.Columns.Contains("ReportText"))
                resultTable.Columns.Add("ReportText");
            if (!resultTable.Columns.Contains("InstructionRepeatCount"))
                resultTable.Columns.Add("InstructionRepeatCount", typeof(int));
            return resultTable;
        }

        /// <summary>
        /// Получаем список Instruction и ID их Sheaf из переданных объектных списков
        /// </summary>
        /// <param name="objectLists"></param>
        /// <returns></returns>
        private static Dictionary<long, Instruction> GetInstructionsList(params IObjectList[] objectLists)
        {
            Dictionary< long, Instruction> instructions = new Dictionary<long, Instruction>();
            foreach (IObjectList objList in objectLists)
            {
                // A list whose content is null is skipped here and is not loaded, unlike in
                // FindParentInstruction and FindChildrenInstructions.
                if (objList._GetContent() != null)
                {
                    foreach (DataRow row in objList._GetContent().Rows)
                    {
                        Instruction i = Instruction.GetInstruction(row);
                        instructions[i.ID] = i;
                    }
                }
            }
            return instructions;
        }

        /// <summary>
        /// Выбираем из всего множества поручений те, которые включены в дерево для данного соисполнителя
        /// </summary>
        /// <param name="resTable"></param>
        /// <returns></returns>
        private static DataTable CheckStructure(DataTable resTable)
        {
            // Maps a parent row Guid to the first base-of-control child seen under it. The keys
            // are the parent rows that are removed after the loop.
            Dictionary<Guid, Guid> parentsToAvoidDoublingInstructions = new Dictionary<Guid, Guid>();

            // Проходим по всем поручениям, которые получились в результате обхода дерева поручений вверх и вниз от изначального поручения
            for (int i = resTable.Rows.Count - 1; i >= 0; i--)
            {
                DataRow row = resTable.Rows[i];

                // В этом дереве может присутствовать поручение его результата
                if (DataSetTools.AsLong(row, "InstructionTypeID") == ExecReportInstructionTypeId)
                {
                    // Находим родительский для него элемент и заполняем в нем нужную информацию
                    DataRow parentRow = resTable.Rows.FindEx(row["ParentID"]);
                    if (parentRow != null)
                    {
                        parentRow["ReportExecutionDate"] = row["ExecutionDate"];
                        parentRow["ReportDocument"] = row["ATTACHEDDOCUMENT"];
                        parentRow["ReportText"] = row["Text"];
                        // The check is skipped when either date is DBNull. Example: a report dated
                        // 9 March on a parent due 10 March gives InTime; a report dated on the due
                        // date itself gives Overdue, because Compare returns 0, not less than 0.
                        if (row["ExecutionDate"] is DateTime && parentRow["ExecutionDate"] is DateTime)
                        {
                            if (DateTime.Compare((DateTime)row["ExecutionDate"], (DateTime)parentRow["ExecutionDate"]) < 0)
                                parentRow["InTime"] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "InTime");
                            else
                                parentRow["InTime"] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "Overdue");
                        }
                    }

                    // После этого удаляем из дерева, так как он нужен только для передачи информации о результате
                    resTable.Rows.Remove(row);
                }
                else
                {

                    if (GuidHelper.GetGuid(row["SheafTypeParent"]) == GuidHelper.GetGuid(SheafTypeBaseOfControl))
                    {
                        Guid parentGuid = GuidHelper.GetGuid(row["ParentID"]);
                        Guid rowGuid = GuidHelper.GetGuid(row["ID"]);
                        DataRow parentRow = resTable.Rows.FindEx(parentGuid);
                        if (parentRow != null)
                        {
                            // If the parent already carries a count, this row gets parent + 1. For
                            // example, the first child C1 of parent P sets both C1 and P to 1 and
                            // records P→C1. A later child C2 of P then finds P at 1 and gets 2.
                            if (parentRow["InstructionRepeatCount"] is int)
                                row["InstructionRepeatCount"] = (int)parentRow["InstructionRepeatCount"] + 1;
                            else
                                if (parentsToAvoidDoublingInstructions.Keys.Contains(rowGuid))
                            {
                                DataRow row2 = resTable.Rows.FindEx(parentsToAvoidDoublingInstructions[rowGuid]);
                                if (row2 != null && row2["InstructionRepeatCount"] is int)
                                    row2["InstructionRepeatCount"] = (int)row2["InstructionRepeatCount"] + 1;
                            }
                            else
                            {
                                row["InstructionRepeatCount"] = 1;
                                parentRow["InstructionRepeatCount"] = 1;
                            }
                            // Only the first child seen for a parent is stored, so lookups through
                            // this dictionary always lead to that first child.
                            if (!parentsToAvoidDoublingInstructions.Keys.Contains(parentGuid))
                                parentsToAvoidDoublingInstructions.Add(parentGuid, rowGuid);
                        }
                        else
                        {
                            // The parent is not in the table, so the row counts on its own value:
                            // it starts at 1 or increments an existing count.
                            if (row["InstructionRepeatCount"] is int)
                                row["InstructionRepeatCount"] = (int)row["InstructionRepeatCount"] + 1;
                            else
                                row["InstructionRepeatCount"] = 1;
                        }
                    }

                    // Если текущее поручение соисполнятся и его вышележащий шнур тоже соисполнение, удаляем эту строку до выяснения
                    // причин возвращения шнуров типа соисполнение
                    if (GuidHelper.GetGuid(row["SheafTypeChild"]) == GuidHelper.GetGuid(SheafTypeBaseOfControl))
                    {
                        // A removed row may already be a key in
                        // parentsToAvoidDoublingInstructions, which is why the final loop checks
                        // FindEx for null.
                        resTable.Rows.Remove(row);
                    }
                    // А также строки с шнурами типа ссылки
                    else if (GuidHelper.GetGuid(row["SheafTypeChild"]) == GuidHelper.GetGuid(SheafTypeRef)
                            || GuidHelper.GetGuid(row["SheafTypeParent"]) == GuidHelper.GetGuid(SheafTypeRef))
                    {
                        // The row whose ID equals this row's SheafChildID is re-parented under
                        // this row, so a reference sheaf on either side keeps its target attached
                        // here.
                        DataRow refRow = resTable.Rows.FindEx(row["SheafChildID"]);
                        if (refRow != null)
                            refRow["ParentID"] = GuidHelper.GetGuid(row["ID"]);
                    }
                    else
                    {
                        // Every row that is neither a report nor base-of-control child nor
                        // reference gets an empty ParentID, which detaches it from its parent row.
                        DataSetTools.Set(row, "ParentID", Guid.Empty);
                    }
                }
            }

            // Если строка папки соисполнения вырожденная
            foreach (KeyValuePair<Guid, Guid> keyValue in parentsToAvoidDoublingInstructions)
            {
                // Rows removed earlier in the loop are no longer found and are skipped by the null
                // check.
                DataRow row = resTable.Rows.FindEx(keyValue.Key);
                // Удаляем ее
                if (row != null)
                    resTable.Rows.Remove(row);
            }

            return resTable;
        }

        /// <summary>
        /// Adds one instruction and, recursively, its children. It returns the same table it was
        /// given so the calls can chain.
        /// </summary>
        private static DataTable AddInstructionToTable(Instruction instruction, object parentId, DataTable tableToAddTo)
        {
            // Чтобы убрать задвоения, добавляем условие, если это поручение было добавлено как родительское для какого-либо поручения
            // то запись о нем есть в таблице. Тогда нужно обновить информацию в нем, так как в один объект они добавлялись совместно с данными по шнуру
            if (tableToAddTo.Rows.ContainsEx(instruction.ID))
            {
                DataRow rowToAdd = tableToAddTo.Rows.FindEx(instruction.ID);

                if (rowToAdd != null)
                {
                    int index = tableToAddTo.Rows.IndexOf(rowToAdd);
                    rowToAdd = tableToAddTo.Rows[index];

                    Guid sheafWithControl = GuidHelper.GetGuid(SheafTypeBaseOfControl);

                    // These checks only set a column when the instruction's sheaf type is
                    // base-of-control or reference; any other value leaves the existing cell as it
                    // is.
                    if (instruction.Attributes.GetGuid("SheafTypeParent") == sheafWithControl)
                        rowToAdd["SheafTypeParent"] = sheafWithControl;
                    if (instruction.Attributes.GetGuid("SheafTypeChild") == sheafWithControl)
                        rowToAdd["SheafTypeChild"] = sheafWithControl;

                    Guid sheafWithRef = GuidHelper.GetGuid(SheafTypeRef);

                    if (instruction.Attributes.GetGuid("SheafTypeParent") == sheafWithRef)
                        rowToAdd["SheafTypeParent"] = sheafWithRef;
                    if (instruction.Attributes.GetGuid("SheafTypeChild") == sheafWithRef)
                    {
                        rowToAdd["SheafTypeChild"] = sheafWithRef;
                        rowToAdd["SheafChildID"] = instruction.Attributes["SheafChildID"];
                    }
                }
                return tableToAddTo;
            }
            else
            {
                // The row's own ID is the instruction UID, and DatabaseID is the decimal
                // conversion of that UID.
                DataRow row = tableToAddTo.NewRow();
                DataSetTools.Set(row, "ID", instruction.UID);
                row["DatabaseID"] = GuidHelper.ConvertToDecimal(instruction.UID);
                DataSetTools.Set(row, "ParentID", parentId);
                foreach (DataColumn column in tableToAddTo.Columns)
                {
                    // ParentID and DatabaseID are skipped so the attribute copy does not overwrite
                    // the values set just above. Null attributes become DBNull.
                    if (column.ColumnName == "ParentID" || column.ColumnName == "DatabaseID")
                        continue;
                    if (instruction.Attributes[column.ColumnName] == null)
                        row[column] = DBNull.Value;
                    else
                        DataSetTools.Set(row, column.ColumnName, instruction.Attributes[column.ColumnName]);
                }
                // The row is added before its children, so a child's ParentID always points to a
                // row already in the table.
                tableToAddTo.Rows.Add(row);

                // Получаем дочерние ссылки и поручения, и добавляем к данному поручению
                Instruction[] childrenList = FindChildrenInstructions(instruction);
                foreach (Instruction childInstruction in childrenList)
                {
                    AddInstructionToTable(childInstruction, instruction.UID, tableToAddTo);
                }

                return tableToAddTo;
            }
        }

        private static Instruction FindRootInstruction(Instruction instruction)
        {
            Instruction parentInstruction = FindParentInstruction(instruction);
            // Climbs one parent at a time until FindParentInstruction returns null; the last
            // instruction reached is the root.
            return parentInstruction == null ? instruction : FindRootInstruction(parentInstruction);
        }

        /// <summary>
        /// Ищем родительскую ссылку или родительское поручение
        /// </summary>
        /// <param name="instruction"></param>
        /// <returns></returns>
        private static Instruction FindParentInstruction(Instruction instruction)
        {
            IObjectList parentInstructions = instruction["PARENTSHEAFS"];
            DataTable parentInstructionsData = parentInstructions._GetContent();

            if (parentInstructionsData == null)
            {
                // The list is loaded only when its content is still null, and the content is read
                // again after loading.
                instruction.LoadListGeneric("PARENTSHEAFS");
                parentInstructionsData = parentInstructions._GetContent();
            }

            int rowCount = parentInstructionsData.Rows.Count;
            if (rowCount == 0)
            {
                // An instruction with no parent rows is a root for FindRootInstruction.
                return null;
            }
            DataTable tableCopy = parentInstructionsData;
            Instruction notDeleted = GetNotDeletedInstruction(parentInstructions, tableCopy);
            if (notDeleted != null)
            {
                return notDeleted;
            }
            else
            {
                // When every parent is deleted, cancelled or unreadable, the first row is used
                // anyway, so the climb still continues upward.
                DataRow row = tableCopy.Rows[0];
                return Instruction.GetInstruction(row);
            }
        }

        /// <summary>
        /// Ищем дочернюю ссылку или дочернее поручение
        /// </summary>
        /// <param name="instruction"></param>
        /// <returns></returns>
        private static Instruction[] FindChildrenInstructions(Instruction instruction)
        {
            IObjectList parentInstructions = instruction["CHILDSHEAFS"];
            if (parentInstructions._GetContent() == null)
            {
                instruction.LoadListGeneric("CHILDSHEAFS");
            }
            List<Instruction> instructions = new List<Instruction>();
            // The loop runs over a Copy of the child table, so changes to the list's table during
            // the recursive adds do not disturb it.
            foreach (DataRow row in parentInstructions._GetContent().Copy().Rows)
            {
                Instruction instr = Instruction.GetInstruction(row);
                instructions.Add(instr);
            }
            return instructions.ToArray();
        }

        /// <summary>
        /// Определяет существующее родительское поручение (кроме удалённых и отменённых).
        /// </summary>
        /// <param name="parentInstructions">расширяемый список для загрузки при необходимости полного списка родительских поручений.</param>
        /// <returns>существующее родительское поручение, или null, если не удалось его определить.</returns>
        private static Instruction GetNotDeletedInstruction(IObjectList parentInstructions, DataTable dataTable)
        {
            if (dataTable.Rows.Count == 0)
            {
                //всегда должны быть записи для получения родительского поручения
                return null;
            }
            
            Instruction notDeletedParent;
            foreach (DataRow row in dataTable.Rows)
            {
                // Rows for which GetInstruction returns null are skipped. The first parent that is
                // neither deleted nor cancelled wins, in row order.
                notDeletedParent = Instruction.GetInstruction(row);
                if (notDeletedParent == null)
                {
                    //бракованная запись - переходим к следующей.
                    continue;
                }
                if (!notDeletedParent.IsDeleted && !notDeletedParent.IsCanceled)
                {
                    return notDeletedParent;
                }
            }
            return null;
        }
    }
}
