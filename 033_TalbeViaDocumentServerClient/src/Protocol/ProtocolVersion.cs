namespace TalbeVia.DocumentServer.Client.Protocol
{
    /// <summary>
    /// Версия протокола сервера документов (старшая и младшая части)
    /// </summary>
    public class ProtocolVersion
    {
        public int Major { get; private set; }
        public int Minor { get; private set; }

        public ProtocolVersion(int major, int minor)
        {
            Major = major;
            Minor = minor;
        }

        /// <summary>
        /// Разбирает строку вида "1.2" (следующие части, если есть, не учитываются)
        /// </summary>
        public static ProtocolVersion FromString(string version)
        {
            var parts = version.Trim().Split('.');
            return new ProtocolVersion(int.Parse(parts[0]), parts.Length > 1 ? int.Parse(parts[1]) : 0);
        }

        public override string ToString()
        {
            return Major + "." + Minor;
        }
    }
}
