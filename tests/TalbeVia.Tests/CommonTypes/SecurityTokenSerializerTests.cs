/*
 * Checks that SecurityTokenSerializer.Serialize keeps the parts of a GenericXmlSecurityToken
 * needed to rebuild it: the proof token, and the token's root element with its attributes. Each
 * test builds a token around a small XML assertion with a 16-byte binary secret as its proof. It
 * then serializes the token, decodes the bytes as UTF-8 and inspects the resulting XML.
 */
namespace TalbeVia.Tests.CommonTypes
{
    using System;
    using System.IdentityModel.Tokens;
    using System.Linq;
    using System.ServiceModel.Security.Tokens;
    using System.Xml;
    using System.Xml.Linq;
    using TalbeVia.CommonTypes;
    using Xunit;

    public class SecurityTokenSerializerTests
    {
        [Fact]
        public void TheProofTokenIsStoredWithTheSerializedToken()
        {
            var xml = new XmlDocument();
            xml.LoadXml("<Assertion xmlns='urn:test'>a</Assertion>");
            var proof = new BinarySecretSecurityToken(new byte[16]);
            var token = new GenericXmlSecurityToken(xml.DocumentElement, proof, DateTime.UtcNow, DateTime.UtcNow.AddHours(1),
                new SamlAssertionKeyIdentifierClause("in"), new SamlAssertionKeyIdentifierClause("out"), null);

            var stored = XDocument.Parse(System.Text.Encoding.UTF8.GetString(SecurityTokenSerializer.Serialize(token)));

            // Single also fails the test if the serialized form has no _proofToken element or has
            // several.
            var proofBytes = stored.Descendants().Single(e => e.Name.LocalName == "_proofToken");
            Assert.NotEqual(string.Empty, proofBytes.Value);
        }

        [Fact]
        public void TheAttributesOfTheTokenRootAreStoredWithTheSerializedToken()
        {
            var xml = new XmlDocument();
            xml.LoadXml("<Assertion xmlns='urn:test' AssertionID='in' Issuer='sts'>a</Assertion>");
            var token = new GenericXmlSecurityToken(xml.DocumentElement, new BinarySecretSecurityToken(new byte[16]),
                DateTime.UtcNow, DateTime.UtcNow.AddHours(1),
                new SamlAssertionKeyIdentifierClause("in"), new SamlAssertionKeyIdentifierClause("out"), null);

            var stored = XDocument.Parse(System.Text.Encoding.UTF8.GetString(SecurityTokenSerializer.Serialize(token)));

            // The token XML is stored as escaped text inside a leaf element, so the test finds the
            // element whose text starts with <Assertion and parses that text again as XML.
            var root = stored.Descendants().Where(e => !e.HasElements && e.Value.StartsWith("<Assertion")).Select(e => e.Value)
                .Select(v => XElement.Parse(v)).Single();
            Assert.Equal("in", (string)root.Attribute("AssertionID"));
            Assert.Equal("sts", (string)root.Attribute("Issuer"));
            Assert.Equal("a", root.Value);
        }
    }
}
