namespace TalbeVia.Tests.BusinessObjects
{
    using TalbeVia.BusinessObjects.DocumentStrategy;
    using TalbeVia.GuiBase;
    using Xunit;

    public class RegisteredDocumentStrategyTests
    {
        [Fact]
        public void JournalNumberTemplateKeepsEveryCharacterAfterQuotesAndCounter()
        {
            // As Journal when it gives a new document its registration number: quoted text is
            // copied without quotes and ~N~ becomes the client counter macro.
            string macro = TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", "SeqNumberMacro");

            Assert.Equal("IN-" + macro + "/A", RegisteredDocumentStrategy.LDTemplateToGuiTemplate("'IN-'~N~'/A'"));
        }
    }
}
