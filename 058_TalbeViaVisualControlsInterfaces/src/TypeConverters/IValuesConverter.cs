/*
 * Converts object lists into attribute values either synchronously or through an async callback
 * with state, and also reports list members, parses advanced text and tells whether the view is a
 * tree.
 */
using System;
using System.Collections.Generic;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;

namespace TalbeVia.VisualControls.Interfaces.TypeConverters
{
    public interface IValuesConverter
    {
        ValueMembersInfo GetListMembers(IObjectList list, string infoField);
        List<AttributeValue> FromObjectList(IObjectList list, ICustomFilter customFilter, string infoField);
        void FromObjectListAsync(IObjectList list, ICustomFilter customFilter, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState);
        string ParseAdvancedText(string advancedText);
        bool IsTreeView();
    }
}
