using System;
using System.ServiceModel.Security;
using System.IO;
using System.Security.Principal;
using System.IdentityModel.Tokens;
using System.IdentityModel.Claims;
using System.IdentityModel.Selectors;
using System.Collections.Generic;
using System.IdentityModel.Policy;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Xml;



namespace TalbeVia.CommonTypes
{
    /// <summary>
    /// Сериализация security token позволяет создавать фиксированные, отдельные сессии.
    /// В этом примере, WS-Trust STS выдает каждый раз новый токен.
    /// Создав сериализацию токена,
    /// мы говорим WCF, что каждый последующий вызов должен использовать информацию из
    /// существующего токена а не запрашивать новый.
    /// </summary>
    public static class SecurityTokenSerializer
    {
        /// <summary>
        /// Produces bytes that Deserialize can turn back into an equivalent token, so a session can
        /// be reused without asking the STS for a new token. Throws on null; the container
        /// constructor also expects both token references to be SAML assertion key identifier
        /// clauses.
        /// </summary>
        public static byte[] Serialize(GenericXmlSecurityToken token)
        {
            if (token == null)
            {
                throw new ArgumentNullException("В метод SecurityTokenSerializer.Serialize в параметр 'token' передан null");
            }

            GenericXmlSecurityTokenContainer container = new GenericXmlSecurityTokenContainer(token);

            using (MemoryStream sm = new MemoryStream())
            {
                // The container is [Serializable] and has no data contract attributes, so
                // DataContractSerializer writes its private fields. Renaming or retyping a field
                // changes the format and breaks bytes already stored.
                new DataContractSerializer(typeof(GenericXmlSecurityTokenContainer)).WriteObject(sm, container);
                return sm.ToArray();
            }
        }

        /// <summary>
        /// Accepts only bytes written by Serialize. Other input fails inside ReadObject or during
        /// the cast.
        /// </summary>
        public static GenericXmlSecurityToken Deserialize(byte[] serializedToken)
        {
            if (serializedToken == null)
            {
                throw new ArgumentNullException("В метод SecurityTokenSerializer.Deserialize в параметр 'serializedToken' передан null");
            }

            using (MemoryStream ms = new MemoryStream(serializedToken))
            {
                // The cast assumes the root object is the container type. Otherwise an
                // InvalidCastException is thrown.
                GenericXmlSecurityTokenContainer container = (GenericXmlSecurityTokenContainer)new DataContractSerializer(typeof(GenericXmlSecurityTokenContainer)).ReadObject(ms);
                return container.GetToken();
            }
        }


        /// <summary>
        /// Мы используем требования (claims) SAML2/Federation и маркировку на основе SecurityKeyIdentifierClause'ов
        /// Так как сериализация GenericXmlSecurityToken проблематична из-за проблемы с TripleDesCryptoServiceProvider
        /// В .NET 3.5
        /// </summary>
        [Serializable]
        class GenericXmlSecurityTokenContainer
        {
            /// <summary>
            /// Содержит значение как элемент XML Bearer token из WS-Trust ответа
            /// </summary>
            string _tokenXml;
            string _tokenXmlElementName;
            string _tokenXmlNamespace;

            // Whole token element, root attributes included. Missing in data stored earlier.
            [OptionalField]
            string _tokenXmlOuter;

            // Используемый для подтверждения токен.
            // for Asymmetric, Federated keys 
            byte[] _proofToken;

            // Token Validity Interval.
            DateTime _validFrom;
            DateTime _validTo;

            // Используемый в качестве идентификатора ключей в OnBehalfOf сценарии
            byte[] _internalDerivationNonce;
            string _internalAssertionId;
            int _internalDerivationLength;

            // Используемый в качестве ключевого идентификатора с указанием upn в федеративной среде, 
            // но может быть установлен в качестве identity claim
            byte[] _externalDerivationNonce;
            string _externalAssertionId;
            int _externalDerivationLength;

            /// <summary>
            /// На основе GenericXmlSecurityToken формирует контейнер, котоырй можно будет сериализовать
            /// </summary>
            /// <param name="token"></param>
            public GenericXmlSecurityTokenContainer(GenericXmlSecurityToken token)
            {
                // The element name, namespace and inner XML are kept, together with the whole
                // element so GetToken can rebuild it with the root attributes.
                _tokenXmlOuter = token.TokenXml.OuterXml;
                _tokenXmlNamespace = token.TokenXml.NamespaceURI;
                _tokenXml = token.TokenXml.InnerXml;
                _tokenXmlElementName = token.TokenXml.Name;

                // serialize proof token
                _proofToken = SerializeProofToken(token.ProofToken);

                _validFrom = token.ValidFrom;
                _validTo = token.ValidTo;

                // Ключевой идентификатор. SAML assertion id.
                _internalAssertionId = ((SamlAssertionKeyIdentifierClause)token.InternalTokenReference).AssertionId;
                // The nonce and the length are stored next to the id so GetToken can rebuild the
                // same clause.
                _internalDerivationNonce = token.InternalTokenReference.GetDerivationNonce();
                _internalDerivationLength = token.InternalTokenReference.DerivationLength;

                // In the Federation case, the security token is an assertion, so 
                // the key identifier would be an Assertion Id
                _externalAssertionId = ((SamlAssertionKeyIdentifierClause)token.ExternalTokenReference).AssertionId;
                _externalDerivationNonce = token.ExternalTokenReference.GetDerivationNonce();
                _externalDerivationLength = token.ExternalTokenReference.DerivationLength;
            }

            /// <summary>
            /// Языдает токен WS-Trust соответствующий данному экзепляру <see cref="GenericXmlSecurityTokenContainer"/>
            /// </summary>
            /// <returns></returns>
            public GenericXmlSecurityToken GetToken()
            {
                // The throwaway XmlDocument only creates the element. The element name may carry a
                // prefix, which CreateElement splits off.
                XmlElement element;
                if (_tokenXmlOuter != null)
                {
                    XmlDocument doc = new XmlDocument();
                    doc.PreserveWhitespace = true;
                    doc.LoadXml(_tokenXmlOuter);
                    element = doc.DocumentElement;
                }
                else
                {
                    element = new XmlDocument().CreateElement(_tokenXmlElementName, _tokenXmlNamespace);
                    element.InnerXml = _tokenXml;
                }

                // The authorization policy collection is always rebuilt empty. Policies on the
                // original token are not kept.
                return new GenericXmlSecurityToken(
                    element,
                    // Deserialize and set proof token
                    DeserializeProofToken(_proofToken),
                    _validFrom,
                    _validTo,
                    // IMPORTANT: Необходимо заполнить эти InternalTokenReference and ExternalTokenReference. Если не заполнить то в режими ActAs этот сервис не сможет остаться неузнанным (как называется процесс создания обертки, идетификаторов)
                    new SamlAssertionKeyIdentifierClause(_internalAssertionId, _internalDerivationNonce, _internalDerivationLength),
                    new SamlAssertionKeyIdentifierClause(_externalAssertionId, _externalDerivationNonce, _externalDerivationLength),
                    new ReadOnlyCollection<IAuthorizationPolicy>(new List<IAuthorizationPolicy>()));
            }

            /// <summary>
            /// Сериализует подтверждающий токен.
            /// </summary>
            /// <param name="token"></param>
            /// <returns></returns>
            private byte[] SerializeProofToken(SecurityToken token)
            {
                // WriteToken needs a serializer that supports the proof token's type, otherwise it
                // throws.
                using (MemoryStream ms = new MemoryStream())
                {
                    using (XmlWriter xw = XmlWriter.Create(ms))
                    {
                        new WSSecurityTokenSerializer().WriteToken(xw, token);
                        xw.Flush();
                        return ms.ToArray();
                    }
                }
            }

            /// <summary>
            /// Десериализует подтверждающий токен из массива байт
            /// </summary>
            /// <param name="bytes"></param>
            /// <returns></returns>
            private SecurityToken DeserializeProofToken(byte[] bytes)
            {
                SecurityToken token = null;

                using (MemoryStream ms = new MemoryStream(bytes))
                {
                    using (XmlReader xr = XmlReader.Create(ms))
                    {
                        // The IssuerTokenResolver is the one from the WIF Microsoft.IdentityModel
                        // namespace. It resolves key references while the proof token is read
                        // back.
                        token = new WSSecurityTokenSerializer().ReadToken(xr, new Microsoft.IdentityModel.Tokens.IssuerTokenResolver());
                    }
                }

                return token;
            }
        }
    }
}
