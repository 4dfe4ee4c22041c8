/*
 * Enumerable receiver attribute values with membership tests by numeric id, by GUID or by business
 * object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.VisualControls.Interfaces;

namespace TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces
{
    public interface IReceiversList : IEnumerable<AttributeValue>
    {
        bool Contains(long id);
        bool Contains(Guid id);
        bool Contains(IBusinessObject receiver);     
    }
}
