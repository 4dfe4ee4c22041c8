using System.Xml;
using TalbeVia.Repository;
using TalbeVia.Web.BusinessLogic.Utils;
using TalbeVia.WebServices.Server.Classes;
using TalbeVia.WebServices.Server.Interfaces;
using BraleMex.Utils;
using Constraints = TalbeVia.WebServices.Server.Interfaces.Constraints;

namespace BraleMex.Folders
{
    /// <summary>
    /// Ограничения для выборки содержимого папок поручений.
    /// </summary>
    public static partial class Folder
    {
        private const string DocumentEntityPrefix = "REGISTEREDDOCUMENT";
        private const string ArchiveDocumentEntityPrefix = "REGISTEREDARCHIVEDOCUMENT";

        /// <summary>
        /// Документы поручений архивной папки лежат в архивных сущностях (REGISTEREDDOCUMENT_42 -
        /// REGISTEREDARCHIVEDOCUMENT_42), поэтому вложенные запросы ограничения переводятся на них.
        /// Для рабочей папки и пустого ограничения строка возвращается как есть.
        /// </summary>
        public static string AdjustConstraint(string constraint, bool isArchive)
        {
            if (!isArchive || string.IsNullOrEmpty(constraint))
                return constraint;

            var document = new XmlDocument();
            document.LoadXml(constraint);
            foreach (XmlAttribute attribute in document.SelectNodes("//@" + ConstrConstants.NestedObject))
            {
                if (attribute.Value.StartsWith(DocumentEntityPrefix))
                    attribute.Value = ArchiveDocumentEntityPrefix + attribute.Value.Substring(DocumentEntityPrefix.Length);
            }
            return document.DocumentElement.OuterXml;
        }

        /// <summary>
        /// Ограничение на поручения папки: фильтр клиента и вид объектов (поручения, отчеты или все),
        /// приведенное к архивности папки.
        /// </summary>
        public static string BuildFolderConstraint(ReadItemType itemType, Constraints filter, bool isArchive)
        {
            var builder = GroupConstraintBuilder.CreateGroupAND("INSTRUCTION");
            if (filter != null)
                builder.AddConstraint(ConstraintConverter.ToBMServiceConstraint(filter));

            switch (itemType)
            {
                case ReadItemType.Instructions:
                    builder.AddConstraint("InstructionTypeID", ConstraintOperations.NotEqual, (int)InstructionTypeID.Report);
                    break;
                case ReadItemType.Reports:
                    builder.AddEqualConstraint("InstructionTypeID", (int)InstructionTypeID.Report);
                    break;
            }
            return AdjustConstraint(builder.ConstraintXML, isArchive);
        }
    }
}
