/*
 * Authenticates requests from a signed single sign-on cookie read in the AuthenticateRequest
 * event. When the SSOKey setting has zero length, the handler returns at once. Otherwise it splits
 * the LDSSOAuth cookie into guid, timestamp, user and hash, verifies the hash with GetSSOHash,
 * requires the timestamp to lie within 30 minutes of now, and rejects a guid already recorded in
 * the last hour. On success it sets a GenericPrincipal with the NetworkUser role and sends an
 * LDSSOAuthUsedToken cookie holding the guid, so later requests that carry the same token return
 * early.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Text;
using System.Security.Cryptography;
using System.Security.Principal;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Web.BusinessLogic.Exceptions.Documents;
using TalbeVia.Web.BusinessLogic.Utils;

namespace TalbeVia.WebService
{
   /// <summary>
   /// The SSOModule
   /// </summary>
   public class SSOModule : IHttpModule
   {
      static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

      /// <summary>
      /// Static, so one set of used token guids spans all module instances; it is read and written
      /// only inside a lock on _authGuidsLock.
      /// </summary>
      private static readonly TimebasedSet<string> _authGuids = new TimebasedSet<string>();
      private static readonly object _authGuidsLock = new object();
      #region IHttpModule Members

      /// <summary>
      /// ModuleName
      /// </summary>
      public string ModuleName
      {
         get { return "SSOModule"; }
      }

      /// <summary>
      /// AuthGuids
      /// </summary>
      private TimebasedSet<string> AuthGuids
      {
         get
         {
            return _authGuids;
         }
      }

      /// <summary>
      /// Init
      /// </summary>
      /// <param name="application">application</param>
      public void Init(HttpApplication application)
      {
         application.AuthenticateRequest += application_AuthenticateRequest;
      }

      /// <summary>
      /// Аутентификация
      /// </summary>
      /// <param name="sender">Sender</param>
      /// <param name="e">Event</param>
      private void application_AuthenticateRequest(object sender, EventArgs e)
      {
         #region Здесь не работает PortalUtils.DataLayer.CurrentLanguage

         var app = (HttpApplication)sender;

         var sSOKey = AppSettingsHelper.GetAppSettingsString("SSOKey", "");
         if (sSOKey.Length == 0)
         {
            log.Debug("AuthenticateRequest. SSO выключено. Выход.");
            return;
         }

         HttpCookie cookie = app.Context.Request.Cookies["LDSSOAuth"];
         if (cookie != null)
         {
            if (string.IsNullOrEmpty(cookie.Value))
            {
               log.Debug("AuthenticateRequest. Empty cookies. Выход.");
               return;
            }

            // Expected layout is guid#timestamp#user#hash; parts after the fourth are ignored, and
            // fewer than four parts are rejected.
            string[] tokenParts = cookie.Value.Split('#');
            if (tokenParts.Length < 4 )
            {
               throw new InvalidArgumentFault(log, "Неверное значение cookie!");
            }

            string guid = tokenParts[0];

            cookie = app.Context.Request.Cookies["LDSSOAuthUsedToken"];
            // Checked before the hash and replay checks because the guid was recorded on first
            // success and would otherwise be rejected as reused.
            if (cookie != null && cookie.Value == guid)
            {
               log.Debug("AuthenticateRequest. Already authenticated by this token. Выход.");
               return;
            }

            string user = tokenParts[2];
            log.InfoFormat("AuthenticateRequest. Requested login: [{0}]", user);

            // Only the first three parts are signed, rejoined with '#': for guid g, time t and
            // user u the hashed text is "g#t#u".
            string valueToCheck = string.Join('#'.ToString(), tokenParts, 0, 3);
            var hash = GetSSOHash(sSOKey, valueToCheck);

            string requestedHash = tokenParts[3];
            if (!hash.Equals(requestedHash))
            {
               throw new InvalidArgumentFault(log, string.Format("Целостность данных нарушена! Хэш: {0}", requestedHash));
            }

            DateTime dateTimeUTC;
            // Requires exactly the 14-digit yyyyMMddHHmmss layout; any other form is rejected.
            if (!DateTime.TryParseExact(tokenParts[1], "yyyyMMddHHmmss", DateTimeFormatInfo.CurrentInfo, DateTimeStyles.AdjustToUniversal, out dateTimeUTC))
            {
               throw new InvalidArgumentFault(log, "Неверный формат даты в токене!");
            }

            // Accepts a token time up to 30 minutes either side of the current UTC time, a
            // 60-minute window in all.
            if (dateTimeUTC > DateTime.UtcNow.AddMinutes(30) || dateTimeUTC < DateTime.UtcNow.AddMinutes(-30))
            {
               throw new InvalidArgumentFault(log, "Токен устарел.");
            }

            lock (_authGuidsLock)
            {
               // Pruned with a one-hour cutoff, equal to the full width of the accepted timestamp
               // window, before the guid is looked up and recorded.
               AuthGuids.RemoveBefore(new DateTimeOffset(DateTime.UtcNow.AddHours(-1)));
               if (AuthGuids.Contains(guid))
               {
                  throw new InvalidArgumentFault(log, "Токен уже был использован.");
               }

               AuthGuids.Add(guid);
            }

            var identity = new GenericIdentity(user);
            var principal = new GenericPrincipal(identity, new[] { "NetworkUser" });
            app.Context.User = principal;

            var used = new HttpCookie("LDSSOAuthUsedToken") { Value = guid };
            app.Context.Response.AppendCookie(used);

            return;
         }

         log.Debug("AuthenticateRequest. SSO куки отсутсвуют. Выход.");

         #endregion
      }

      /// <summary>
      /// Вычисляет хэш значения токена SSO по ключу.
      /// </summary>
      /// <param name="sSOKey">sSOKey</param>
      /// <param name="value">value</param>
      /// <returns>Хэш</returns>
      public static string GetSSOHash(string sSOKey, string value)
      {
         // The key setting is read as hex digits and becomes the HMAC key.
         var bytes = HexToByteArray(sSOKey);
         var hmacsha1 = new HMACSHA1(bytes);

         var encoder = new UTF8Encoding();
         byte[] hashBytes = hmacsha1.ComputeHash(encoder.GetBytes(value));

         // HMAC-SHA1 yields 20 bytes; only the last 12 (bytes 8 to 19) are kept, and 12 bytes
         // encode to a 16-character Base64 string with no padding.
         var length = 12;
         var result = new byte[length];
         Array.Copy(hashBytes, hashBytes.Length - length, result, 0, result.Length);

         string hash = Convert.ToBase64String(result);
         return hash;
      }

      /// <summary>
      /// Преобразование к массиву байт
      /// </summary>
      /// <param name="hex">hex</param>
      /// <returns>Массив байт</returns>
      public static byte[] HexToByteArray(string hex)
      {
         // Dashes are removed, then each pair of hex digits becomes one byte, so "0A-1B" gives
         // {0x0A, 0x1B}. An odd digit count makes the last Substring throw
         // ArgumentOutOfRangeException, and a non-hex pair throws FormatException.
         return Enumerable.Range(0, hex.Replace("-", "").Length)
             .Where(x => x % 2 == 0)
             .Select(x => Convert.ToByte(hex.Replace("-", "").Substring(x, 2), 16))
             .ToArray();
      }

      /// <summary>
      /// Dispose
      /// </summary>
      public void Dispose()
      {

      }
      #endregion
   }
}
