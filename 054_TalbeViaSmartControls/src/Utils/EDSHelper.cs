/*
 * Builds printable rows of signature data from a list of signature objects by choosing a column
 * set and a filter and passing both to the list's SelectMembers. Each public method returns a new
 * empty list when a required argument is null. When asked for all versions, the file and document
 * variants delegate to GetSignaturesForPrint. Otherwise they filter on the Object attribute,
 * matching either one file ID or the IDs of all the document's files. In every method, the
 * isExternal flag picks between the two field arrays.
 */
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Queries;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using System.Collections.Generic;

namespace TalbeVia.SmartControls.Utils
{
    public static class EDSHelper
    {
        /// <summary>
        /// Columns requested for non-external signatures; SignDate and CheckSign appear in both
        /// this set and the external one.
        /// </summary>
        private static readonly string[] PrintedFields = new[]
                                                            {
                                                                "OperationName",
                                                                "PhysicalUser",
                                                                "PhysicalUserID",
                                                                "OperationID",
                                                                "ObjectName",
                                                                "CheckSign",
                                                                "LogicalUser",
                                                                "SignDate"
                                                            };

        /// <summary>
        /// Columns requested when isExternal is true: the operation and user fields are dropped,
        /// and signer and file details are added.
        /// </summary>
        private static readonly string[] ExtPrintedFields = new[]
                                                                {
                                                                    "SignerName",
                                                                    "SignerOrganisation",
                                                                    "SignerDepartment",
                                                                    "SignDate",
                                                                    "FileName",
                                                                    "CheckSign"
                                                                };

        public static IList<IDataRow> GetSignaturesForPrint(IObjectList signatures, bool onlyCorrect, bool isExternal)
        {
            if (signatures == null)
            {
                return new List<IDataRow>();
            }

            // When onlyCorrect is false, null is passed as the criteria; when it is true, only
            // rows whose CheckSign equals true are requested.
            IQueryCriteria attributeCriteria = onlyCorrect
                                                   ? new AttributeCriteria("CheckSign", ConstraintOperations.Equal, true)
                                                   : null;
            IList<IDataRow> requestedData = signatures.SelectMembers(isExternal ? ExtPrintedFields : PrintedFields,
                                                                     attributeCriteria);
            return requestedData;
        }

        public static IList<IDataRow> GetFileSignaturesForPrint(IObjectList signatures, IFileSource file, bool allVersions, bool isExternal)
        {
            if (signatures == null || file == null)
            {
                return new List<IDataRow>();
            }
            IList<IDataRow> requestedData;
            if (allVersions)
            {
                // In the all-versions case the file argument serves only as a null guard, and
                // CheckSign is not filtered because onlyCorrect is passed as false.
                requestedData = GetSignaturesForPrint(signatures, false, isExternal);
            }
            else
            {
                // Single version: only signatures whose Object attribute equals this file's ID are
                // requested, and CheckSign is not checked.
                AttributeCriteria attributeCriteria = new AttributeCriteria("Object", ConstraintOperations.Equal, file.ID);
                requestedData = signatures.SelectMembers(isExternal ? ExtPrintedFields : PrintedFields,
                                                         attributeCriteria);
            }
            return requestedData;
        }

        public static IList<IDataRow> GetDocumentSignaturesForPrint(IObjectList signatures, Document document, bool allVersions, bool isExternal)
        {
            if (signatures == null || document == null)
            {
                return new List<IDataRow>();
            }
            IList<IDataRow> requestedData;
            if (allVersions)
            {
                // Unlike the file variant, the all-versions case here keeps only signatures whose
                // CheckSign is true.
                requestedData = GetSignaturesForPrint(signatures, true, isExternal);
            }
            else
            {
                // Collects the ID of every file in the document; a document with no files gives an
                // empty list to the In constraint.
                List<long> identifiers = new List<long>();
                foreach (var file in document.Files)
                {
                    identifiers.Add(file.ID);
                }

                AttributeCriteria attributeCriteria = new AttributeCriteria("Object", ConstraintOperations.In,
                                                                            identifiers);
                AttributeCriteria signCheckCriteria = new AttributeCriteria("CheckSign", ConstraintOperations.Equal, true);
                // Both conditions must hold: the signature belongs to one of the document's files,
                // and its CheckSign is true.
                GroupCriteria groupCriteria = new GroupCriteria(ConstraintGroups.And, attributeCriteria, signCheckCriteria);
                requestedData = signatures.SelectMembers(isExternal ? ExtPrintedFields : PrintedFields, groupCriteria);
            }
            return requestedData;
        }
    }
}
