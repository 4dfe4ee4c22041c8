/*
 * Loads, saves and deletes flexible card records on the server, converting between data rows and
 * CardEntry objects. Reads build a request constrained on the FlexibleCards child and run it
 * through ExecuteReadRequest, which blocks until completion and returns the FlexibleCards table,
 * or null when it has no rows; Fill then maps each row onto a CardEntry. Writes build an update
 * action and run it through ExecuteUpdateRequest, whose LightDataReceived handler stores the
 * server's save results in the static requestResult field. Update relies on that order: it clears
 * requestResult, executes a create, then reads the new ID from it.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Text;

using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.DataLayer;

using TalbeVia.Repository;
using TalbeVia.BusinessObjects.Interfaces.Data;
using Talbevia.Client.CommonTypes;
using Talbevia.Client.CommonTypes.Connection;
using TalbeVia.BusinessObjects.Utils;
using System.Data;
using TalbeVia.GuiBase;

#endregion

namespace TalbeVia.Designer.DataLayer
{
    public class CardLoader
    {
        #region Constants
        /// <summary>
        /// Shared by every request here as the root object of the read and update actions; the
        /// FlexibleCards child hangs beneath it.
        /// </summary>
        const string VocabulariesLists = "VOCABULARIESLIST";

        const string AssemblyDataSet = "AssemblyDataSet";

        const string NoneMode = "None";
        const string MinimalMode = "Minimal";

        const string FlexibleCards = "FLEXIBLECARDS";
        const string FlexibleCardEntity = "FLEXIBLECARD";
        const string FlexibleCardsTable = "FlexibleCards";

        /// <summary>
        /// These strings are the values stored in the UseCase column; the two methods below convert
        /// between them and CardEntry.TypeOfView.
        /// </summary>
        const string UseCaseReadWrite = "VipDocument";
        const string UseCaseReadOnly = "ReadOnly";
        const string UseCaseWeb = "Web";
        #endregion

        #region Members
        /// <summary>
        /// Static and shared by all callers: OnLightDataReceived overwrites it on each update
        /// request, and GetIDFromLightData reads whatever was stored last, so a create and its ID
        /// lookup must not interleave with another update.
        /// </summary>
        public static IDictionary<CompoundKey, ILightData> requestResult;
        #endregion

        #region Utilities
        #region View Type

        /// <summary>
        /// Undefined, or any value not listed, maps to an empty string, which is what
        /// CreateUpdateRequest then sends as the UseCase.
        /// </summary>
        public static string UseCaseFromTypeOfView(CardEntry.TypeOfView typeOfView)
        {
            string result = string.Empty;
            switch (typeOfView)
            {
                case CardEntry.TypeOfView.ReadWrite:
                    result = UseCaseReadWrite; break;
                case CardEntry.TypeOfView.ReadOnly:
                    result = UseCaseReadOnly; break;
                case CardEntry.TypeOfView.Web:
                    result = UseCaseWeb; break;
            }
            return result;
        }

        /// <summary>
        /// Any unrecognised string, including null or a different letter case, yields Undefined
        /// rather than throwing.
        /// </summary>
        public static CardEntry.TypeOfView TypeOfViewFromUseCase(string useCase)
        {
            CardEntry.TypeOfView result = CardEntry.TypeOfView.Undefined;
            switch (useCase)
            {
                case UseCaseReadWrite:
                    result = CardEntry.TypeOfView.ReadWrite;
                    break;
                case UseCaseReadOnly:
                    result = CardEntry.TypeOfView.ReadOnly;
                    break;
                case UseCaseWeb:
                    result = CardEntry.TypeOfView.Web;
                    break;
            }
            return result;
        }
        #endregion

        #endregion

        #region Constructors
        /// <summary>
        /// Private, so the class cannot be instantiated; every member is static.
        /// </summary>
        CardLoader()
        {
        }
        #endregion

        #region Read

        /// <summary>
        /// Undefined has no use-case string to filter on, so null is returned without contacting
        /// the server.
        /// </summary>
        public static CardEntry[] Read(string entityName, string typeName, CardEntry.TypeOfView viewType, string loadMode)
        {
            if (viewType == CardEntry.TypeOfView.Undefined)
                return null;

            return Read(entityName, typeName, UseCaseFromTypeOfView(viewType), loadMode);
        }

        /// <summary>
        /// Returns null, not an empty array, when the server finds no matching rows, because
        /// ExecuteReadRequest maps zero rows to null.
        /// </summary>
        static CardEntry[] Read(string entityName, string typeName, string useCase, string loadMode)
        {
            IRequestBuilder rb = CreateReadAllRequest(entityName, typeName, useCase, loadMode);
            DataTable cardTable = ExecuteReadRequest(rb);
            if (cardTable == null)
                return null;

            CardEntry[] result = new CardEntry[cardTable.Rows.Count];
            for (int i = 0; i <= cardTable.Rows.Count - 1; i++)
            {
                DataRow dr = cardTable.Rows[i];
                CardEntry cardEntry = new CardEntry();
                Fill(dr, cardEntry);
                // EntityName is not a column of the table, so it is copied from the caller's
                // argument onto each entry.
                cardEntry.EntityName = entityName;
                result[i] = cardEntry;
            }
            return result;
        }

        /// <summary>
        /// The ID constraint should match at most one row; only the first is used, and null comes
        /// back when none is found.
        /// </summary>
        public static CardEntry ReadByID(Guid ID, string entityName, string loadMode)
        {
            IRequestBuilder rb = CreateReadByIDRequest(ID, loadMode);
            DataTable cardTable = ExecuteReadRequest(rb);
            if (cardTable == null)
                return null;

            DataRow dr = cardTable.Rows[0];
            CardEntry cardEntry = new CardEntry();
            Fill(dr, cardEntry);
            cardEntry.EntityName = entityName;
            return cardEntry;
        }

        /// <summary>
        /// Each property is set only when its column exists in the returned table, so a lighter
        /// load mode leaves the missing properties at their defaults. A column that is present but
        /// holds DBNull is not null here and is still converted.
        /// </summary>
        static void Fill(DataRow dr, CardEntry ce)
        {
            object value = null;

            value = GetRowAttribute(dr, "ID");
            if (value != null)
                ce.ID = GuidHelper.GetGuid(value.ToString());

            value = GetRowAttribute(dr, "ObjTypeID");
            if (value != null)
                ce.ObjectTypeID = int.Parse(value.ToString());

            value = GetRowAttribute(dr, "UseCase");
            if (value != null)
            {
                string s = value as string;
                ce.ViewType = TypeOfViewFromUseCase(s);
            }

            value = GetRowAttribute(dr, "IsActive");
            // Only the exact string "+" counts as active; "-" or any other value gives false,
            // matching the "+"/"-" encoding used when writing.
            if (value != null)
                ce.IsActive = ((value as string) == "+");

            value = GetRowAttribute(dr, "DisplayLabel");
            if (value != null)
                ce.DisplayLabel = value as string;

            value = GetRowAttribute(dr, "Code");
            if (value != null)
                ce.XmlCode = value as byte[];

            value = GetRowAttribute(dr, "Version");
            if (value != null)
                ce.AssemblyVersion = new Version(value as string);

            value = GetRowAttribute(dr, "Assembly");
            if (value != null)
                ce.AssemblyCode = value as byte[];

            value = GetRowAttribute(dr, "ClientVersion");
            if (value != null)
                ce.ClientVersion = new Version(value as string);
        }

        /// <summary>
        /// Returns null for a missing column, letting Fill tell apart columns the load mode
        /// omitted.
        /// </summary>
        private static object GetRowAttribute(DataRow dr, string attributeName)
        {
            if (!dr.Table.Columns.Contains(attributeName))
                return null;

            return dr[attributeName];
        }
        #endregion

        #region Update

        /// <summary>
        /// Probes for an existing record with MinimalMode so that only presence is checked; no row
        /// means CREATE, otherwise UPDATE with the full entry.
        /// </summary>
        public static bool Update(CardEntry cardEntry)
        {
            RequestState executeRes = RequestState.Created;
            // Cleared so a stale result from an earlier request cannot be mistaken for this
            // create's result.
            requestResult = null;

            /* Read the record with id=Entry.ID; if nothing was found: create a new record.*/
            IRequestBuilder rb = CreateReadByIDRequest(cardEntry.ID, MinimalMode);
            DataTable cardTable = ExecuteReadRequest(rb);
            if (cardTable == null)
            {
                rb = CreateUpdateRequest(cardEntry, "CREATE");
                executeRes = ExecuteUpdateRequest(rb);
                // Runs only when the create completed and light data arrived.
                if (executeRes != RequestState.Completed || requestResult == null)
                    return false;
                // The server assigns the stored ID, so the entry is updated to the ID reported
                // back in the light data.
                cardEntry.ID = GetIDFromLightData();
            }
            else
            {
                rb = CreateUpdateRequest(cardEntry, "UPDATE");
                executeRes = ExecuteUpdateRequest(rb);
            }

            return executeRes == RequestState.Completed;
        }

        /// <summary>
        /// Sends only ID and IsActive, leaving the other stored fields untouched; the local entry
        /// changes only after the request completes.
        /// </summary>
        public static bool UpdateActivity(CardEntry cardEntry, bool isActive)
        {
            IRequestBuilder rb = ObjectManager.Instance.DataManager.CreateRequestBuilder();
            IActionBuilder action = rb.CreateUpdateAction(VocabulariesLists, FlexibleCards, FlexibleCardEntity,
                GuidHelper.GetGuid("9148A97E-0000-0000-0000-000000000000"), false);
            IObjectBuilder rootRecord = action.ObjectNode;
            rootRecord["action"] = "UPDATE";
            rootRecord["ID"] = cardEntry.ID;
            rootRecord["IsActive"] = (isActive ? "+" : "-");

            RequestState executeRes = ExecuteUpdateRequest(rb);
            bool res = (executeRes == RequestState.Completed);
            if (res)
                cardEntry.IsActive = isActive;
            return res;
        }

        /// <summary>
        /// Same partial-update pattern as UpdateActivity, sending only ID and DisplayLabel.
        /// </summary>
        public static bool UpdateDisplayLabel(CardEntry cardEntry, string displayLabel)
        {
            IRequestBuilder rb = ObjectManager.Instance.DataManager.CreateRequestBuilder();
            IActionBuilder action = rb.CreateUpdateAction(VocabulariesLists, FlexibleCards, FlexibleCardEntity,
                    GuidHelper.GetGuid("9148A97E-0000-0000-0000-000000000000"), false);
            IObjectBuilder rootRecord = action.ObjectNode;
            rootRecord["action"] = "UPDATE";
            rootRecord["ID"] = cardEntry.ID;
            rootRecord["DisplayLabel"] = displayLabel;

            RequestState executeRes = ExecuteUpdateRequest(rb);
            bool res = (executeRes == RequestState.Completed);
            if (res)
                cardEntry.DisplayLabel = displayLabel;
            return res;
        }
        #endregion

        #region Delete

        /// <summary>
        /// Reports true once DeleteObject returns; any failure reaches the caller only as an
        /// exception from that call.
        /// </summary>
        public static bool Delete(CardEntry cardEntry)
        {
            ObjectManager.Instance.DataManager.DeleteObject(cardEntry.ID, FlexibleCardEntity, null);
            return true;
        }

        #endregion

        #region IRequestBuilder Helpers


        /// <summary>
        /// The root record loads nothing (NoneMode); only the FlexibleCards child is fetched, into
        /// the table ExecuteReadRequest later looks up. Rows must match both the resolved object
        /// type ID and the use case, e.g. a ReadWrite view filters on UseCase equal to
        /// "VipDocument".
        /// </summary>
        static IRequestBuilder CreateReadAllRequest(string entityName, string typeName, string useCase, string loadMode)
        {
            IRequestBuilder rb = ObjectManager.Instance.DataManager.CreateRequestBuilder();

            IActionBuilder action = rb.CreateReadAction(VocabulariesLists,
                            GuidHelper.GetGuid("9148A97E-0000-0000-0000-000000000000"), false);
            action.DataSetName = AssemblyDataSet;

            IObjectBuilder rootRecord = action.ObjectNode;
            rootRecord.LoadMode = NoneMode;

            IObjectBuilder childRecord = rootRecord.CreateChild(FlexibleCards);
            childRecord.TableName = FlexibleCardsTable;
            childRecord.LoadMode = loadMode;

            IEntity entityDef = ObjectManager.Instance.RepositoryManager.CurrentRepository.GetEntity(FlexibleCardEntity);
            IAttribute objTypeAttribute = entityDef.GetAttribute("ObjTypeID");
            // GetCardTypeID throws when the type cannot be resolved, so building the request fails
            // before anything is sent.
            AttributeConstraint objTypeConstraint = new AttributeConstraint(ConstraintOperations.Equal, objTypeAttribute, GetCardTypeID(entityName, typeName), false, false);
            IAttribute useCaseAttribute = entityDef.GetAttribute("UseCase");
            AttributeConstraint useCaseConstraint = new AttributeConstraint(ConstraintOperations.Equal, useCaseAttribute, useCase, false, false);

            // Starts as an empty AND group; the two equality constraints are added so both must
            // hold.
            GroupConstraint gc =
                   new GroupConstraint(ConstraintGroups.And, new IConstraint[] { });
            gc.AddSubConstraint(objTypeConstraint);
            gc.AddSubConstraint(useCaseConstraint);

            childRecord.Constraint = gc;

            return rb;
        }

        /// <summary>
        /// Same shape as the read-all request, but filters the FlexibleCards child on the ID column
        /// alone.
        /// </summary>
        static IRequestBuilder CreateReadByIDRequest(Guid ID, string loadMode)
        {
            IRequestBuilder rb = ObjectManager.Instance.DataManager.CreateRequestBuilder();

            IActionBuilder action = rb.CreateReadAction(VocabulariesLists,
                            GuidHelper.GetGuid("9148A97E-0000-0000-0000-000000000000"), false);
            action.DataSetName = AssemblyDataSet;

            IObjectBuilder rootRecord = action.ObjectNode;
            rootRecord.LoadMode = NoneMode;

            IObjectBuilder childRecord = rootRecord.CreateChild(FlexibleCards);
            childRecord.TableName = FlexibleCardsTable;
            childRecord.LoadMode = loadMode;

            IEntity entityDef = ObjectManager.Instance.RepositoryManager.CurrentRepository.GetEntity(FlexibleCardEntity);
            IAttribute att = entityDef.GetAttribute("ID");
            AttributeConstraint ac = new AttributeConstraint(ConstraintOperations.Equal, att, ID, false, false);
            childRecord.Constraint = ac;

            return rb;
        }

        /// <summary>
        /// Writes every field of the entry under the given action ("CREATE" or "UPDATE"); the byte
        /// arrays are Base64-encoded, and Convert.ToBase64String throws ArgumentNullException if
        /// either array is null.
        /// </summary>
        static IRequestBuilder CreateUpdateRequest(CardEntry cardEntry, string action)
        {
            IRequestBuilder rb = ObjectManager.Instance.DataManager.CreateRequestBuilder();

            IActionBuilder actionBuilder = rb.CreateUpdateAction(VocabulariesLists, FlexibleCards, FlexibleCardEntity,
                                GuidHelper.GetGuid("9148A97E-0000-0000-0000-000000000000"), false);
            IObjectBuilder rootRecord = actionBuilder.ObjectNode;
            rootRecord["action"] = action;
            rootRecord["ID"] = cardEntry.ID;
            rootRecord["ObjTypeID"] = cardEntry.ObjectTypeID;
            rootRecord["UseCase"] = UseCaseFromTypeOfView(cardEntry.ViewType);
            rootRecord["IsActive"] = (cardEntry.IsActive ? "+" : "-");
            rootRecord["DisplayLabel"] = cardEntry.DisplayLabel;
            rootRecord["Code"] = Convert.ToBase64String(cardEntry.XmlCode);
            rootRecord["Assembly"] = Convert.ToBase64String(cardEntry.AssemblyCode);
            rootRecord["Version"] = cardEntry.AssemblyVersion.ToString();
            rootRecord["ClientVersion"] = VersionExtender.ConvertToQueryFormat(cardEntry.ClientVersion);
            return rb;
        }
        #endregion 
 
        #region IRequestBuilder.Prepare() and Execute() Helpers

        /// <summary>
        /// StoreData is set before execution so the result data set can be read afterwards. The
        /// call blocks in WaitForComplete; a request that cannot start, a missing data set or a
        /// missing table all throw, while an empty table returns null.
        /// </summary>
        static DataTable ExecuteReadRequest(IRequestBuilder rb)
        {
            IRequestProcessing rp = rb.Prepare();
            rp.StoreData = true;
            bool executeRes = rb.Execute();

            if (executeRes == true)
            {
                rp.WaitForComplete();

                DataSet ds = rp.GetDataSet(AssemblyDataSet);
                if (ds == null)
                    throw new ApplicationException("Метод ExecuteReadRequest: данные с сервера не получены.");

                DataTable table = ds.Tables[FlexibleCardsTable];
                if (table == null)
                    throw new ApplicationException("Метод ExecuteReadRequest: таблица с данными сборки не найдена.");

                if (table.Rows.Count == 0) return null;

                return table;
            }

            throw new ApplicationException("Метод ExecuteReadRequest: не удалось запустить запрос на выполнение действия чтения.");

        }

        /// <summary>
        /// The handler is attached before Execute so that light data sent during execution reaches
        /// requestResult. Returns the request's final state after blocking until it finishes.
        /// </summary>
        static RequestState ExecuteUpdateRequest(IRequestBuilder rb)
        {
            IRequestProcessing rp = rb.Prepare();
            rp.LightDataReceived += new LightDataReceived(OnLightDataReceived);

            bool executeRes = rb.Execute();

            if (executeRes == true)
            {
                rp.WaitForComplete();
                return rp.State;

            }

            throw new ApplicationException("Метод ExecuteUpdateRequest: не удалось запустить запрос на выполнение действия изменения.");
        }

        static void OnLightDataReceived(IRequestProcessing sender, IDictionary<CompoundKey, ILightData> lightData)
        {
            requestResult = lightData;
        }
                
        /// <summary>
        /// Takes the first save result, its FlexibleCards list, and the first object in that list,
        /// so it assumes the create saved one card; the object's ID is cast to Guid.
        /// </summary>
        static Guid GetIDFromLightData()
        {            
            Guid result;

            System.Collections.IEnumerator enumerator = requestResult.Values.GetEnumerator();            
            enumerator.MoveNext();
            SaveObjectResult x = (SaveObjectResult)enumerator.Current;
            
            SaveListResult sl = x.Lists[FlexibleCards];

            enumerator = sl.Objects.Values.GetEnumerator();
            enumerator.MoveNext();
            x = (SaveObjectResult)enumerator.Current;           
            result = (Guid)x.ID;

            return result;
        }

        /// <summary>
        /// Same flow as ExecuteUpdateRequest, including the write to requestResult.
        /// </summary>
        static RequestState ExecuteDeleteRequest(IRequestBuilder rb)
        {
            IRequestProcessing rp = rb.Prepare();
            rp.LightDataReceived += new LightDataReceived(OnLightDataReceived);

            bool executeRes = rb.Execute();

            if (executeRes == true)
            {
                rp.WaitForComplete();
                return rp.State;

            }

            throw new ApplicationException("Метод ExecuteDeleteRequest: не удалось запустить запрос на выполнение действия удаления.");
        }
        #endregion        

        #region Card Type ID

        /// <summary>
        /// Wraps TryGetCardTypeID, turning its failure explanation into an exception message.
        /// </summary>
        public static int GetCardTypeID(string entityName, string typeName)
        {
            int result;
            string explanation;

            if (TryGetCardTypeID(entityName, typeName, out result, out explanation))
                return result;
            else
                throw new Exception(explanation);
        }

        /// <summary>
        /// Tries three sources in order: the type ID for entityName, then for typeName (-1 means
        /// not found), then the digits after the first underscore in entityName. For "Card_42" with
        /// no registered type the result is 42; "Card", "Card_" and "Card_x" each fail with their
        /// own message. On failure the out ID is not meaningful.
        /// </summary>
        public static bool TryGetCardTypeID(string entityName, string typeName, out int businessObjectId, out string explanation)
        {
            explanation = string.Empty;

            businessObjectId = ObjectManager.Instance.GetObjectTypeID(entityName);
            if (businessObjectId != -1)
                return true;

            businessObjectId = ObjectManager.Instance.GetObjectTypeID(typeName);
            if (businessObjectId != -1)
                return true;

            int pos = entityName.IndexOf("_");

            if (pos == -1)
            {
                explanation = string.Format(TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errCardLoaderBusinessObjectSymbol"), entityName);
                return false;
            }

            if (entityName.Length == pos + 1)
            {
                explanation = string.Format(TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errCardLoaderBusinessObjectSymbolId"), entityName);
                return false;
            }

            // Only the first underscore splits the name, so "A_B_7" yields "B_7" and the parse
            // fails.
            string businessObjectName = entityName.Substring(pos + 1);
            if (!int.TryParse(businessObjectName, out businessObjectId))
            {
                explanation = string.Format(TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errCardLoaderBusinessObjectNotFoundId"), entityName, businessObjectName);
                return false;
            }

            return true;
        }

        #endregion 
    }
}
