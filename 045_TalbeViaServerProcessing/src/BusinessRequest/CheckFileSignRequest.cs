/*
 * Checks whether the stored signature for one file, operation and user is valid, and answers -1 on
 * any failure. Execute loads the matching OBJECTESIGN rows through SimpleDataLoader and hands the
 * first row to CheckSignature. That method requires a "+" sign state and non-empty signature
 * bytes, compares the signer identity reported by the external data subsystem with the row's
 * UserSID, and copies the key identifier into the row. It then writes the file to a temporary path
 * with GetFile so the subsystem can verify the signature against the file content, and removes
 * that file whatever the outcome.
 */
using System;
using System.IO;
using System.Reflection;
using System.Data;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Repository;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.CommonTypes.Streaming;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.Server.Subsystems;
using log4net;
using TalbeVia.DataProvider.Interface;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;

namespace TalbeVia.Server.Processing.BusinessRequest
{
    public class CheckFileSignRequest : ReadRequest
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Used as the Response for every failure this request detects; a check that reaches
        /// verification answers with whatever VerifyFileSign returns instead.
        /// </summary>
        private const int COMMON_ERROR = -1;
        /// <summary>
        /// The three identifiers become equality filters on the signature lookup; fileID also
        /// selects the file that GetFile downloads for verification.
        /// </summary>
        private long fileID;
        private long operID;
        private long userID;

        /// <summary>
        /// No operation type or object id is passed to the base; the memory stream limit is stored
        /// so GetFile can forward it to the GetFileRequest it creates.
        /// </summary>
        public CheckFileSignRequest(IObjectContainer container, IUserData user, long fileID, long operID, long userID, int memoryStreamLimit) : 
            base(container, user, null, null)
		{
            this.fileID = fileID;
            this.operID = operID;
            this.userID = userID;
            MemoryStreamLimit = memoryStreamLimit;
		}

		public override void Execute()
		{
            IServerEntity entity = null;
            IServerRepository repository = Container.DataManager.RepositoryManager.CurrentRepository;
            const string REQUESTED_ENTITY = "OBJECTESIGN";
            entity = repository.GetEntity(REQUESTED_ENTITY);

            ReadQuery query = new ReadQuery(entity, null);

            // Requests the ChildEntity group of the signature entity, plus its default sorting and
            // key columns, with no extra named members.
            AddLoadingAttributes(query,
                                 GroupAttributes.ChildEntity,
                                 null);

            IAttribute objectAttribute = entity.GetAttribute("OBJECT");
            // The three equality constraints are all added to the same query, so only a signature
            // of this file, for this operation, by this user can match.
            AttributeConstraint constraint = new AttributeConstraint(ConstraintOperations.Equal, objectAttribute, fileID);
            query.AddConstraint(constraint);

            IAttribute operationAttribute = entity.GetAttribute("Operation");
            AttributeConstraint constraint2 = new AttributeConstraint(ConstraintOperations.Equal, operationAttribute, operID);
            query.AddConstraint(constraint2);

            IAttribute userAttribute = entity.GetAttribute("UserID");
            AttributeConstraint constraint3 = new AttributeConstraint(ConstraintOperations.Equal, userAttribute, userID);
            query.AddConstraint(constraint3);

            DataSet dataSet = null;
            try
            {
                // Any loading failure is rethrown as a ProcessingException that keeps the original
                // exception as its inner cause.
                dataSet = SimpleDataLoader.GetData(Container.DataManager, query, User).Data;
            }
            catch (Exception ex)
            {
                throw new ProcessingException("Возникли ошибки при получении списка подписей объекта, запрос CheckObjectSignRequest", ex, log);
            }
            // A missing result table and an empty one are both answered with COMMON_ERROR; when
            // several rows match, only the first row is checked.
            if (dataSet.Tables.Contains(REQUESTED_ENTITY))
            {
                if (dataSet.Tables[REQUESTED_ENTITY].Rows.Count == 0)
                {
                    log.InfoFormat("CheckSignature. No signature for file={0}, Operation={1}, user={2}", fileID, operID, userID);
                    Response = COMMON_ERROR;
                }
                else
                    Response = CheckSignature(dataSet.Tables[REQUESTED_ENTITY].Rows[0]);
            }
            else
            {
                Response = COMMON_ERROR;
            }

            return;
        }

        public int CheckSignature(DataRow dr)
        {
            // Each column is tested before it is read, so a result loaded without it yields
            // COMMON_ERROR rather than an exception from the DataRow indexer.
            if (!dr.Table.Columns.Contains("SignState"))
                return COMMON_ERROR;
            object signState = dr["SignState"];
            // Any value other than the string "+", including DBNull, fails the check; before
            // returning, the row's SignState is set to 2 in the loaded table.
            if (!signState.Equals("+"))
            {
                dr.BeginEdit();
                dr["SignState"] = 2;
                dr.EndEdit();
                return COMMON_ERROR;
            }


            if (!dr.Table.Columns.Contains("Sign"))
                return COMMON_ERROR;

            byte[] signBytes = DataSetTools.AsBytes(dr, "Sign");
            // Null and zero-length signature bytes are treated alike as an absent signature and
            // logged with the file id.
            if (signBytes == null || signBytes.Length == 0)
            {
                log.InfoFormat("CheckSignature. File {0} has no signature", fileID);
                return COMMON_ERROR;
            }

            SignInfo signInfo = Container.DataManager.ExternalDataSubsystem.GetSignInfo(signBytes);
            // When the subsystem returns no SignInfo, the signer comparison and the KeyID copy are
            // skipped, but the file content is still verified below.
            if (signInfo != null)
            {
                if (dr.Table.Columns.Contains("UserSID"))
                {
                    var infoUserSid = dr["UserSID"];
                    // A null or DBNull UserSID skips the comparison; otherwise the two strings
                    // must match exactly, with case significant, or the check fails.
                    if (infoUserSid != null && !Convert.IsDBNull(infoUserSid))
                    {
                        if (!String.Equals(signInfo.UserSID, infoUserSid.ToString()))
                        {
                            log.InfoFormat("CheckSignature. Signer of file {0} does not match user {1}", fileID, userID);
                            return COMMON_ERROR;
                        }
                    }
                }
                // The key identifier from the signature is written into the row only when the
                // result has a KeyID column.
                if (dr.Table.Columns.Contains("KeyID"))
                {
                    dr.BeginEdit();
                    dr["KeyID"] = signInfo.KeyID;
                    dr.EndEdit();
                }
            }

            {
                // VerifyFileSign takes a file path, so the content is first written to a temporary
                // file; the finally block deletes it even when the download or the verification
                // throws.
                string tempFilePath = FileUtils.GetTempFileName();
                try
                {
                    GetFile(tempFilePath);

                    return Container.DataManager.ExternalDataSubsystem.VerifyFileSign(tempFilePath, signBytes);
                }
                finally
                {
                    FileUtils.SafeRemoveFile(tempFilePath);
                }
            }

        }

        /// <summary>
        /// Runs a GetFileRequest for fileID as a nested request and copies its response stream into
        /// a new file at filepath, overwriting any existing file.
        /// </summary>
        private void GetFile(string filepath)
        {
            GetFileRequest request = new GetFileRequest(Container,  User, fileID, MemoryStreamLimit);
            // Stream serialization is requested so that the response can be read as a Stream and
            // copied into the file; both streams are disposed by the using blocks.
            request.ResultSerialization = SerializationMode.STREAM;
            request.Execute(this);
			using (Stream stream = (Stream)request.Response)
			{
                Container.DataManager.PerformanceMonitor.CreateTempFile();
                using (FileStream fstream = File.Create(filepath))
                {
                    CommonUtils.CopyStream(stream, fstream);
                }
			}
		}
    }
}
