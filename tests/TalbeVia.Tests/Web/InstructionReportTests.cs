/*
 * Tests two parts of the web instruction logic: Instruction.TransformReport, which adds a report
 * row to an InstructionDataSet, and the private static InstructionFacade.CheckReportSender, which
 * is reached by reflection. The second test registers a temporary INSTRUCTIONSHEAF module with
 * ChildID and ParentID in the shared web repository. It then calls the check with a connection
 * whose core service is a proxy answered by the Server interceptor, and removes the module in
 * finally.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using BraleMex.Instructions;
using Castle.DynamicProxy;
using TalbeVia.Client.Core;
using TalbeVia.CommonConstants.System;
using TalbeVia.CommonTypes;
using TalbeVia.Repository;
using TalbeVia.Web.BusinessLogic;
using TalbeVia.WebServices.Server.Interfaces;
using Xunit;

namespace TalbeVia.Tests.Web
{
    /// <summary>
    /// A report made from an instruction keeps the instruction's document as its base form, and a
    /// user who may read the parent of a sandbox instruction may send a report on it.
    /// </summary>
    public class InstructionReportTests
    {
        /// <summary>
        /// Answers GetInstructionData with instruction 20, received by user 7, and every other call
        /// with no instruction links.
        /// </summary>
        private class Server : IInterceptor
        {
            public void Intercept(IInvocation invocation)
            {
                // A new DataSet is built on each call, so no state carries between calls.
                var data = new DataSet();
                if (invocation.Method.Name == "GetInstructionData")
                {
                    var instruction = data.Tables.Add("INSTRUCTION");
                    instruction.Columns.Add("ID", typeof(long));
                    instruction.Columns.Add("ReceiverID", typeof(long));
                    // Instruction 20 with receiver 7 matches the sandbox row's parent id and the
                    // user id set on the UserInfo below.
                    instruction.Rows.Add(20L, 7L);
                }
                else
                    data.Tables.Add("INSTRUCTIONSHEAF");
                invocation.ReturnValue = data;
            }
        }

        [Fact]
        public void ReportRowLinksTheInstructionDocumentAsItsBaseForm()
        {
            var instruction = new InstructionDataSet();
            // The source is row 0; its attached document 5 is the value expected on the report.
            var source = instruction.Instructions.NewInstructionsRow();
            source.F_ID = 10;
            source.F_ATTACHEDDOCUMENT = 5;
            instruction.Instructions.AddInstructionsRow(source);

            Instruction.TransformReport(instruction, new UpdateReportData { Subject = "report", Text = "done" });

            // Row 1 is the report row added after the source, and F_ERCID there must equal the
            // source's F_ATTACHEDDOCUMENT, 5.
            Assert.Equal(5L, instruction.Instructions[1]["F_ERCID"]);
        }

        [Fact]
        public void AReaderOfTheParentOfASandboxInstructionMaySendAReportOnIt()
        {
            var module = new RepositoryModule("WEBSHEAF");
            Entity sheaf = module.AddEntity("INSTRUCTIONSHEAF", false, "InstructionSheafs", "s", "", "", "Связь поручений", null, null,
                false, true, MemberUsage.Default);
            foreach (var name in new[] { "ChildID", "ParentID" })
                sheaf.AddAttribute(name, DataTypes.Integer, "Main", name, false, false, false, false, null, null,
                    SortModes.None, name, "", 100, "1", "", 0, "");
            var repository = (RepositoryClass)WebRepositoryManager.Instance.CurrentRepository;
            repository.AddModule(module, GenerationRepositoryEnum.GenerationClient);
            repository.UpdateData(true);
            try
            {
                var instruction = new InstructionDataSet();
                var sandbox = instruction.Instructions.NewInstructionsRow();
                sandbox.F_ID = 10;
                // Receiver 0 with instruction type 1 is the sandbox setup this test names; parent
                // 20 is the instruction the Server proxy reports as received by user 7.
                sandbox.F_RECEIVER = 0;
                sandbox.F_INSTRUCTIONTYPE = 1;
                sandbox.F_ParentID = 20;
                instruction.Instructions.AddInstructionsRow(sandbox);
                // UserInfo is looked up by name and filled through reflection; with an empty
                // ReceiverDepartments list, the user id 7 is left as the only link to receiver 7.
                var user = Activator.CreateInstance(typeof(InstructionFacade).Assembly.GetType("TalbeVia.Web.BusinessLogic.Utils.UserInfo", true));
                user.GetType().GetProperty("UserId").SetValue(user, 7);
                user.GetType().GetProperty("ReceiverDepartments").SetValue(user, new List<long>());
                // Every core service call goes through the proxy, so the check sees only the
                // Server data sets.
                var connection = new ITalbeViaConnection(new ProxyGenerator().CreateInterfaceProxyWithoutTarget<ICoreServiceClient>(new Server()), Guid.NewGuid());
                var checkSender = typeof(InstructionFacade).GetMethod("CheckReportSender", BindingFlags.Static | BindingFlags.NonPublic);

                // The check passes if the call throws nothing; a failure inside it would surface
                // as a TargetInvocationException from Invoke.
                Assert.Null(Xunit.Record.Exception(() => checkSender.Invoke(null, new object[] { connection, 10L, user, sandbox, 99L })));
            }
            finally
            {
                // Removing the module keeps the shared repository unchanged for other tests.
                repository.RemoveModule("WEBSHEAF");
            }
        }
    }
}
