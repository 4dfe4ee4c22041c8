/*
 * Static helpers for WCF client calls. They close channels according to their state, retry calls
 * that fail with EndpointNotFoundException after a short random pause, and convert address strings
 * to WCF schemes. ResolveEndpoint makes a relative discovery endpoint absolute by merging it with
 * the source address through ServerData.Merge, then applies any port redirect from the endpoint's
 * options through ServerUriBuilder. TranslateFaults maps typed service faults onto client
 * exception types. The random generator is shared under a lock, and the DNS identity switch is
 * read from settings once.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.ServiceModel;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Common.Interfaces.Faults;
using TalbeVia.Common.Interfaces.Discovery;
using log4net;
using System.Threading;
using Talbevia.Client.CommonTypes.Exceptions;

namespace TalbeVia.Client.Core
{
    /// <summary> Helper methods for WCF handling. </summary>
    public static class WCFHelper
    {
        /// <summary> Logging interface. </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>Random delay.</summary>
        private static readonly Random _randomDelay = new Random();

        /// <summary>
        /// Read from app settings once, when the class is first used, and defaults to true.
        /// </summary>
        private static bool enableDnsIdentity = AppSettingsHelper.GetAppSettingsBool("EnableServerDnsIdentity", true);

        /// <summary> Safely closes a WCF channel. </summary>
        /// <param name="channel"> Reference to the channel. </param>
        public static void CloseChannel(ICommunicationObject channel)
        {
            // Created, Closing and Closed are left alone and a faulted channel goes through
            // SafeClose. Opening, Opened and any other state get a plain Close, and its exceptions
            // reach the caller.
            switch (channel.State)
            {
                case CommunicationState.Created:
                case CommunicationState.Closing:
                case CommunicationState.Closed:
                    // не нужно закрывать уже закрытый объект
                    break;
                case CommunicationState.Faulted:
                    // попытка закрыть закрытый объект приводит к: --> System.ServiceModel.CommunicationObjectFaultedException: The communication object is in the Faulted state.
                    // caused by a forceful shutdown.
                    SafeClose(channel);
                    break;
                case CommunicationState.Opening:
                case CommunicationState.Opened:
                default:
                    channel.Close();
                    break;
            }
        }

        private static void SafeClose(ICommunicationObject _proxy)
        {
            try
            {
                // Close can throw on a faulted channel; the exception is logged at debug level and
                // Abort then releases the channel.
                _proxy.Close();
            }
            catch (Exception e)
            {
                log.Debug("SafeClose", e);
                _proxy.Abort();
            }
        }

        /// <summary>Обертка для погашения нестабильности поежений по HTTP протоколу.</summary>
        /// <typeparam name="T">Тип возвращаемого значения</typeparam>
        /// <param name="action">Делегат.</param>
        /// <returns>Данные из сервиса.</returns>
        internal static T WCFRetry<T>(Func<T> action)
        {
            // Three attempts, with a pause of 20 to 39 ms after each failure.
            return WCFRetry(3, action, 20, 40);
        }

        /// <summary>Обертка для погашения нестабильности поежений по HTTP протоколу.</summary>
        /// <typeparam name="T">Тип возвращаемого значения</typeparam>
        /// <param name="retries">Количество повторов при неудачном обращении. Значения меньше единицы заменяются на единицу.</param>
        /// <param name="action">Делегат.</param>
        /// <returns>Данные из сервиса.</returns>
        internal static T WCFRetry<T>(int retries, Func<T> action, int minDelayMs, int maxDelayMs)
        {
            // Clamps the inputs: retries of 0 still makes one attempt, a negative minimum becomes
            // 0, and a maximum below the minimum becomes the minimum, which keeps the range passed
            // to RandomDelay non-negative.
            if (retries < 1) retries = 1;
            if (minDelayMs < 0) minDelayMs = 0;
            if (maxDelayMs < minDelayMs) maxDelayMs = minDelayMs;

            EndpointNotFoundException lastException = null;
            for (int i = 0; i < retries; i++)
            {
                try
                {
                    // Only EndpointNotFoundException is retried, and any other exception leaves
                    // the loop at once. A pause also follows the final failed attempt.
                    return action();
                }
                catch (EndpointNotFoundException e)
                {
                    log.Debug("WCFRetry", e);
                    lastException = e;
                    RandomDelay(minDelayMs, maxDelayMs);
                }
            }
            log.ErrorFormat("WCFRetry. Превышено число повторений {0}", retries);
            // Once every attempt has failed, the last EndpointNotFoundException is wrapped in
            // CommunicationFaultException.
            throw new CommunicationFaultException(lastException, log);
        }

        /// <summary>Задержка выполнения потока на случайное время.</summary>
        /// <param name="minValue">Минимальное время в мс.</param>
        /// <param name="maxValue">Максимальное время в мс.</param>
        internal static void RandomDelay(int minValue, int maxValue)
        {
            int delay;
            // Random is not thread-safe, so concurrent callers share it under this lock.
            lock (_randomDelay)
            {
                // Next returns a value from 0 up to but not including the difference, so the sleep
                // lies in [min, max), or equals min when the two match; for 20 and 40 it is 20 to
                // 39 ms.
                delay = _randomDelay.Next(maxValue - minValue);
            }
            Thread.Sleep(minValue + delay);
        }



        /// <summary>Превращает строку заголовка в wcf-формат.</summary>
        /// <param name="uri">URL сервера или контракта.</param>
        /// <returns>Строка uri.</returns>
        public static string ToWcfUri(this string uri)
        {
            // Null or empty input is logged as a warning and yields an empty string instead of
            // throwing.
            if (String.IsNullOrEmpty(uri))
            {
                log.Warn("Метод [ToWcfUri]. параметр [uri] не должен быть пустым.");
                return String.Empty;
            }
            if (uri.StartsWith("net."))
            { return uri; }
            if (uri.StartsWith("http", StringComparison.OrdinalIgnoreCase))
            {
                return uri;
            }
            return String.Format("net.{0}", uri);
        }

        private static String CheckPortRedirect(EndpointMetadata target, String address)
        {
            if(target.Options == null)
            {
                return address;
            }
            String portRedirectStr;
            if (target.Options.TryGetValue(TalbeViaDiscovery.PortRedirect, out portRedirectStr))
            {
                int port = CommonTools.ConvertTo<Int32>(portRedirectStr);
                var info = Talbevia.Client.CommonTypes.ServerUriBuilder.ParseUrl(address);
                info.Port = port;
                address = info.ToString();
            }
            return address;
        }

        public static bool EnableDnsIdentity { get { return enableDnsIdentity; }}

        /// <summary>
        /// Returns null when DNS identity is disabled or the endpoint has no options or no
        /// DnsIdentity entry; otherwise it returns a DnsEndpointIdentity for the stored name.
        /// </summary>
        public static EndpointIdentity GetIdenity(EndpointMetadata stsServiceUri)
        {
            if (!EnableDnsIdentity)
                return null;

            if (stsServiceUri.Options == null)
            {
                return null;
            }
            String dnsIdentity;
            if(stsServiceUri.Options.TryGetValue(TalbeViaDiscovery.DnsIdentity, out dnsIdentity))
            {
                log.InfoFormat("GetIdenity. Found [{0}]", dnsIdentity);
                return new DnsEndpointIdentity(dnsIdentity);
            }
            return null;
        }

        /// <summary>Резолв ссылок сервера, которые записаны относительно. </summary>
        /// <param name="sourceAddress">Адрес для резолва.</param>
        /// <param name="target">Целевая точка.</param>
        public static EndpointMetadata ResolveEndpoint(string sourceAddress, EndpointMetadata target)
        {
            // Works on the object returned by Clone and gives it the resolved absolute address. It
            // then removes PortRedirect from its Options, because the redirect is already part of
            // that address.
            EndpointMetadata result = target.Clone();
            result.Endpoint = new Uri(ResolveEndpointAddress(sourceAddress, target));
            if(result.Options != null)
            {
                result.Options.Remove(TalbeViaDiscovery.PortRedirect);
            }
            return result;
        }

        public static String ResolveEndpointAddress(string sourceAddress, EndpointMetadata target)
        {
            // Relative endpoints are joined to sourceAddress, which must be absolute or the Uri
            // constructor throws; absolute ones are used as given. Both branches then apply the
            // port redirect.
            if (!target.Endpoint.IsAbsoluteUri)
            {
                log.DebugFormat("ResolveEndpointAddress: get relative url={0}", target.Endpoint);
                Uri result = Talbevia.Client.CommonTypes.ServerData.Merge(new Uri(sourceAddress, UriKind.Absolute), target.Endpoint);
                
                String addr = result.ToString();

                addr = CheckPortRedirect(target, addr);

                log.InfoFormat("ResolveEndpointAddress: resolved url={0}", result);
                return addr;
            }
            else
            {
                String addr = target.Endpoint.ToString();
                addr = CheckPortRedirect(target, addr);
                log.InfoFormat("ResolveEndpointAddress: absolute url={0}", addr);
                return addr;
            }
        }
        
        /// <summary>Обертка в объект со свойствами.</summary>
        /// <typeparam name="T">Тип, для которого производится оборачивание.</typeparam>
        /// <param name="source">Источник.</param>
        public static WCFWrapper<T> Wrap<T>(this T source) where T : class, ICommunicationObject
        {
            // Extension method that wraps the channel in a WCFWrapper.
            return new WCFWrapper<T>(source);
        }


        public static Exception TranslateFaults(FaultException fe)
        {
            // Tests the typed faults one after another and returns a client exception for the
            // first match. A FaultException without one of these detail types gives null, so
            // callers must handle null.
            var fe_ad = fe as FaultException<AccessDeniedFault>;
            if (fe_ad != null)
                return new AccessDeniedException(fe_ad.Message, fe_ad, log);

            var fe_op = fe as FaultException<OperationDeniedFault>;
            if (fe_op != null)
                return new OperationDeniedException(fe_op.Message, fe_op, log) { Reason = fe_op.Detail != null ? fe_op.Detail.Reason : null };

            var fe_lf = fe as FaultException<LockFault>;
            if (fe_lf != null)
            {
                // A lock fault with detail passes object, user, editor and entity to the
                // exception; without detail only the message and the original fault are kept.
                var lockFault = fe_lf.Detail;
                if(lockFault != null)
                    return new LockException(fe_lf.Message, lockFault.ObjectID, lockFault.UserID, lockFault.EditorID, lockFault.EntityName, log);
                else
                    return new LockException(fe_lf.Message, fe_lf, log);
            }

            var fe_if = fe as FaultException<InternalFault>;
            if (fe_if != null)
                return new InternalServerException(fe_if.Message, fe_if, log);

            var fe_df = fe as FaultException<DocumentServerFault>;
            if (fe_df != null)
                return new DocServerException(fe_df.Message, fe_df, log);

            var fe_auth = fe as FaultException<AuthenticationFault>;
            if (fe_auth != null)
                return new AuthenticationException(fe_auth.Message, fe_auth, log);

            var fe_lm = fe as FaultException<LicenseManagerFault>;
            if (fe_lm != null)
                return new LicenseManagerException(fe_lm.Message, fe_lm, log);

            var fe_lic = fe as FaultException<LicenseFault>;
            if (fe_lic != null)
                return new LicenceException(fe_lic.Message, fe_lic, log);

            var fe_sess = fe as FaultException<InvalidSessionFault>;
            if (fe_sess != null)
                return new InvalidSessionException(fe_sess.Message, fe_sess, log);

            var fe_report = fe as FaultException<ReportFault>;
            if (fe_report != null)
                return new ReportException(fe_report.Message, fe_report, log);

            var fe_valid = fe as FaultException<ValidationFault>;
            if (fe_valid != null)
                return new ValidationException(fe_valid.Message, fe_valid, log);

            return null;
        }
    }
}
