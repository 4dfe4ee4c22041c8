/*
 * Static entry point for the data adapters. Each Get... factory builds a fresh adapter. Three
 * helpers fetch a DataSet from the server through the connection's Server and SessionID, then pass
 * a named table to the matching adapter, which turns the rows into typed objects. No adapter is
 * cached, so every call runs that adapter's constructor mappings again.
 */
using System;
using TalbeVia.Web.BusinessLogic;
using TalbeVia.Web.BusinessLogic.DataAdapter.AdapterClasses;
using TalbeVia.WebServices.Server.Interfaces;
using BraleMex.Instructions;
using TalbeVia.CommonTypes.ServerTypes;
using System.Data;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using BraleMex.DataAdapter;
using TalbeVia.Web.BusinessLogic.Instructions;
using BraleMex.Utils;
using TalbeVia.Web.BusinessLogic.RegisteredDocuments;
using Microsoft.Practices.EnterpriseLibrary.Caching;
using Microsoft.Practices.EnterpriseLibrary.Caching.Expirations;
using TalbeVia.Web.BusinessLogic.Utils;
using TalbeVia.CommonTypes.Lib;
using TalbeVia.CommonTypes.Utils;
using GroupAttributes = TalbeVia.CommonTypes.ServerTypes.GroupAttributes;

namespace BraleMex.DataAdapter
{
    public static class Adapters
    {
        public static InstructionAdapter GetInstruction()
        {
            // A new instance is returned on every call, so callers never share an adapter object.
            return new InstructionAdapter();
        }

        public static InstructionInfoAdapter GetInstructionInfo()
        {
            return new InstructionInfoAdapter();
        }

        public static InstructionTypeAdapter GetInstructionType()
        {
            return new InstructionTypeAdapter();
        }

        public static FileAdapter GetFile()
        {
            return new FileAdapter();
        }

        public static SignAdapter GetSign()
        {
            return new SignAdapter();
        }

        public static OperationSignAdapter GetOperationSign()
        {
            return new OperationSignAdapter();
        }

        public static DocumentAdapter GetDocument()
        {
            return new DocumentAdapter();
        }

        public static InstructionListItemAdapter GetInstructionListItem()
        {
            return new InstructionListItemAdapter();
        }

        public static ReportAdapter GetReport()
        {
            return new ReportAdapter();
        }

        public static FolderAdapter GetFolder()
        {
            return new FolderAdapter();
        }

        public static MarkantAdapter GetMarkant()
        {
            return new MarkantAdapter();
        }

        public static DocOperationAdapter GetDocOperation()
        {
            return new DocOperationAdapter();
        }

        /// <summary>
        /// Возвращает список подчиненных докладов по ID переадресации
        /// </summary>
        public static SingleInstructionData[] GetChildReports(ITalbeViaConnection connection, int parentID)
        {
            // Child reports of the given parent are requested with the general property group
            // only.
            DataSet ds = ReportHelper.GetChildReportDataSet(connection, parentID, GroupAttributes.GeneralProperties);
            // Child reports arrive in the INSTRUCTION table and are read with the instruction
            // adapter. They therefore come back as SingleInstructionData and not as ReportInfo.
            return GetInstruction().GetObjectArray(ds.Tables["INSTRUCTION"]);
        }
        /// <summary>
        /// Возвращает зарегистрированный документ
        /// </summary>
        public static DocumentInfo GetDocument(ITalbeViaConnection connection, int documentID, int documentTypeID)
        {
            // The "0000" format sets a minimum of four digits: type 7 gives
            // "REGISTEREDDOCUMENT_0007", and 12345 gives "REGISTEREDDOCUMENT_12345" with nothing
            // cut off.
            string tableName = String.Format("{0}_{1:0000}", "REGISTEREDDOCUMENT", documentTypeID);
            // The document is requested as a registered document with the general property group.
            DataSet ds = connection.Server.GetDocumentData(connection.SessionID, documentTypeID, documentID, DocumentType.Registered, GroupAttributes.GeneralProperties, null, true);
            // Only the table named above is read, so the type ID must match the one used in the
            // request.
            return GetDocument().GetObjectFromXml(ds, tableName);
        }

        /// <summary>
        /// Возвращает список ЭЦП файла с его версией
        /// </summary>
        public static SignInfo[] GetFileSigns(ITalbeViaConnection connection, int fileID)
        {
            // The file's signature list is requested with the general property group.
            DataSet ds = connection.Server.GetFileSignsListData(connection.SessionID, fileID, GroupAttributes.GeneralProperties, null, null);
            // Signature rows come back in the OBJECTESIGN table and are read with SignAdapter.
            return GetSign().GetObjectArrayFromXml(ds, "OBJECTESIGN");
        }

    }
}
