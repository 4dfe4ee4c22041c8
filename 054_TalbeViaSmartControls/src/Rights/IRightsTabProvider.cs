/*
 * Rights tab data: member count, selected member id, disabled state, and whether a member alone
 * holds the right to set rights.
 */
using System;

using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.SmartControls.Rights
{
    public interface IRightsTabProvider
    {
        int MembersCount { get; }

        Guid GetSelectedMemberId();

        bool IsOnlyMemberWithRightToSetRights(Guid currentMember);

        bool IsDisabled { get; }
    }
}
