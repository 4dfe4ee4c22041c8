using System.Linq;
using BraleMex.Instructions;
using TalbeVia.WebServices.Server.Interfaces;
using Xunit;

namespace TalbeVia.Tests.Web
{
    /// <summary>
    /// Co-executor rows of an instruction are numbered 1..n by F_Order, also when an update brings
    /// more co-executors than the table holds.
    /// </summary>
    public class InstructionTableTests
    {
        [Fact]
        public void CoExecutorAddedByAnUpdateGetsTheNextOrder()
        {
            var projectData = new UpdateInstructionData
            {
                MainInstruction = new UpdateSingleInstructionData { Subject = "main" },
                CoExecutorInstruction = new[] { new UpdateSingleInstructionData { Subject = "first" } }
            };
            var instructions = Instruction.TransformInstruction(projectData);

            projectData.CoExecutorInstruction = new[] { projectData.CoExecutorInstruction[0], new UpdateSingleInstructionData { Subject = "second" } };
            Instruction.UpdateInstructionTable(instructions, projectData);

            Assert.Equal(new[] { 1, 2 }, instructions.Instructions.Where(r => !r.IsF_OrderNull()).Select(r => r.F_Order).ToArray());
        }
    }
}
