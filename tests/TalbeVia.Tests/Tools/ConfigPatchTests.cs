/*
 * Checks ConfigPatch, which makes an XML diff taken on one config file apply to another.
 * ToUniversal adds xname and xkey to each element step, giving the element's name and the value of
 * its key attribute. ToLocal looks those up in the target file, writes back positional match
 * indices, and strips the lookup attributes. Operations on elements the target lacks are dropped,
 * and the local patch carries a srcDocHash attribute. Each test works in its own temporary folder,
 * which is deleted even when an assert fails.
 */
namespace TalbeVia.Tests.Tools
{
    using System;
    using System.IO;
    using System.Xml;
    using TalbeVia.Tools.ConfigDiff;
    using Xunit;

    public class ConfigPatchTests
    {
        private const string Xd = "http://schemas.microsoft.com/xmltools/2002/xmldiff";

        [Fact]
        public void PatchMadeOnOneConfigFindsItsElementsByNameAndKeyInAnother()
        {
            string dir = Path.Combine(Path.GetTempPath(), "configdiff-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            try
            {
                string a = Path.Combine(dir, "a.config"), b = Path.Combine(dir, "b.config");
                string patch = Path.Combine(dir, "patch.xml"), universal = Path.Combine(dir, "universal.xml"), local = Path.Combine(dir, "local.xml");
                File.WriteAllText(a, "<configuration><appSettings><add key=\"Server\" value=\"a\" /><add key=\"Port\" value=\"1\" /></appSettings><log4net /></configuration>");
                // b.config puts startup first and swaps the two add elements, so the positions in
                // a patch made on a.config are wrong for b.
                File.WriteAllText(b, "<configuration><startup /><appSettings><add key=\"Port\" value=\"1\" /><add key=\"Server\" value=\"b\" /></appSettings></configuration>");
                // Made on a.config: change Port's value, remove log4net.
                File.WriteAllText(patch, "<xd:xmldiff xmlns:xd=\"" + Xd + "\"><xd:node match=\"1\"><xd:node match=\"1\"><xd:node match=\"2\">" +
                    "<xd:change match=\"@value\">2</xd:change></xd:node></xd:node><xd:remove match=\"2\" /></xd:node></xd:xmldiff>");

                // Match numbers are 1-based child positions in a.config. The outer steps pick
                // configuration and appSettings, match 2 picks the Port add, and the remove's
                // match 2 is log4net, the second child of configuration.
                ConfigPatch.ToUniversal(a, patch, universal);
                ConfigPatch.ToLocal(b, universal, local);

                var ns = new XmlNamespaceManager(new NameTable());
                ns.AddNamespace("xd", Xd);
                var made = new XmlDocument();
                made.Load(universal);
                var port = (XmlElement)made.SelectSingleNode("/xd:xmldiff/xd:node/xd:node/xd:node", ns);
                // The step names the element and its key value, so it can be found in another file
                // at any position.
                Assert.Equal("add", port.GetAttribute("xname"));
                Assert.Equal("Port", port.GetAttribute("xkey"));
                // configuration has no key attribute in the file and gets no xkey.
                Assert.False(((XmlElement)made.SelectSingleNode("/xd:xmldiff/xd:node", ns)).HasAttribute("xkey"));

                var result = new XmlDocument();
                result.Load(local);
                var appSettings = (XmlElement)result.SelectSingleNode("/xd:xmldiff/xd:node/xd:node", ns);
                // In b.config appSettings is the second child, after startup, so its match becomes
                // 2. Port is first in b's appSettings, so its match becomes 1.
                Assert.Equal("2", appSettings.GetAttribute("match"));
                port = (XmlElement)appSettings.SelectSingleNode("xd:node", ns);
                Assert.Equal("1", port.GetAttribute("match"));
                // Only the positional match is left for the target file.
                Assert.False(port.HasAttribute("xname") || port.HasAttribute("xkey"));
                Assert.Equal("2", port.SelectSingleNode("xd:change", ns).InnerText);
                // log4net is not in b.config: its removal is dropped from the patch.
                Assert.Null(result.SelectSingleNode("//xd:remove", ns));
                Assert.NotEqual(string.Empty, result.DocumentElement.GetAttribute("srcDocHash"));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void OperationOnAnElementMissingUnderAnEmptyParentIsDropped()
        {
            string dir = Path.Combine(Path.GetTempPath(), "configdiff-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            try
            {
                string a = Path.Combine(dir, "a.config"), b = Path.Combine(dir, "b.config");
                string patch = Path.Combine(dir, "patch.xml"), universal = Path.Combine(dir, "universal.xml"), local = Path.Combine(dir, "local.xml");
                File.WriteAllText(a, "<configuration><appSettings><add key=\"Port\" value=\"1\" /></appSettings></configuration>");
                // b's appSettings is empty, so the Port step finds no element.
                File.WriteAllText(b, "<configuration><appSettings /></configuration>");
                // Made on a.config: change Port's value; b.config has no Port.
                File.WriteAllText(patch, "<xd:xmldiff xmlns:xd=\"" + Xd + "\"><xd:node match=\"1\"><xd:node match=\"1\"><xd:node match=\"1\">" +
                    "<xd:change match=\"@value\">2</xd:change></xd:node></xd:node></xd:node></xd:xmldiff>");

                ConfigPatch.ToUniversal(a, patch, universal);
                ConfigPatch.ToLocal(b, universal, local);

                var ns = new XmlNamespaceManager(new NameTable());
                ns.AddNamespace("xd", Xd);
                var result = new XmlDocument();
                result.Load(local);
                // The appSettings step stays, but the change under the missing Port step is gone.
                Assert.NotNull(result.SelectSingleNode("/xd:xmldiff/xd:node/xd:node", ns));
                Assert.Null(result.SelectSingleNode("//xd:change", ns));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
