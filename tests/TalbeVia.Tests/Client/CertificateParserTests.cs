/*
 * Checks that CertificateParser reads the holder's name from CN and the organisation from O. The
 * certificate is DER-encoded and its subject also carries two OU parts. It is built on the fly
 * with BouncyCastle and self-signed with a fresh RSA key.
 */
namespace TalbeVia.Tests.Client
{
    using System;
    using Org.BouncyCastle.Asn1.X509;
    using Org.BouncyCastle.Crypto;
    using Org.BouncyCastle.Crypto.Generators;
    using Org.BouncyCastle.Crypto.Operators;
    using Org.BouncyCastle.Math;
    using Org.BouncyCastle.Security;
    using Org.BouncyCastle.X509;
    using TalbeVia.Security.Client;
    using Xunit;

    public class CertificateParserTests
    {
        [Fact]
        public void NameAndOrganisationAreReadFromASubjectWithRepeatedDepartments()
        {
            var parser = new CertificateParser(SelfSigned("CN=Иванов Иван,O=ООО Ромашка,OU=Отдел 1,OU=Отдел 2"));

            Assert.Equal("Иванов Иван", parser.Name);
            Assert.Equal("ООО Ромашка", parser.Organisation);
        }

        /// <summary>
        /// Issuer and subject are the same name. The validity window runs from a day before now to
        /// a day after, so the certificate is current. GetEncoded returns the DER bytes that the
        /// parser takes.
        /// </summary>
        private static byte[] SelfSigned(string subject)
        {
            var keys = new RsaKeyPairGenerator();
            keys.Init(new KeyGenerationParameters(new SecureRandom(), 1024));
            AsymmetricCipherKeyPair pair = keys.GenerateKeyPair();
            var generator = new X509V3CertificateGenerator();
            generator.SetSerialNumber(BigInteger.One);
            generator.SetSubjectDN(new X509Name(subject));
            generator.SetIssuerDN(new X509Name(subject));
            generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            generator.SetNotAfter(DateTime.UtcNow.AddDays(1));
            generator.SetPublicKey(pair.Public);
            return generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", pair.Private)).GetEncoded();
        }
    }
}
