/*
 * Declares callbacks recording a request's start, error or success, each given the operation type
 * name, optional object ID, data manager and user; errors also carry the exception.
 */
using System;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces;

namespace TalbeVia.Server.Processing
{
    public interface IRequestLogger
    {
        void RegisterRequestStart(string operTypeName, long? objectID, IDataManagerEx dataManagerEx, IUserData user);
        void RegisterRequestError(string operTypeName, long? objectID, Exception ee, IDataManagerEx dataManagerEx, IUserData user);
        void RegisterRequestSuccess(string operTypeName, long? objectID, IDataManagerEx dataManagerEx, IUserData user);
    }
}
