using System.Collections.Generic;
using System.Reflection;
using log4net;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.BusinessObjects
{
    /// <summary>
    /// Перенос электронных подписей с версий одного документа на версии другого.
    /// </summary>
    public static class CopySignatureHelper
    {
        private static readonly ILog log =
           LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Сохраняет подпись <paramref name="sign"/> (строка ESIGNS) как подпись версии <paramref name="version"/>
        /// той же операцией; подпись операции вычисляет сервер.
        /// </summary>
        /// <param name="version">Версия файла, получающая подпись.</param>
        /// <param name="sign">Копируемая подпись.</param>
        public static void CopyFileSignature(IBusinessObject version, IBusinessObject sign)
        {
            string operTypeName = VocabulariesLists.Instance.GetOperTypeNameByID(sign.Attributes.GetLong("OperTypeID"));
            long versionID = version.Attributes.GetLong("ID");
            var files = new Dictionary<long, byte[]> { { versionID, (byte[])sign.Attributes["Sign"] } };
            log.DebugFormat("CopyFileSignature: операция {0}, версия {1}", operTypeName, versionID);
            SessionContext.CurrentContext.DataSource.SaveDocumentSign(operTypeName, version.Attributes.GetLong("DocumentID"),
                null, files, false, null, null);
        }
    }
}
