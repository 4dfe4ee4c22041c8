using System.CodeDom.Compiler;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace TalbeVia.WebServices.Server.Interfaces
{
[WebServiceBinding(Name = "ExternalConfigSoap12", Namespace = "http://schemas.contentserver.example/ContentServer/ExternalConfig/ws/201008")]
[GeneratedCode("wsdl", "4.0.30319.18020")]
public interface IExternalConfigSoap12
{
[WebMethod]
[SoapDocumentMethod("http://schemas.contentserver.example/ContentServer/ExternalConfig/ws/201008/GetValue", RequestNamespace = "http://schemas.contentserver.example/ContentServer/ExternalConfig/ws/201008", ResponseNamespace = "http://schemas.contentserver.example/ContentServer/ExternalConfig/ws/201008", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
string GetValue(string serviceName, string propertyName);

[WebMethod]
[SoapDocumentMethod("http://schemas.contentserver.example/ContentServer/ExternalConfig/ws/201008/GetCollection", RequestNamespace = "http://schemas.contentserver.example/ContentServer/ExternalConfig/ws/201008", ResponseNamespace = "http://schemas.contentserver.example/ContentServer/ExternalConfig/ws/201008", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
string[] GetCollection(string serviceName, string propertyName);

[WebMethod]
[SoapDocumentMethod("http://schemas.contentserver.example/ContentServer/ExternalConfig/ws/201008/GetDictionary", RequestNamespace = "http://schemas.contentserver.example/ContentServer/ExternalConfig/ws/201008", ResponseNamespace = "http://schemas.contentserver.example/ContentServer/ExternalConfig/ws/201008", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
KeyValue[] GetDictionary(string serviceName, string propertyName);
}
}
