/*
 * Adds extension methods that send an InstructionDataSet to the core service client for a session:
 * saving or sending a project, sending a report against an instruction, and accepting a report.
 * Each operation has a synchronous and a Task-returning form that prepare the data the same way
 * and differ only in the client call. Most validate the data set through
 * CoreServiceClient.CheckInstruction first, and the report methods write identifiers into the data
 * before the call.
 */
using System;
using System.Threading.Tasks;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Common.Interfaces.CommonTypes.ServerTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.Client.Core
{
    public static class InstructionExtensions
    {
        #region Instruction
        /// <summary>
        /// The first row decides the edit type: an F_ID that is null or marks a new object, as
        /// judged by GuidHelper.IsNewObjectID, saves as Add; any other F_ID saves as Edit.
        /// </summary>
        public static SaveMailResult SaveProject(this InstructionDataSet instructions, ICoreServiceClient client, Guid sessionid)
        {
            InstructionEditType editType = InstructionEditType.Add;
            // Also guarantees row 0 exists before it is read below, since an empty table throws.
            CoreServiceClient.CheckInstruction(instructions, "SaveProject", true);
            if (!instructions.Instructions[0].IsF_IDNull() && !GuidHelper.IsNewObjectID(instructions.Instructions[0].F_ID))
            {
                editType = InstructionEditType.Edit;
            }
           
            return client.SaveInstruction(sessionid, instructions, editType);
        }

        public static Task<SaveMailResult> SaveProjectAsync(this InstructionDataSet instructions, ICoreServiceClient client, Guid sessionid)
        {
            InstructionEditType editType = InstructionEditType.Add;
            CoreServiceClient.CheckInstruction(instructions, "SaveProjectAsync", true);
            if (!instructions.Instructions[0].IsF_IDNull() && !GuidHelper.IsNewObjectID(instructions.Instructions[0].F_ID))
            {
                editType = InstructionEditType.Edit;
            }

            return client.SaveInstructionAsync(sessionid, instructions, editType);
        }

        /// <summary>
        /// Unlike the save methods, the data set is not checked here and the edit type is always
        /// None.
        /// </summary>
        public static SendMailResult SendProject(this InstructionDataSet instructions, ICoreServiceClient client, Guid sessionid)
        {
            return client.SendInstruction(sessionid, instructions, InstructionEditType.None);
        }

        public static Task<SendMailResult> SendProjectAsync(this InstructionDataSet instructions, ICoreServiceClient client, Guid sessionid)
        {
            return client.SendInstructionAsync(sessionid, instructions, InstructionEditType.None);
        }

        public static long SendReport(this InstructionDataSet instructions, ICoreServiceClient client, Guid sessionid, long instructionId, InstructionEditTypeOptions options)
        {
            CoreServiceClient.CheckInstruction(instructions, "SendReport", true);
            // The instruction id is written into the data set before the SaveReport call; the
            // service result is reduced to its MailID.
            instructions.SetOriginalInstructionID(instructionId);
            return client.OperInstruction(sessionid, instructions, InstructionEditType.SaveReport, options).MailID;
        }

        public static Task<long> SendReportAsync(this InstructionDataSet instructions, ICoreServiceClient client, Guid sessionid, long instructionId, InstructionEditTypeOptions options)
        {
            CoreServiceClient.CheckInstruction(instructions, "SendReportAsync", true);
            instructions.SetOriginalInstructionID(instructionId);
            // ConvertTask maps the pending result to its MailID so callers await just the id.
            return client.OperInstructionAsync(sessionid, instructions, InstructionEditType.SaveReport, options).ConvertTask(r => r.MailID);
        }

        public static void AcceptReport(this InstructionDataSet instructions, ICoreServiceClient client, Guid sessionid, long instructionId, long reportId)
        {
            // Zero rows are allowed because SetAcceptReportIds adds the row itself.
            CoreServiceClient.CheckInstruction(instructions, "AcceptReport", false);
            SetAcceptReportIds(instructions, instructionId, reportId);

            client.OperInstruction(sessionid, instructions, InstructionEditType.AcceptReport, InstructionEditTypeOptions.None);
        }

        public static Task AcceptReportAsync(this InstructionDataSet instructions, ICoreServiceClient client, Guid sessionid, long instructionId, long reportId)
        {
            CoreServiceClient.CheckInstruction(instructions, "AcceptReportAsync", false);
            SetAcceptReportIds(instructions, instructionId, reportId);

            return client.OperInstructionAsync(sessionid, instructions, InstructionEditType.AcceptReport, InstructionEditTypeOptions.None);
        }

        /// <summary>
        /// Puts the report id in F_ID and the instruction id in F_ParentID of the first row,
        /// creating that row when the table is empty; for instructionId 10 and reportId 25 the row
        /// ends up with F_ID 25 and F_ParentID 10. Rows after the first are left untouched.
        /// </summary>
        static void SetAcceptReportIds(InstructionDataSet instructions, long instructionId, long reportId)
        {
            if (instructions.Instructions.Rows.Count == 0)
            {
                var instructionTable = instructions.Instructions.NewInstructionsRow();
                instructionTable.F_ID = reportId;
                instructionTable.F_ParentID = instructionId;
                instructions.Instructions.Rows.Add(instructionTable);
            }
            else
            {
                instructions.Instructions[0].F_ID = reportId;
                instructions.Instructions[0].F_ParentID = instructionId;
            }
        }
        #endregion
    }
}
