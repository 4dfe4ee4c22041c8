/*
 * Extension overloads for IValuesConverter that leave out the custom filter and forward each call
 * to the matching interface method with a null filter.
 */
using System;
using System.Collections.Generic;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;

namespace TalbeVia.VisualControls.Interfaces.TypeConverters
{
    public static class ValuesConverterExtensions
    {
        public static List<AttributeValue> FromObjectList(this IValuesConverter converter, IObjectList list, string infoField)
        {
            return converter.FromObjectList(list, null, infoField);
        }

        public static void FromObjectListAsync(this IValuesConverter converter, IObjectList list, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState)
        {
            // The callback and state pass through unchanged, so completion is reported the same
            // way as through the full overload.
            converter.FromObjectListAsync(list, null, asyncCallback, asyncState);
        }
    }
}
