/*
 * Extends the input box with a read-only Values string, a typed SetValue, and a refill from a
 * ReceiverCollection.
 */
using System;
using TalbeVia.BusinessObjects;

namespace TalbeVia.SmartControls.Interfaces
{
    public interface ILDMultipleAdvancedInputBox:ILDAdvancedInputBox
    {
        
        String Values { get; }
        void SetValue(String value, String type);
        void DisableEventSetMenu();
        void UpdateValues(ReceiverCollection receiverCollection);
        void SelectValues();
    }
}
