/*
 * Loads CertificateGenerator by reflection and builds one for the subject appserver, valid for
 * five years from the given start. The test then checks the subject, issuer and end of validity, a
 * 2048-bit key and the signature algorithm. It also checks that CertificateWithPrivateKey has a
 * private key while Certificate does not.
 */
namespace TalbeVia.Tests.Setup
{
    using System;
    using System.Reflection;
    using System.Security.Cryptography.X509Certificates;
    using Xunit;

    public class CertificateGeneratorTests
    {
        [Fact]
        public void ServerCertificateCarriesSubjectValidityAndPrivateKey()
        {
            var from = new DateTime(2026, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            Type type = Assembly.Load("TalbeVia.Setup.Certificates").GetType("TalbeVia.Setup.Certificates.CertificateGenerator");
            // The constructor is bound by its arguments: the subject name, then the start and end
            // of validity.
            object generator = Activator.CreateInstance(type, "appserver", from, from.AddYears(5));

            var certificate = (X509Certificate2)type.GetProperty("CertificateWithPrivateKey").GetValue(generator);
            var publicOnly = (X509Certificate2)type.GetProperty("Certificate").GetValue(generator);

            Assert.Equal("CN=appserver", certificate.Subject);
            Assert.Contains("OU=TalbeVia Application Server", certificate.Issuer);
            // NotAfter is reported in local time, so it is converted back to UTC before comparing
            // with the UTC end date passed in.
            Assert.Equal(from.AddYears(5), certificate.NotAfter.ToUniversalTime());
            Assert.True(certificate.HasPrivateKey);
            Assert.Equal(2048, certificate.PublicKey.Key.KeySize);
            Assert.Equal("1.2.840.113549.1.1.11", certificate.SignatureAlgorithm.Value); // sha256RSA
            Assert.False(publicOnly.HasPrivateKey);
        }
    }
}
