/*
 * Implements IRequestLogger by passing each start, error and success event, with its arguments
 * unchanged, to the static method of the same name on Request.
 */
using TalbeVia.Server.DataLayer;
using System;

namespace TalbeVia.Server.Processing.BusinessRequest
{
	public class DatabaseRequestLogger : IRequestLogger
	{
		#region IRequestLogger Members

		public void RegisterRequestStart(string operTypeName, long? objectID, IDataManagerEx dataManagerEx, IUserData user)
		{
			Request.RegisterRequestStart(operTypeName, objectID, dataManagerEx, user);
		}

		public void RegisterRequestError(string operTypeName, long? objectID, Exception ee, IDataManagerEx dataManagerEx, IUserData user)
		{
			Request.RegisterRequestError(operTypeName, objectID, ee, dataManagerEx, user);
		}

		public void RegisterRequestSuccess(string operTypeName, long? objectID, IDataManagerEx dataManagerEx, IUserData user)
		{
			Request.RegisterRequestSuccess(operTypeName, objectID, dataManagerEx, user);
		}

		#endregion
	}
}
