/*
 * Holds a name substring and a field type and, in Execute, passes both with the session ID to
 * IDataManager.FindNamesBySubstring, returning that result.
 */
using System;
using TalbeVia.CommonTypes;
using TalbeVia.Offline.Common;

namespace TalbeVia.Offline.Tools.Requests
{
    public class FindNamesBySubstringRequest : IRequest
    {
        private string _nameSubstring;
        private string _fieldType;

        public string NameSubstring
        {
            get { return _nameSubstring; }
            set { _nameSubstring = value; }
        }

        public string FieldType
        {
            get { return _fieldType; }
            set { _fieldType = value; }
        }

        public FindNamesBySubstringRequest(string nameSubstring, string fieldType)
        {
            _nameSubstring = nameSubstring;
            _fieldType = fieldType;
        }

        private FindNamesBySubstringRequest()
        {
        }

        /// <summary>
        /// Both strings go out exactly as stored, since this class does not trim or check them and
        /// does not reject null or empty values.
        /// </summary>
        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            return dataManager.FindNamesBySubstring(sessionId, _nameSubstring, _fieldType);
        }
    }
}
