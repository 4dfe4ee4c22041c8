using System.Linq;
using TalbeVia.CommonTypes;
using TalbeVia.WebService;
using TalbeVia.WebServices.Server.Interfaces;
using Xunit;

namespace TalbeVia.Tests.Web
{
    /// <summary>
    /// A signature sent in both forms is attached under the operation type the client signed,
    /// taken from SignInfo when InstructionSign leaves it out.
    /// </summary>
    public class InstructionSignaturesTests
    {
        private sealed class Service : Instructions
        {
            public void Apply(SignInfo signInfo, InstructionSign instSign, InstructionDataSet data)
            {
                ApplySignatures(10, signInfo, instSign, data, "взять в работу");
            }
        }

        [Fact]
        public void OperationIsSignedUnderTheTypeFromSignInfo()
        {
            var body = new byte[] { 1, 2, 3 };
            var data = new InstructionDataSet();

            new Service().Apply(new SignInfo { OperationID = 501, OperationTypeID = 7, SignBody = body },
                new InstructionSign { OperationSign = body }, data);

            var operation = data.Operations.Single();
            Assert.Equal(7L, operation.TypeID);
            Assert.Equal(body, operation.Signature);
        }
    }
}
