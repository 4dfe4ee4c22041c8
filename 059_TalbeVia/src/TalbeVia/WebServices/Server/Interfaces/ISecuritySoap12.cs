using System.CodeDom.Compiler;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace TalbeVia.WebServices.Server.Interfaces
{
[WebServiceBinding(Name = "SecuritySoap12", Namespace = "http://schemas.contentserver.example/ContentServer/Security/ws/201202")]
[GeneratedCode("wsdl", "4.0.30319.18020")]
public interface ISecuritySoap12
{
[WebMethod]
[SoapDocumentMethod("http://schemas.contentserver.example/ContentServer/Security/ws/201202/CertifySignature", RequestNamespace = "http://schemas.contentserver.example/ContentServer/Security/ws/201202", ResponseNamespace = "http://schemas.contentserver.example/ContentServer/Security/ws/201202", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
byte[] CertifySignature(byte[] clientSignature);
}
}
