using TalbeVia.WebService;
using TalbeVia.WebServices.Server.Interfaces;
using Xunit;

namespace TalbeVia.Tests.Web
{
    /// <summary>
    /// Instructions.GetPredefinedFolder answers from the fixed system folder IDs, without a server
    /// connection: the outbox is folder 2104 under the mail root 2100.
    /// </summary>
    public class PredefinedFolderTests
    {
        [Fact]
        public void OutboxIsTheSystemFolderUnderTheMailRoot()
        {
            IInstructionsSOAP12 service = new Instructions();

            FolderInfo outbox = service.GetPredefinedFolder(PredefinedFolderType.Outbox);

            Assert.Equal(2104, outbox.ID);
            Assert.Equal(2100, outbox.ParentFolderID);
            Assert.Equal(FolderType.Mail, outbox.Type);
        }
    }
}
