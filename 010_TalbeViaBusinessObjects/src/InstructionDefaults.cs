/*
 * Reads the mail-sending types for controlled and uncontrolled sends from app settings, falling
 * back to Link and Attachments. It logs both values when the class is first used.
 */
using System.Reflection;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using log4net;

namespace TalbeVia.BusinessObjects
{
    public static class InstructionDefaults
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Static field initializers run before this body, so the log shows the values already
        /// read.
        /// </summary>
        static InstructionDefaults()
        {
            log.InfoFormat("InstructionDefaults. Controlled={0}, Uncontrolled={1}", SendTypeControlled,
                SendTypeNotControlled);
        }

        private static readonly MailSendingTypes _controlledType =
            AppSettingsHelper.GetAppSettingsEnum("SendTypeControlled",
                MailSendingTypes.Link);

        private static readonly MailSendingTypes _uncontrolledType =
            AppSettingsHelper.GetAppSettingsEnum("SendTypeUnControlled",
                MailSendingTypes.Attachments);

        /// <summary>
        /// Returns the cached value, so app settings are not read again after startup.
        /// </summary>
        public static MailSendingTypes SendTypeControlled
        {
            get { return _controlledType; }
        }

        public static MailSendingTypes SendTypeNotControlled
        {
            get { return _uncontrolledType; }
        }
    }
}
