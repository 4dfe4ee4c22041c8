/*
 * Checks how Options parses a CardConverter command line that mixes a lower-case provider name,
 * two command switches and switches that take a value.
 */
namespace TalbeVia.Tests.CardConverter
{
    using TalbeVia.MetaData.CardConverter.BusinessLogic;
    using TalbeVia.MetaData.CardConverter.BusinessLogic.Generator;
    using TalbeVia.MetaData.CardConverter.Generator;
    using Xunit;

    public class OptionsTests
    {
        [Fact]
        public void SwitchesAccumulateCommandsAndProviderIsCanonicalised()
        {
            // -i takes no file when a switch follows it; the import then keeps the default metadata.xml.
            var options = new Options(new[] { "-provider", "oracle", "-i", "-g", "-table-filter", "^DOC", "-connection-timeout", "30" }, new StandardConsole());

            // The provider is given as oracle and comes back as Oracle. -i and -g each add a flag
            // to Command instead of replacing it, and -connection-timeout is read as the integer
            // 30.
            Assert.Equal("Oracle", options.ProviderType);
            Assert.Equal(Command.ImportMetaData | Command.Generate, options.Command);
            Assert.Equal("^DOC", options.TableFilter);
            Assert.Equal(30, options.ConnectionTimeout);
            Assert.EndsWith("metadata.xml", options.ImportFile);
        }
    }
}
