/*
 * Reads fields from the subject name of an X.509 certificate. CertificateParser decodes the
 * subject into a dictionary from attribute key to value. Its Name and Organisation properties look
 * up keys defined in CertificateNameConstants, whose OIDs table pairs those same keys with display
 * labels.
 */
using TalbeVia.Security.Client.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace TalbeVia.Security.Client
{
    public class CertificateNameConstants
    {
        public const string Issuer = "CN";
        public const string Organisation = "O";
        public const string Department = "OU";
        public const string Position = "T";
        /// <summary>
        /// Keys are spelled exactly as attribute names appear in the decoded subject lines, so only
        /// these spellings match entries in the dictionary that GetSubject returns.
        /// </summary>
        public static readonly Dictionary<string, string> OIDs = new Dictionary<string, string>()
        {
            { Issuer, "Субъект"},
            { Organisation, "Организация"},
            { Department, "Подразделение"},
            { Position, "Должность"},
            { "C", "Страна"},
            { "S", "Область"},
            { "L", "Город" },
            { "STREET", "Адрес"},
            { "OID.1.2.643.3.131.1.1", "ИНН"},
            { "OID.1.2.643.100.1", "ОГРН" },
            { "OID.1.2.643.100.3", "СНИЛС" },
            { "E", "Email" }
        };
    }

    public class CertificateParser
    {
        public X509Certificate2 Certificate { get; private set; }
        public CertificateParser(X509Certificate2 certificate)
        {
            Certificate = certificate;
        }
        /// <summary>
        /// Parses the raw bytes into a certificate, so bad data makes the X509Certificate2
        /// constructor throw before any subject parsing happens here.
        /// </summary>
        public CertificateParser(byte[] rawData) : this(new X509Certificate2(rawData)) { }

        public Dictionary<string, string> GetSubject()
        {
            const string Equal = "=";

            // UseNewLines puts each attribute on its own line, so splitting on Environment.NewLine
            // gives one "KEY=value" string per attribute. For example, "CN=x=y" yields key "CN"
            // and value "x=y".
            var decoded = Certificate.SubjectName.Decode(X500DistinguishedNameFlags.Reversed | X500DistinguishedNameFlags.UseNewLines).Split(new[] {Environment.NewLine }, StringSplitOptions.None);
            // The value is everything after the first '='; when a key appears more than once
            // the first value is kept.
            return decoded.Select(part => part.Split(Equal.ToCharArray(), 2)).GroupBy(pair => pair[0]).ToDictionary(group => group.Key, group => group.First()[1]);
        }
        public string Name
        {
            get
            {
                // Decodes the whole subject again on every read and returns null when the subject
                // has no CN attribute.
                var subject = GetSubject();
                return subject.ContainsKey(CertificateNameConstants.Issuer) ? subject[CertificateNameConstants.Issuer] : null;
            }
        }
        public string Organisation
        {
            get
            {
                // Does the same lookup for the "O" attribute, also decoding again on every read
                // and returning null when it is absent.
                var subject = GetSubject();
                return subject.ContainsKey(CertificateNameConstants.Organisation) ? subject[CertificateNameConstants.Organisation] : null;
            }
        }
    }
}
