/*
 * A request contract that also carries the caller's last known update time.
 */
using System;
using TalbeVia.Offline.Common;

namespace TalbeVia.Offline.Tools.Requests
{
    public interface ICheckedRequest : IRequest
    {
        DateTime LastUpdateTime { get; set; }
    }
}
