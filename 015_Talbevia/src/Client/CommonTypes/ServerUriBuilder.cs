/*
 * Represents a server address as schema, host, port and object name, and converts between that
 * form and text. ParseUrl fills only the parts it finds in a string and leaves the others null or
 * zero. Merge can therefore lay a parsed builder over another one without erasing values. ToString
 * renders the parts back and drops the port for HTTP schemes when it is 80 or 0. ServerData.Merge
 * and WCFHelper use this parse-and-render pair to replace the object name or port of an address.
 */
using System;
using System.Text.RegularExpressions;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace Talbevia.Client.CommonTypes
{
    /// <summary>Класс, отвечающий за построение и разбор строк подключения к TalbeVia.Server.</summary>
    [Serializable]
    public class ServerUriBuilder
    {
        /// <summary>Порт HTTP по умолчанию.</summary>
        public const int HttpDefaultPort = 80;

        /// <summary>Парсит строку вида [&lt;protocol&gt;://]&lt;host&gt;[:&lt;port&gt;][/&lt;object&gt;].</summary>
        private static readonly Regex UrlRegex = new Regex(@"((?<schema>[\w-\.]+)://)?(?<host>[\w-\.]+)(:(?<port>\d+))?(/(?<object>[\w\/\.]+))?", RegexOptions.Compiled);

        public ServerUriBuilder()
        {
            Schema = "tcp";
            Host = "localhost";
            Port = 5777;
            ObjectName = "DorvaDor";
        }

        /// <summary>
        /// Leaves every property null or zero so callers can tell which parts were actually
        /// supplied; the parameter only distinguishes this overload from the public one.
        /// </summary>
        private ServerUriBuilder(bool zero)
        {
        }


        /// <summary>Порт.</summary>
        public int Port { get; set; }

        /// <summary>Хост.</summary>
        public string Host { get; set; }

        /// <summary>Схема.</summary>
        public string Schema { get; set; }

        /// <summary>Объект.</summary>
        public string ObjectName { get; set; }

        /// <summary>Объединение.</summary>
        /// <param name="inputInfo">Входящие данные.</param>
        public void Merge(ServerUriBuilder inputInfo)
        {
            // Only non-empty strings and positive ports overwrite current values, so a partly
            // parsed input keeps the rest of this builder.
            if (!string.IsNullOrEmpty(inputInfo.Host))
                Host = inputInfo.Host;

            if (!string.IsNullOrEmpty(inputInfo.Schema))
                Schema = inputInfo.Schema;

            if (!string.IsNullOrEmpty(inputInfo.ObjectName))
                ObjectName = inputInfo.ObjectName;

            if (inputInfo.Port > 0)
                Port = inputInfo.Port;

            // An HTTP schema that has no port from either builder falls back to 80.
            if(Port == 0 && IsHttp)
            {
                Port = HttpDefaultPort;
            }
        }

        /// <summary>Проверка протокола на http, https.</summary>
        public bool IsHttp
        {
            get { return ServerData.IsHttpScheme(Schema); }
        }

        /// <summary> Returns a string that represents the current object. </summary>
        /// <returns> A string that represents the current object. </returns>
        public override string ToString()
        {
            if(IsHttp)
            {
                if(Port == HttpDefaultPort || Port == 0)
                {
                    return String.Format("{2}://{0}/{1}", this.Host, this.ObjectName, this.Schema);
                }
            }
            return String.Format("{3}://{0}:{1}/{2}", this.Host, this.Port, this.ObjectName, this.Schema);
        }

        /// <summary>Дополнительное к First - UI.</summary>
        /// <returns>Объект ServerData.</returns>
        public ServerData ToServerData()
        {
            // The rendered string becomes the single discovery endpoint of the new ServerData, so
            // it must form an absolute URI.
            return new ServerData(ToString());
        }

        /// <summary>Парсит строку вида [&lt;protocol&gt;://]&lt;host&gt;[:&lt;port&gt;][/&lt;object&gt;].</summary>
        /// <param name="url">Адрес.</param>
        /// <returns>Строитель адреса.</returns>
        public static ServerUriBuilder ParseUrl(string url)
        {
            // A null or empty url returns a builder with every part null or zero.
            var builder = new ServerUriBuilder(false);

            if (!string.IsNullOrEmpty(url))
            {
                // The pattern is not anchored, so Success only needs a host-like run somewhere in
                // the text; a string with no word characters, hyphens or dots throws
                // FormatException.
                Match match = UrlRegex.Match(url);
                if (!match.Success)
                    throw new FormatException("errWrongServerHostPortFormat");

                if (match.Groups["host"].Success)
                    builder.Host = match.Groups["host"].Value;

                if (match.Groups["port"].Success)
                    builder.Port = Int32.Parse(match.Groups["port"].Value);

                if (match.Groups["schema"].Success)
                    builder.Schema = match.Groups["schema"].Value;

                if (match.Groups["object"].Success)
                    builder.ObjectName = match.Groups["object"].Value;

                if(builder.IsHttp && builder.Port == 0)
                {
                    builder.Port = HttpDefaultPort;
                }
            }
            return builder;
        }

        /// <summary>Строит объект Uri из конфигурационных данных.</summary>
        /// <returns>Объект ServerUriBuilder.</returns>
        public static ServerUriBuilder GetConfigData()
        {
            var builder = new ServerUriBuilder(false);

            builder.Schema = AppSettingsHelper.GetAppSettingsString("ServerSchema", "tcp");
            if (ServerData.IsHttpScheme(builder.Schema))
            {
                builder.Host = AppSettingsHelper.GetAppSettingsString("ServerHost", "localhost");
                // Both branches read the same ServerTcpPort key. Only the defaults differ: port 80
                // and LDWebAccess for HTTP, port 5777 and DorvaDor otherwise.
                builder.Port = AppSettingsHelper.GetAppSettingsInt("ServerTcpPort", HttpDefaultPort);
                builder.ObjectName = AppSettingsHelper.GetAppSettingsString("ServerObjectName", "LDWebAccess");
            } else
            {
                builder.Host = AppSettingsHelper.GetAppSettingsString("ServerHost", "localhost");
                builder.Port = AppSettingsHelper.GetAppSettingsInt("ServerTcpPort", 5777);
                builder.ObjectName = AppSettingsHelper.GetAppSettingsString("ServerObjectName", "DorvaDor");
            }

            return builder;
        }

        public static ServerUriBuilder GetHttpTemplate()
        {
            return new ServerUriBuilder(false)
                       {
                           Schema = "http",
                           Host = "localhost",
                           Port = HttpDefaultPort,
                           ObjectName = "LDWebAccess"
                       };
        }
    }
}
