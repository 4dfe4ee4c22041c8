/*
 * Checks an electronic signature stored in a DataRow and writes the outcome back into that row's
 * columns. CheckSignatureBasic runs its checks in order: the security system is on, the SignState
 * flag, then the Sign bytes. It then asks the security client for SignInfo and copies the user,
 * key, certificate and time from it into the row. When the signer's SID differs from the row's
 * PhysicalUserSID and the setting allows it, SetPhysicalUser re-points the row to the signer via
 * GetUserBySID, which picks the SID-history entry in force at signing time.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TalbeVia.Security.Client;
using TalbeVia.Security.Client.Interfaces;
using System.Data;

using log4net;
using System.Reflection;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.BusinessObjects.Interfaces;

using TalbeVia.GuiBase;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.Repository;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Connection.Interfaces;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.BusinessObjects
{


	public static class SignCheckHelper
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Read once when the class is first used, with true passed as the default; it decides
		/// whether a SID mismatch re-points the row to the signer or is reported as an error.
		/// </summary>
		private static readonly bool _enableOtherUserSid = TalbeVia.Common.Interfaces.CommonTypes.Utils.AppSettingsHelper.GetAppSettingsBool("EnableOtherUserSID", true);

		/// <summary>
		/// Result codes written to the CheckSign column; SignNotChecked (0) is used only when the
		/// Sign column or its bytes are absent.
		/// </summary>
		public const int SignCorrect = 1;
		public const int SignIncorrect = 2;
		public const int SignCheckError = 3;
		private const int SignNotChecked = 0;

		/// <summary>
		/// Returns true only when no error was collected; failures write a code to CheckSign and
		/// the joined messages to CheckSignDetails. With initializedSecurityRequired true and an
		/// uninitialized context, GetSignInfo is skipped, signInfo stays null and the result is
		/// false.
		/// </summary>
		public static bool CheckSignatureBasic(DataRow dr, bool initializedSecurityRequired)
		{
			dr.BeginEdit();
			try
			{
				if (!SecurityContext.Current.Enabled)
				{
					log.Warn("CheckSignatureBasic, система безопасности выключена");
					dr["CheckSign"] = SignCheckError;
					dr["CheckSignDetails"] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "SSDisabled");
					return false;
				}

				if (!dr.Table.Columns.Contains("SignState"))
				{
					log.Error("CheckSignatureBasic, информация о флаге подписи отсутствует");
					dr["CheckSign"] = SignIncorrect;
					dr["CheckSignDetails"] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "SSWrongFlag");
					return false;
				}

				var errors = new List<string>();
				var sign_state = dr["SignState"];
				// Uses object.Equals, so a DBNull or other non-string value never matches "+". A
				// wrong flag does not return early; its message is kept and later checks still
				// run, so the details list every problem found.
				if (!sign_state.Equals("+"))
				{
					log.Warn("CheckSignatureBasic, флаг подписи указывает, что она неверна");
					dr["CheckSign"] = SignIncorrect;
					errors.Add(TalbeViaResourceManager.Instance.GetString("FormsGroup", "SSWrongFlagState"));
				}

				if (!dr.Table.Columns.Contains("Sign"))
				{
					log.Error("CheckSignatureBasic, поле с подписью отсутствует");
					dr["CheckSign"] = SignNotChecked;
					dr["CheckSignDetails"] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "SSWrongSign");
					return false;
				}

				var signObj = dr["Sign"];
				if (signObj == null || signObj == DBNull.Value)
				{
					log.Error("CheckSignatureBasic, подпись отсутствует");
					dr["CheckSign"] = SignNotChecked;
					dr["CheckSignDetails"] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "SSWrongSign");
					return false;
				}

				// Null and DBNull were ruled out above, but an empty array can still arrive and is
				// rejected next.
				var sign = CommonUtils.ConvertTo<byte[]>(signObj);

				if (sign.Length == 0)
				{
					log.Error("CheckSignatureBasic, подпись отсутствует");
					dr["CheckSign"] = SignNotChecked;
					dr["CheckSignDetails"] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "SSWrongSign");
					return false;
				}

				SignInfo signInfo = null;
				// Only SecurityClientException is caught and its message kept; other exceptions
				// pass up through both finally blocks.
				if (!initializedSecurityRequired || SecurityContext.Current.Initialized)
				{
					try
					{
						signInfo = ((ISecurityClient)SecurityContext.Current).GetSignInfo(sign, true);
					}
					catch (SecurityClientException ex)
					{
						log.Error("CheckSignatureBasic: ", ex);
						errors.Add(ex.Message);
					}
				}
				try
				{
					dr["CheckSign"] = SignCheckError;

					if (signInfo == null)
					{
						log.Warn("CheckSignatureBasic, не удалось получить полную информацию о подписи");
						errors.Add(TalbeViaResourceManager.Instance.GetString("FormsGroup", "SSChechSignError"));
					}
					else
					{
						if (!dr.Table.Columns.Contains("PhysicalUserSID"))
						{
							log.Error("CheckSignatureBasic, идентификатор пользователя не найден в данных");
							dr["CheckSign"] = SignCheckError;
							errors.Add(TalbeViaResourceManager.Instance.GetString("FormsGroup", "SSUserIDError"));
						}
						else
						{
							var userSID = dr["PhysicalUserSID"];
							// DBNull.ToString() gives an empty string, so a DBNull value differs
							// from any non-empty SID and takes the mismatch branch.
							if (userSID == null ||
								signInfo.UserSID != userSID.ToString())
							{
								if (_enableOtherUserSid)
								{
									log.WarnFormat("CheckSignatureBasic, SID в подписи `{0}`, в базе `{1}`. Заменяем.", signInfo.UserSID, userSID);
									// The signature's timestamp is passed so the SID history is
									// read as it stood when the document was signed.
									if (!SetPhysicalUser(dr, signInfo.UserSID, signInfo.Timestamp))
									{
										log.ErrorFormat("CheckSignatureBasic, не найден пользователь с SID `{0}`", signInfo.UserSID);
										dr["CheckSign"] = SignCheckError;
										errors.Add(TalbeViaResourceManager.Instance.GetString("FormsGroup", "SSWrongUserID"));
									}
								}
								else
								{
									log.ErrorFormat("CheckSignatureBasic, некорректный идентификатор пользователя [{0}] ожидался [{1}]",
										signInfo.UserSID, userSID);
									dr["CheckSign"] = SignCheckError;
									errors.Add(TalbeViaResourceManager.Instance.GetString("FormsGroup", "SSWrongUserID"));
								}
							}
						}

						if (!dr.Table.Columns.Contains("KeyID"))
						{
							log.Warn("CheckSignatureBasic, информация об идентификаторе ключа подписи отсутствует");
							dr["CheckSign"] = SignCheckError;
							errors.Add(TalbeViaResourceManager.Instance.GetString("FormsGroup", "SSKeyIDError"));
						}
						else
						{
							dr["KeyID"] = signInfo.KeyID;
						}
						if (signInfo.Certificate == null)
						{
							dr["Certificate"] = null;
							dr["CertificateIssuer"] = null;
							dr["CertificateNumber"] = null;
						}
						else
						{
							dr["Certificate"] = signInfo.Certificate.RawData;
							dr["CertificateIssuer"] = signInfo.Certificate.GetIssuerName();
							dr["CertificateNumber"] = signInfo.Certificate.SerialNumber;
						}
						dr["SignDate"] = signInfo.Timestamp;
					}
					// CheckSignDetails is written only on failure; on success the method returns
					// true further down.
					if (errors.Count > 0)
					{
						dr["CheckSignDetails"] = StringUtils.Join(errors);
						return false;
					}
				}
				finally
				{
					// Runs on every exit from the inner block, including the early return and
					// exceptions, so the SignInfo is always disposed once obtained.
					if (signInfo != null)
					{
						((IDisposable)signInfo).Dispose();
					}
				}
				return true;
			}
			finally
			{
				// Pairs with BeginEdit at the top on every path, including each early return.
				dr.EndEdit();
			}
		}

		/// <summary>
		/// UserSID is written before the lookup, so even when false is returned the row already
		/// holds the signer's SID. On success the OBJECTESIGN reference PhysicalUserID is set to
		/// the user's ID and the user's attributes are imported into the row through that
		/// reference.
		/// </summary>
		private static bool SetPhysicalUser(DataRow dr, string sid, DateTime signTime)
		{
			TalbeVia.Common.Interfaces.CommonTypes.Utils.DataSetTools.Set(dr, "UserSID", sid);

			var ctx = SessionContext.CurrentContext;
			var user = GetUserBySID(sid, signTime, ctx);

			if (user == null || user.State == ObjectState.Deleted)
				return false;

			var entity = ctx.RepositoryManager.GetEntity("OBJECTESIGN");
			var physicalUserIdAttribute = entity.GetReference("PhysicalUserID");

			TalbeVia.Common.Interfaces.CommonTypes.Utils.DataSetTools.Set(dr, physicalUserIdAttribute.Name, user.ID);
			DataSetUtils.ImportReference(dr, user.Attributes, physicalUserIdAttribute);
			return true;
		}

		/// <summary>
		/// Scans every USERSIDHISTORY row and keeps the one with this SID whose ChangeDateTime is
		/// latest but not after signTime. Example: entries at 10:00 and 12:00, signature at 11:00,
		/// selects the 10:00 entry. If all entries are later than signTime, null is returned.
		/// Because the test is strictly greater, the first row scanned wins a tie, and an entry
		/// dated DateTime.MinValue is never chosen.
		/// </summary>
		public static IIdentifiableBusinessObject GetUserBySID(string sid, DateTime signTime, ISessionContext context)
		{
			log.DebugFormat("GetUserBySID: sid {0}, signTime {1:o}", sid, signTime);
			var sidHistories = context.DataSource.GetObjectsList("USERSIDHISTORY", -1, -1, GroupAttributes.Enlisted, null, null, null);
			DataRow latestSidEntry = null;
			var latestSidTime = DateTime.MinValue;
			foreach (DataRow dr in sidHistories.Tables[0].Rows)
			{
				if ((string)dr["SID"] == sid)
				{
					var sidChangeTime = (DateTime)dr["ChangeDateTime"];
					if (sidChangeTime > latestSidTime && sidChangeTime <= signTime)
					{
						latestSidTime = sidChangeTime;
						latestSidEntry = dr;
					}
				}
			}

			if (latestSidEntry == null)
			{
				log.WarnFormat("GetUserBySID: not found; sid {0}, signTime {1:o}", sid, signTime);
				return null;
			}

			var vocabularies = context.ObjectManager.Vocabularies;
			// The user is loaded by the USER id of the selected history row through the USERS
			// vocabulary; a null result is logged and returned to the caller.
			var user = (IIdentifiableBusinessObject)vocabularies["USERS"].ForceGet(
				TalbeVia.Common.Interfaces.CommonTypes.Utils.DataSetTools.AsLong(latestSidEntry, "USER"),
				GroupAttributes.Attributes);

			if (user == null)
				log.WarnFormat("GetUserBySID: null; sid {0}, signTime {1:o}", sid, signTime);
			return user;
		}
	}
}
