using System;
using System.CodeDom.Compiler;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace TalbeVia.WebServices.Server.Interfaces
{
[WebServiceBinding(Name = "UtilsSoap12", Namespace = "http://schemas.contentserver.example/ContentServer/Utils/ws/201101")]
[GeneratedCode("wsdl", "4.0.30319.18020")]
public interface IUtilsSoap12
{
[WebMethod]
[SoapDocumentMethod("http://schemas.contentserver.example/ContentServer/Utils/ws/201101/GetServerTime", RequestNamespace = "http://schemas.contentserver.example/ContentServer/Utils/ws/201101", ResponseNamespace = "http://schemas.contentserver.example/ContentServer/Utils/ws/201101", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
DateTime GetServerTime(out double utcOffset);
}
}
