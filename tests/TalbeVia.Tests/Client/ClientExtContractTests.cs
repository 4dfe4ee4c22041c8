/*
 * Checks through WCF's ContractDescription that IClientExtContract has exactly one SelectJournal
 * operation. Both its BeginMethod and EndMethod are set, so the operation follows the asynchronous
 * Begin/End pattern.
 */
namespace TalbeVia.Tests.Client
{
    using System.Linq;
    using System.ServiceModel.Description;
    using TalbeVia.Common.Client.ExternalApi;
    using Xunit;

    public class ClientExtContractTests
    {
        [Fact]
        public void TheJournalSelectionIsAnOperationOfTheExternalApiContract()
        {
            var contract = ContractDescription.GetContract(typeof(IClientExtContract));

            var operation = contract.Operations.Single(o => o.Name == "SelectJournal");
            Assert.NotNull(operation.BeginMethod);
            Assert.NotNull(operation.EndMethod);
        }
    }
}
