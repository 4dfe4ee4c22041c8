using BraleMex.Instructions;
using TalbeVia.CommonTypes;
using TalbeVia.WebServices.Server.Interfaces;
using Xunit;

namespace TalbeVia.Tests.Web
{
    /// <summary>
    /// A report made from an instruction keeps the instruction's document as its base form.
    /// </summary>
    public class InstructionReportTests
    {
        [Fact]
        public void ReportRowLinksTheInstructionDocumentAsItsBaseForm()
        {
            var instruction = new InstructionDataSet();
            var source = instruction.Instructions.NewInstructionsRow();
            source.F_ID = 10;
            source.F_ATTACHEDDOCUMENT = 5;
            instruction.Instructions.AddInstructionsRow(source);

            Instruction.TransformReport(instruction, new UpdateReportData { Subject = "report", Text = "done" });

            Assert.Equal(5L, instruction.Instructions[1]["F_ERCID"]);
        }
    }
}
