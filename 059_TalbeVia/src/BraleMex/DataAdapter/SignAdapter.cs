/*
 * Maps file signature rows onto SignInfo, renaming the object, operation type, sign date and
 * signature body columns. Adapters.GetFileSigns uses it on the OBJECTESIGN table.
 */
using System;
using TalbeVia.WebServices.Server.Interfaces;

namespace BraleMex.DataAdapter
{
    public class SignAdapter : CommonAdapter<SignInfo>
    {
        /// <summary>
        /// Конструктор класса
        /// </summary>
        public SignAdapter()
        {
            AddMapping("Object", "ObjectID");
            AddMapping("ObjectTypeDisplayLabel", "ObjectTypeName");
            AddMapping("OperTypeID", "OperationTypeID");
            AddMapping("SignDateTime", "SignDate");
            AddMapping("Sign", "SignBody");
        }
    }
}
