/*
 * Carries a FilterData value and, in Execute, passes it with the session ID to
 * IDataManager.CreateFilter, returning that call's result.
 */
using System;
using TalbeVia.CommonTypes;
using TalbeVia.Offline.Common;

namespace TalbeVia.Offline.Tools.Requests
{
    public class CreateFilterRequest:IRequest
    {
        private FilterData _filter;

        public FilterData Filter
        {
            get { return _filter; }
            set { _filter = value; }
        }

        public CreateFilterRequest(FilterData filter)
        {
            _filter = filter;
        }

        /// <summary>
        /// Private and empty, so Filter keeps its default value unless it is set afterwards.
        /// </summary>
        private CreateFilterRequest()
        {
        }

        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            return dataManager.CreateFilter(sessionId, _filter);
        }
    }
}
