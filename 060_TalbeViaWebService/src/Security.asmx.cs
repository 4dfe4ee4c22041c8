/*
 * Exposes a single SOAP method that passes a client's digital signature to the core server for
 * certification and returns the server's own signature. The server connection comes from the
 * caller's ASP.NET session, which is why EnableSession is on, and it is disposed after the one
 * call. Any failure is logged with the build version and the signature in Base64, then rethrown
 * unchanged to the SOAP layer.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.ComponentModel;
using System.ServiceModel;
using System.Security.Principal;

using Talbevia.Client.CommonTypes.Contracts;
using TalbeVia.Common.Authentication.Converts;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Common.Interfaces.Files.Types;
using TalbeVia.Common.Interfaces.Finder.Types;
using TalbeVia.CommonTypes.Attributes.Types;
using TalbeVia.CommonTypes.Authentication;
using TalbeVia.CommonTypes.Core;
using TalbeVia.Core.Authentication;
using TalbeVia.CommonTypes.Filtering;
using TalbeVia.CommonTypes.Types;
using TalbeVia.Core.Security;
using TalbeVia.Web.BusinessLogic;
using TalbeVia.Web.BusinessLogic.Exceptions;
using TalbeVia.Web.BusinessLogic.Helpers;
using TalbeVia.Web.BusinessLogic.Utils;
using TalbeVia.WebServices.Server.Interfaces;
using SCore = TalbeVia.Common.Interfaces.ICoreService;
using TalbeVia.Web.BusinessLogic.Exceptions.Authentication;
using TalbeVia.Web.BusinessLogic.Exceptions.Documents;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.Users.Types;


namespace TalbeVia.WebService
{
   /// <summary>
   /// Сервис безопасности
   /// </summary>
   [WebService(Description = "Сервис предоставляет методы для работы с подсистемой безопасности TalbeVia",
      Namespace = "http://schemas.contentserver.example/ContentServer/Security/ws/201202")]
   [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1, EmitConformanceClaims = true)]
   [WebServiceBinding(Name = "UtilsSoap12", Namespace = "http://schemas.contentserver.example/ContentServer/Security/ws/201202")]
   [WebServiceBinding(Name = "UtilsSoap", Namespace = "http://schemas.contentserver.example/ContentServer/Security/ws/201202")]
   [ToolboxItem(false)]
   public class Security : System.Web.Services.WebService, ISecuritySoap12
   {
      static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

      /// <summary>
      /// Методом CertifySignature сервис безопасности заверяет подпись клиента, предварительно проверив ее на корректность
      /// </summary>
      /// <param name="clientSignature">Цифровая подпись, созданная на клиенте</param>
      /// <returns>Цифровая подпись, созданная на сервере безопасности</returns>
      /// <exception cref="SoapException">SoapException</exception>
      [WebMethod(Description = "Заверка подписи клиента на сервере безопасности.", EnableSession = true)]
      public byte[] CertifySignature(byte[] clientSignature)
      {
         log.InfoFormat("CertifySignature. clientSignature: {0}", clientSignature.GetText());
         try
         {
            using (var connection = BMWebSession.GetServerConnection(Session))
            {
               // The core server needs the connection's SessionID alongside the signature. The
               // result is returned from inside the using block, so the connection is disposed
               // after the call whether it returns or throws.
               return ((SCore)connection.Server).CertifySignature(connection.SessionID, clientSignature);
            }
         }
         catch (Exception e)
         {
            log.ErrorFormat("CertifySignature. Ошибка при заверке подписи клиента ({0}): {1}", PortalUtils.BuildVersion, e);
            // Null is written as <null> because Convert.ToBase64String throws on null and would
            // replace the original error inside the handler.
            log.ErrorFormat("clientSignature: {0}", clientSignature == null ? "<null>" : Convert.ToBase64String(clientSignature));
            // A bare throw keeps the original exception and its stack trace.
            throw;
         }
      }
   }
}
