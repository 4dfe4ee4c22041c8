/*
 * Report message that can be accepted, repeated alone or with its chain, or redirected as a new
 * instruction or notification project; it carries an execution date and a settable
 * confirm-or-refuse result.
 */
using System;
using TalbeVia.CommonTypes;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Repository;
using TalbeVia.VisualControls.Interfaces;
using TalbeVia.Common.Client.ApiInterfaces;

namespace TalbeVia.BusinessObjects.Interfaces
{
    public interface IReport : IMessage
    {
        bool Accept();
        IProject<IInstruction> Repeat();
        IProject<IInstruction> RepeatChain();
        IProject<IInstruction> RedirectAsInstruction(IIdentifiableBusinessObject instructionType);
        IProject<INotification> RedirectAsNotification(IIdentifiableBusinessObject instructionType);
        DateTime ExecutionDate { get; }
        ReportResult Result { get; set; }
    }
}
