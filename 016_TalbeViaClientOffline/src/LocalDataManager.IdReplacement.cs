/*
 * Rewrites identifiers inside queued offline requests and serves read requests from local storage.
 * Request bytes are deserialized and matched against known request types. Ids found in the map,
 * subject to per-type sign checks, are swapped for their mapped values in typed properties, member
 * dictionaries, instruction data sets or XML attributes. The IDs of the request's ObjectsToReturn
 * entries are then remapped and the request is serialized again. The read side walks an XML action
 * node: the header element is loaded by key, each named child list is merged into one DataSet, and
 * child lists the request did not name are loaded with key members only.
 */
namespace TalbeVia.Client.Offline {
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Xml;
    using TalbeVia.BusinessObjects.Interfaces.Data;
    using TalbeVia.Common.Interfaces.CommonTypes.Utils;
    using TalbeVia.CommonTypes;
    using TalbeVia.CommonTypes.ServerTypes;
    using TalbeVia.CommonTypes.Utils;
    using TalbeVia.Offline.Common;
    using TalbeVia.Offline.Requests;
    using TalbeVia.Offline.Tools.Requests;
    using TalbeVia.Repository;
    using System;
    using ObdeRa.Requests;
    using CreateObjectRequest = TalbeVia.Offline.Tools.Requests.CreateObjectRequest;

    public partial class LocalDataManager : ILocalDataManager {
        /// <summary>
        /// Deserializes the stored request only to read its ObjectsToReturn list. Returns null when
        /// the content is null or the object does not implement IReturnedObjectsRequest.
        /// </summary>
        private ObjectDataRequest[] GetObjectsToReturn( byte[] requestContent ) {
            if( requestContent == null ) {
                return null;
            }
            Serializer s = new Serializer();
            object obj = s.Deserialize( requestContent );

            ObjectDataRequest[] objectsToReturn = null;

            if( obj is IReturnedObjectsRequest ) {
                objectsToReturn = ( (IReturnedObjectsRequest)obj ).ObjectsToReturn;
            }
            return objectsToReturn;
        }

        /// <summary>
        /// Swaps mapped ids in two columns of a typed instruction data set: the attached document
        /// of each instruction row and the file id of each FILES row. The long column values are
        /// cast to CompoundKey for the lookup and the mapped key is cast back to long before
        /// writing.
        /// </summary>
        private void ReplaceInstructionsIds( InstructionDataSet data,
                                             Dictionary<CompoundKey, CompoundKey> map ) {
            foreach( InstructionDataSet.InstructionsRow instructionsRow in data.Instructions ) {
                // The IsNull check comes first because reading a null column of a typed DataSet
                // row throws StrongTypingException.
                if( !instructionsRow.IsF_ATTACHEDDOCUMENTNull() && map.ContainsKey( (CompoundKey)instructionsRow.F_ATTACHEDDOCUMENT ) ) {
                    instructionsRow.F_ATTACHEDDOCUMENT = (long)map[(CompoundKey)instructionsRow.F_ATTACHEDDOCUMENT];
                }
            }

            foreach( InstructionDataSet.FILESRow filesRow in data.FILES ) {
                if( !filesRow.IsF_FileIDNull() && map.ContainsKey( (CompoundKey)filesRow.F_FileID ) ) {
                    filesRow.F_FileID = (long)map[(CompoundKey)filesRow.F_FileID];
                }
            }
        }

        /// <summary>
        /// Replaces member values that hold mapped ids, writing each new id back as the string form
        /// of its long value. For example, a member "FOLDER" = "-5" with the map {-5 → 1200}
        /// becomes "1200". A non-string value that matches is therefore also replaced by a string.
        /// </summary>
        private void ReplaceIdsInMembers( IDictionary<string, object> members,
                                          Dictionary<CompoundKey, CompoundKey> map ) {
            // New values are collected first so that the dictionary is not modified while it is enumerated
            IDictionary<string, CompoundKey> metaMap = new Dictionary<string, CompoundKey>();
            foreach( KeyValuePair<string, object> member in members ) {
                CompoundKey memberId;
                // String values must parse as a CompoundKey or the member is skipped. Any other
                // value, including null, is wrapped in a CompoundKey directly.
                if( member.Value is string ) {
                    if( !CompoundKey.TryParse( member.Value as string, out memberId ) ) {
                        continue;
                    }
                }
                else {
                    memberId = new CompoundKey( member.Value );
                }
                if( map.ContainsKey( memberId ) ) {
                    metaMap.Add( member.Key, map[memberId] );
                }
            }

            foreach( KeyValuePair<string, CompoundKey> item in metaMap ) {
                members[item.Key] = ( (long)item.Value ).ToString();
            }
        }

        /// <summary>
        /// String-only variant of the member replacement. Values that do not parse as a CompoundKey
        /// are left as they are. Matches are again gathered into a side dictionary and written
        /// after the loop ends.
        /// </summary>
        private void ReplaceIdsInMembers( IDictionary<string, string> members,
                                          Dictionary<CompoundKey, CompoundKey> map ) {
            // Replace each existing key's value by new value
            IDictionary<string, CompoundKey> metaMap = new Dictionary<string, CompoundKey>();
            foreach( KeyValuePair<string, string> member in members ) {
                CompoundKey memberId;
                if( !CompoundKey.TryParse( member.Value, out memberId ) ) {
                    continue;
                }
                if( map.ContainsKey( memberId ) ) {
                    metaMap.Add( member.Key, map[memberId] );
                }
            }

            foreach( KeyValuePair<string, CompoundKey> item in metaMap ) {
                members[item.Key] = ( (long)item.Value ).ToString();
            }
        }

        /// <summary>
        /// Deserializes the request bytes and rewrites ids in the request object in place, handing
        /// back its ObjectsToReturn array through the out parameter. If the deserialized object is
        /// not an IRequest, the cast yields null; every type test below then fails, so null is
        /// returned along with a null array.
        /// </summary>
        private IRequest ReplaceIdsInRequest( byte[] content, Dictionary<CompoundKey, CompoundKey> map,
                                              out ObjectDataRequest[] dataRequests ) {
            Serializer s = new Serializer();
            IRequest request = s.Deserialize( content ) as IRequest;
            // Debug trace of the first instruction row before and after replacement. It assumes a
            // SendInstructionRequest carries at least one instruction row, since indexing an empty
            // table throws.
            if( request is SendInstructionRequest ) {
                SendInstructionRequest req = (SendInstructionRequest)request;
                log.DebugFormat( "<LocalDataManager> : before ReplaceIdsInRequest : [{0}] Instruction [{1}] AttachedDoc [{2}]",
                                 DateTime.Now,
                                 req.Instruction.Instructions[0].F_ID.ConvertToLong(),
                                 req.Instruction.Instructions[0].F_ATTACHEDDOCUMENT.ConvertToLong() );
            }
            dataRequests = ReplaceIdsInRequest( request, map );
            if( request is SendInstructionRequest ) {
                SendInstructionRequest req = (SendInstructionRequest)request;
                log.DebugFormat( "<LocalDataManager> : after ReplaceIdsInRequest : [{0}] Instruction [{1}] AttachedDoc [{2}]",
                                 DateTime.Now,
                                 req.Instruction.Instructions[0].F_ID.ConvertToLong(),
                                 req.Instruction.Instructions[0].F_ATTACHEDDOCUMENT.ConvertToLong() );
            }
            return request;
        }

        /// <summary>
        /// Dispatches on the concrete request type and rewrites its ids in place. Most branches
        /// return that request's ObjectsToReturn. Branches without a return fall through to the
        /// later type tests. For such a request the method ends at the final null, so the caller
        /// remaps no ObjectsToReturn entries for it.
        /// </summary>
        private ObjectDataRequest[] ReplaceIdsInRequest( IRequest request, Dictionary<CompoundKey, CompoundKey> map ) {
            XmlRequest xmlRequest = request as XmlRequest;
            if( xmlRequest != null ) {
                XmlDocument doc = new XmlDocument();
                // With no resolver, loading the XML does not fetch external resources such as
                // DTDs.
                doc.XmlResolver = null;
                doc.LoadXml( xmlRequest.RequestXml );
                // Walks the whole node tree and replaces mapped values in attributes only. Element
                // text is not touched. The rewritten XML is written back to the request before
                // returning.
                ReplaceIds( doc.ChildNodes, map );
                xmlRequest.RequestXml = doc.OuterXml;
                return xmlRequest.ObjectsToReturn;
            }

            SaveInstructionRequest saveRequest = request as SaveInstructionRequest;
            if( saveRequest != null ) {
                ReplaceInstructionsIds( saveRequest.DataSetInstr, map );
                return saveRequest.ObjectsToReturn;
            }

            SendInstructionRequest sendRequest = request as SendInstructionRequest;
            if( sendRequest != null ) {
                ReplaceInstructionsIds( sendRequest.Instruction, map );
                return sendRequest.ObjectsToReturn;
            }

            SendInstructionProjectToMailClientRequest sendToMailProjectRequest = request as SendInstructionProjectToMailClientRequest;
            if( sendToMailProjectRequest != null ) {
                ReplaceInstructionsIds( sendToMailProjectRequest.Instruction, map );
                return sendToMailProjectRequest.ObjectsToReturn;
            }

            OperInstructionRequest operRequest = request as OperInstructionRequest;
            if( operRequest != null ) {
                ReplaceInstructionsIds( operRequest.DataSetInstr, map );
                return operRequest.ObjectsToReturn;
            }

            NewDocumentOperationRequest newDocOperRequest = request as NewDocumentOperationRequest;
            if( newDocOperRequest != null ) {
                // Only values below -1 are looked up, so -1 itself and non-negative ids are never
                // replaced here.
                if( newDocOperRequest.ObjectID < -1 && map.ContainsKey( newDocOperRequest.ObjectID ) ) {
                    newDocOperRequest.ObjectID = CommonTools.ConvertToLong( map[newDocOperRequest.ObjectID] );
                }
                if( newDocOperRequest.DocID < -1 && map.ContainsKey( newDocOperRequest.DocID ) ) {
                    newDocOperRequest.DocID = CommonTools.ConvertToLong( map[newDocOperRequest.DocID] );
                }
                if( newDocOperRequest.MailID < -1 && map.ContainsKey( newDocOperRequest.MailID ) ) {
                    newDocOperRequest.MailID = CommonTools.ConvertToLong( map[newDocOperRequest.MailID] );
                }
            }

            DeleteCascadeInstructionRequest deleteCascadeInstRequest = request as DeleteCascadeInstructionRequest;
            if( deleteCascadeInstRequest != null ) {
                return deleteCascadeInstRequest.ObjectsToReturn;
            }

            CreateObjectRequest createRequest = request as CreateObjectRequest;
            if( createRequest != null ) {
                ReplaceIdsInMembers( createRequest.Members, map );
                return createRequest.ObjectsToReturn;
            }

            UpdateObjectRequest updateRequest = request as UpdateObjectRequest;
            if( updateRequest != null ) {
                // The mapped key is cast to int, so the new id must fit in an int.
                if( updateRequest.ObjectID < 0 && map.ContainsKey( updateRequest.ObjectID ) ) {
                    updateRequest.ObjectID = (int)map[updateRequest.ObjectID];
                }
                ReplaceIdsInMembers( updateRequest.Members, map );
                return updateRequest.ObjectsToReturn;
            }

            DeleteObjectRequest deleteRequest = request as DeleteObjectRequest;
            if( deleteRequest != null ) {
                // Every part of the compound key is carried into a new key in the original order.
                // Mapped parts are replaced, the rest are kept, and each part is converted to a
                // Guid. This branch has no sign check.
                IList<System.Guid> ids = new List<System.Guid>();
                foreach( object item in deleteRequest.ObjectID.ToArray() ) {
                    CompoundKey key = item.ConvertTo<CompoundKey>();
                    if( map.ContainsKey( key ) ) {
                        ids.Add( map[key].ConvertTo<System.Guid>() );
                    }
                    else {
                        ids.Add( item.ConvertTo<System.Guid>() );
                    }
                }
                deleteRequest.ObjectID = new CompoundKey( ids.ToArray() );
            }

            CreateMany2ManyRequest createM2M = request as CreateMany2ManyRequest;
            if( createM2M != null ) {
                ReplaceIdsInMembers( createM2M.Members, map );
            }

            DeleteMany2ManyRequest deleteM2M = request as DeleteMany2ManyRequest;
            if( deleteM2M != null ) {
                ReplaceIdsInMembers( deleteM2M.Members, map );
            }

            CreateDocumentShortcutRequest addToFolderRequest = request as CreateDocumentShortcutRequest;
            if( addToFolderRequest != null ) {
                // Both ids are converted to long before the lookup because the properties are not
                // compared as longs directly. Only negative ids that are in the map are replaced.
                long docId = CommonUtils.ConvertToLong( addToFolderRequest.DocumentID );
                if( docId < 0 && map.ContainsKey( docId ) ) {
                    addToFolderRequest.DocumentID = CommonUtils.ConvertToLong( map[docId] );
                }
                long folderId = CommonUtils.ConvertToLong( addToFolderRequest.FolderID );
                if( folderId < 0 && map.ContainsKey( folderId ) ) {
                    addToFolderRequest.FolderID = CommonUtils.ConvertToLong( map[folderId] );
                }
            }

            RemoveViewerRequest removeViewerRequest = request as RemoveViewerRequest;
            // The null test is part of the same condition so that ObjectID is read only when the
            // cast succeeded.
            if( removeViewerRequest != null && removeViewerRequest.ObjectID < 0 && map.ContainsKey( removeViewerRequest.ObjectID ) ) {
                removeViewerRequest.ObjectID = CommonUtils.ConvertTo<int>( map[removeViewerRequest.ObjectID] );
            }

            AddViewerRequest addViewerRequest = request as AddViewerRequest;
            if( addViewerRequest != null && addViewerRequest.ObjectID < 0 && map.ContainsKey( addViewerRequest.ObjectID ) ) {
                addViewerRequest.ObjectID = CommonUtils.ConvertTo<int>( map[addViewerRequest.ObjectID] );
            }

            DeleteVersionRequest delVersionRequest = request as DeleteVersionRequest;
            if( delVersionRequest != null ) {
                if( delVersionRequest.VersionID < 0 && map.ContainsKey( delVersionRequest.VersionID ) ) {
                    delVersionRequest.VersionID = CommonUtils.ConvertTo<int>( map[ delVersionRequest.VersionID ] );
                }
                if( delVersionRequest.DocumentID < 0 && map.ContainsKey( delVersionRequest.DocumentID ) ) {
                    delVersionRequest.DocumentID = CommonUtils.ConvertTo<int>( map[ delVersionRequest.DocumentID ] );
                }
            }

            DeleteFileRequest deleteFileRequest = request as DeleteFileRequest;
            if (deleteFileRequest != null) {
                if (deleteFileRequest.FileID < 0 && map.ContainsKey(deleteFileRequest.FileID)) {
                    deleteFileRequest.FileID = CommonUtils.ConvertTo<int>( map[ deleteFileRequest.FileID ] );
                }
                if( deleteFileRequest.DocumentID < 0 && map.ContainsKey( deleteFileRequest.DocumentID ) ) {
                    deleteFileRequest.DocumentID = CommonUtils.ConvertTo<int>( map[ deleteFileRequest.DocumentID ] );
                }
            }

            MoveDocumentToArchiveRequest moveDocToArchiveRequest = request as MoveDocumentToArchiveRequest;
            if (moveDocToArchiveRequest != null) {
                if (moveDocToArchiveRequest.DocumentID < 0 && map.ContainsKey(moveDocToArchiveRequest.DocumentID)) {
                    moveDocToArchiveRequest.DocumentID = CommonUtils.ConvertTo<int>(map[moveDocToArchiveRequest.DocumentID]);
                }
                return moveDocToArchiveRequest.ObjectsToReturn;
            }

            RestoreDocumentFromArchiveRequest restoreDocFromArchiveRequest = request as RestoreDocumentFromArchiveRequest;
            if (restoreDocFromArchiveRequest != null) {
                if (restoreDocFromArchiveRequest.DocumentID < 0 && map.ContainsKey(restoreDocFromArchiveRequest.DocumentID)) {
                    restoreDocFromArchiveRequest.DocumentID = CommonUtils.ConvertTo<int>(map[restoreDocFromArchiveRequest.DocumentID]);
                }
                return restoreDocFromArchiveRequest.ObjectsToReturn;
            }

            MoveDocumentRequest restoreDocRequest = request as MoveDocumentRequest;
            if (restoreDocRequest != null) {
                if (restoreDocRequest.DocumentID < 0 && map.ContainsKey(restoreDocRequest.DocumentID)) {
                    restoreDocRequest.DocumentID = CommonUtils.ConvertTo<int>(map[restoreDocRequest.DocumentID]);
                }
            }

            DeleteDocumentRequest deleteDocRequest = request as DeleteDocumentRequest;
            if (deleteDocRequest != null) {
                if (deleteDocRequest.DocumentID < 0 && map.ContainsKey(deleteDocRequest.DocumentID)) {
                    deleteDocRequest.DocumentID = CommonUtils.ConvertTo<int>(map[deleteDocRequest.DocumentID]);
                }
                return deleteDocRequest.ObjectsToReturn;
            }
            
            SaveOperationToLogRequest saveOperationToLogRequest = request as SaveOperationToLogRequest;
            if( saveOperationToLogRequest != null) {
                // Comparing a null ObjectID with zero gives false, so a request without an id is
                // left unchanged before .Value is read.
                if( saveOperationToLogRequest.ObjectID < 0 && saveOperationToLogRequest.ObjectID.HasValue && map.ContainsKey(saveOperationToLogRequest.ObjectID.Value) ) {
                    saveOperationToLogRequest.ObjectID = CommonUtils.ConvertTo<int>( map[ saveOperationToLogRequest.ObjectID.Value ] );
                }
            }

            UpdateInstructionRequest updInstrRequest = request as UpdateInstructionRequest;
            if( updInstrRequest != null ) {
                ReplaceIdsInMembers( updInstrRequest.Members, map );
            }

            LockObjectRequest lockRequest = request as LockObjectRequest;
            if( lockRequest != null ) {
                return lockRequest.ObjectsToReturn;
            }

            return null;
        }

        /// <summary>
        /// Byte-level entry point. When the content does not deserialize to a known request, the
        /// original bytes are returned untouched. Otherwise ids in the request body are replaced
        /// first and the ObjectsToReturn entries are remapped afterwards. Those entries are the
        /// same objects the request holds, so the changes are part of the serialized result.
        /// </summary>
        private byte[] ReplaceIdsInRequest( byte[] content, Dictionary<CompoundKey, CompoundKey> map ) {
            ObjectDataRequest[] dataRequests;
            var request = ReplaceIdsInRequest( content, map, out dataRequests );
            if( request == null ) {
                return content;
            }
            if( dataRequests != null ) {
                foreach( ObjectDataRequest dataRequest in dataRequests ) {
                    if( map.Keys.Contains( dataRequest.ID ) ) {
                        dataRequest.ID = map[dataRequest.ID];
                    }
                }
            }

            Serializer s = new Serializer();
            return s.Serialize( request );
        }

        /// <summary>
        /// Recursive depth-first pass over the nodes and their children. Each attribute value that
        /// converts to a non-null CompoundKey and is a key of the map is overwritten with the
        /// string form of the mapped key. Other attributes are left as they are.
        /// </summary>
        private void ReplaceIds( XmlNodeList list, Dictionary<CompoundKey, CompoundKey> map ) {
            for( int i = 0; i < list.Count; i++ ) {
                XmlNode node = list[i];
                for( int j = 0; node.Attributes != null && j < node.Attributes.Count; j++ ) {
                    XmlAttribute attribute = node.Attributes[j];
                    CompoundKey attrValue;
                    if( CommonUtils.TryConvertTo( attribute.Value, out attrValue ) && ( attrValue != null ) ) {
                        if( map.ContainsKey( attrValue ) ) {
                            attribute.Value = CommonUtils.ConvertTo<string>( map[attrValue] );
                        }
                    }
                }
                if( node.HasChildNodes ) {
                    ReplaceIds( node.ChildNodes, map );
                }
            }
        }

        /// <summary>
        /// Exact, case-sensitive match against four fixed attribute names.
        /// </summary>
        private bool IsHeaderAttribute( string attributeName ) {
            bool result = ( attributeName == "LocalStatus" )
                          || ( attributeName == "SyncMode" )
                          || ( attributeName == "ServerLastUpdateTime" )
                          || ( attributeName == "EntityName" );
            return result;
        }

        /// <summary>
        /// Reads the current element's attributes into the request objects and may advance the
        /// reader, so the caller's reader position changes. A non-empty objectID must be in Guid
        /// format, or the Guid constructor throws FormatException.
        /// </summary>
        private void ExtractRequestData( XmlReader xmlRequest, IRequestObjects requestObjects ) {
            string id = xmlRequest.GetAttribute( "objectID" );
            if( !string.IsNullOrEmpty( id ) ) {
                requestObjects.ObjectID = (CompoundKey)new Guid( id );
            }
            string objectType = xmlRequest.GetAttribute( "objectType" );
            if( !string.IsNullOrEmpty( objectType ) ) {
                requestObjects.ObjectType = objectType;
                // Object types not listed here only have their ObjectType set. The reader is not
                // moved for them.
                switch( objectType ) {
                    case "VOCABULARY":
                    case "JOURNAL":
                    case "CONSOLIDATEDJOURNAL":
                    case "ARCHIVEJOURNAL":
                    case "ARCHIVECONSOLIDATEDJOURNAL":
                    case "DOCUMENTPROJECTFOLDER":
                    case "DOCUMENTSEARCHFOLDER":
                        requestObjects.ContainerType = "VOCABULARIESLIST";
                        // Reads forward to the first node named like the object type. The next
                        // node with a non-blank name, which skips whitespace and text nodes since
                        // their Name is empty, becomes the AttributeName. If the reader runs out,
                        // nothing more is set.
                        while( xmlRequest.Read() ) {
                            if( xmlRequest.Name == requestObjects.ObjectType ) {
                                while( xmlRequest.Read() ) {
                                    if( !string.IsNullOrWhiteSpace( xmlRequest.Name ) ) {
                                        requestObjects.AttributeName = xmlRequest.Name;
                                        return;
                                    }
                                }
                                return;
                            }
                        }
                        break;
                    case "REGISTEREDDOCUMENT":
                        // The first element after the current position replaces ObjectType, so the
                        // stored type is that element's name rather than REGISTEREDDOCUMENT.
                        while( xmlRequest.Read() ) {
                            if( xmlRequest.NodeType == XmlNodeType.Element ) {
                                requestObjects.ObjectType = xmlRequest.Name;
                                return;
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Only child nodes whose names are entities known to the repository are read. Other nodes,
        /// such as a CONSTRAINTS node, are skipped here.
        /// </summary>
        private void ReadLists( XmlNode listNode, DataSet data, CompoundKey objectID, string objectType ) {
            XmlNodeList childList = listNode.ChildNodes;
            foreach( XmlNode objectNode in childList ) {
                if( _repository.GetEntity( objectNode.Name ) != null ) {
                    ReadObjects( objectNode, objectID, objectType, data );
                }
            }
        }

        /// <summary>
        /// Loads one named list from local storage and merges it into the result. The node must
        /// carry a loadMode attribute; otherwise the indexer returns null and reading Value throws.
        /// </summary>
        private void ReadObjects( XmlNode objectNode, CompoundKey objectID, string objectType, DataSet data ) {
            IConstraint constraint = null;
            string loadMode = objectNode.Attributes["loadMode"].Value;

            // The first sibling named CONSTRAINTS, compared case-insensitively, supplies the
            // filter for the list. Without one the list is loaded unfiltered.
            foreach( XmlNode node in objectNode.ParentNode.ChildNodes ) {
                if( string.Compare( node.Name, "CONSTRAINTS", true ) == 0 ) {
                    constraint = ConstraintLoader.LoadXmlConstraints( node.OuterXml );
                    break;
                }
            }

            string child = objectNode.Name;

            IEntity childEntity = _repository.GetEntity( objectNode.Name );
            // For DOCUMENT-derived entities, once a JOURNAL table with rows is already in the
            // result, the member group name gets the first row's CardID appended. For example,
            // node "X" with CardID 12 becomes "X_12".
            if (childEntity != null && childEntity.IsSuccessorOf("DOCUMENT") && data.Tables.Contains("JOURNAL")) {
                DataTable dt = data.Tables["JOURNAL"];
                if( dt.Rows.Count > 0 ) {
                    string cardID = CommonUtils.ConvertTo<int>( dt.Rows[0]["CardID"] ).ToString();
                    child = objectNode.Name + "_" + cardID;
                }
            }

            if( constraint != null) {
                constraint.SetEntity(childEntity);
            }
            string[] members = LocalDataManagerHelper.GetGroupMembers( child, loadMode, _repository, true );
            var dataSet = _localStorage.GetNamedList( objectID, objectType, objectNode.ParentNode.Name, constraint, members );
            // Only the first returned table is merged, and an empty result adds nothing.
            if( dataSet.Tables.Count > 0 ) {
                data.Merge( dataSet.Tables[0] );
            }
        }

        /// <summary>
        /// Builds the DataSet for one read action. The action node must carry objectID, and its
        /// first child is the header element naming the table and load mode. A load mode of "None",
        /// compared case-insensitively, skips the header fetch and leaves the child-list tracking
        /// null.
        /// </summary>
        private DataSet ParseReadRequest( XmlNode actionNode ) {
            DataSet retVal = new DataSet();
            CompoundKey objectID = CommonUtils.ConvertTo<CompoundKey>( actionNode.Attributes["objectID"].Value );
            XmlNode headerNode = actionNode.FirstChild;
            IList<string> objectChildList = null;
            string table = headerNode.Name;
            string loadMode = headerNode.Attributes["loadMode"].Value;
            IEntity entity;
            string[] members;
            IConstraint headerConstraint;
            if( string.Compare( loadMode, "None", true ) != 0 ) {
                entity = _repository.GetEntity( table );
                members = LocalDataManagerHelper.GetGroupMembers( entity, loadMode, true );
                // Splits the group members into plain columns, which are fetched with the header,
                // and child list names, which are loaded separately below.
                members = FilterMembers( members, entity, out objectChildList );

                headerConstraint = LocalDataManagerHelper.CreateConstraintByKey( table, ConstraintOperations.Equal, objectID,
                                                                                 _repository );
                var headerDataSet = _localStorage.GetObjectList( table, members, headerConstraint, 0, 1 );
                // When the object is not found, the header result is returned directly and no
                // lists are read.
                if( !headerDataSet.Tables.Contains( table ) || ( headerDataSet.Tables[table].Rows.Count == 0 ) ) {
                    return headerDataSet;
                }
                retVal.Merge( headerDataSet );
                // A VERSION read in BODY mode also gets a separate table from ParseVersionBody.
                if( ( string.Compare( table, "VERSION", true ) == 0 ) && ( string.Compare( loadMode, "BODY", true ) == 0 ) ) {
                    DataTable versionBodyTable = ParseVersionBody( objectID );
                    retVal.Tables.Add( versionBodyTable );
                }
            }
            // Each child the request names is read through ReadLists and removed from the pending
            // list. Whatever remains after this loop was not requested explicitly.
            foreach( XmlNode child in headerNode.ChildNodes ) {
                if( objectChildList != null ) {
                    if( objectChildList.Contains( child.Name ) ) {
                        objectChildList.Remove( child.Name );
                    }
                }
                ReadLists( child, retVal, objectID, table );
            }
            if( objectChildList != null ) {
                // Lists left over from the header's members are loaded unfiltered with key members
                // only, so the result at least carries their keys.
                foreach( var list in objectChildList ) {
                    var childefinition = _repository.GetChild( table, list );
                    members = LocalDataManagerHelper.GetGroupMembers( childefinition.Entity, GroupAttributes.Key.ToString(), true );
                    var dataSet = _localStorage.GetNamedList( objectID, table, list, null, members );
                    retVal.Merge( dataSet );
                }
            }
            return retVal;
        }

        /// <summary>
        /// Partitions members by whether the entity defines a child with that name. For example,
        /// {"NAME", "FILES"}, where only FILES is a child, gives lists = ["FILES"] and returns
        /// ["NAME"]. The sequence is enumerated twice, so it must be re-enumerable.
        /// </summary>
        private string[] FilterMembers( IEnumerable<string> members, IEntity entity, out IList<string> lists ) {
            lists = members.Where( member => entity.GetChild( member ) != null ).ToList();
            return members.Where( member => entity.GetChild( member ) == null ).ToArray();
        }
    }
}
