/*
 * Holds the details read from one signature: the signer identifier, key and certificate data,
 * signing time, length and check result. FullSignatureInfoEx pairs a user's signature with a
 * server's signature.
 */
using TalbeVia.Security.Client.Interfaces;
using System;
using System.Security.Cryptography.X509Certificates;

namespace TalbeVia.Security.Client
{
    public class FullSignatureInfo
    {
        public readonly string SID;
        public readonly byte[] KeyID;
        /// <summary>
        /// Stored exactly as passed to the constructor, so callers must supply a UTC time.
        /// </summary>
        public readonly DateTime SignDateUtc;
        public readonly int SignatureLength;
        public readonly byte[] CertificateNumber;
        public readonly X509Certificate2 Certificate;

        /// <summary>
        /// Результат проверки подписи.
        /// </summary>
        public SignCheckResult CheckResult;

        /// <summary>
        /// Sets every readonly field; CheckResult keeps its default until set, and it is the only
        /// field that can change afterwards.
        /// </summary>
        public FullSignatureInfo(
            string sid,
            byte[] keyID,
            DateTime signDate,
            int signatureLength,
            byte[] certificateNumber,
            X509Certificate2 certificate)
        {
            this.SID = sid;
            this.SignatureLength = signatureLength;
            this.SignDateUtc = signDate;
            this.KeyID = keyID;
            this.CertificateNumber = certificateNumber;
            this.Certificate = certificate;
        }
        public DateTime SignDate
        {
            // Converts on every read; for example, 09:00 UTC reads as 12:00 on a machine at UTC+3,
            // while a value whose Kind is Local is returned unchanged.
            get { return SignDateUtc.ToLocalTime(); }
        }
    }

    /// <summary>
    /// Информация о подписи, включая информацию о подписи сервера.
    /// </summary>
    public class FullSignatureInfoEx
    {
        /// <summary>
        /// Информация о подписи пользователя
        /// </summary>
        public readonly FullSignatureInfo UserSignature;

        /// <summary>
        /// Информация о подписи сервера
        /// </summary>
        public readonly FullSignatureInfo ServerSignature;

        /// <summary>
        /// Neither argument is checked, so either signature may be null.
        /// </summary>
        public FullSignatureInfoEx(FullSignatureInfo userSignatureInfo, FullSignatureInfo serverSignatureInfo)
        {
            this.UserSignature = userSignatureInfo;
            this.ServerSignature = serverSignatureInfo;
        }
    }
}
