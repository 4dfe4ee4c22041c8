/*
 * Fills DocOperationInfo objects from rows: the constructor renames data columns to property
 * names, and the override turns the State column's integer code into the interface-side
 * DocOperationState enum by matching member names.
 */
using System;
using System.Reflection;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using BraleMex.DataAdapter;
using TalbeVia.WebServices.Server.Interfaces;

// ReSharper disable CheckNamespace
namespace BraleMex.DataAdapter
// ReSharper restore CheckNamespace
{
    public class DocOperationAdapter : CommonAdapter<DocOperationInfo>
    {

        public DocOperationAdapter()
        {
            AddMapping("ID", "OperationID");
            AddMapping("DocID", "DocumentID");
            AddMapping("OperTypeID", "OperationTypeID");
            AddMapping("Visor", "UserID");
            AddMapping("VisorName", "UserName");
            AddMapping("State", "State");
            AddMapping("OrdNum", "Order");
        }

        private const string PropertyState = "State";

        protected override bool ConvertDataValue(DocOperationInfo obj, PropertyInfo destinationProperty, ref object propertyValue)
        {
            if (destinationProperty.Name == PropertyState)
            {
                // The code is cast to the CommonTypes enum and its name is parsed into the
                // interface enum. An undefined code yields a digit string, which Enum.TryParse
                // still accepts, so the throw fires only for a name the interface enum lacks.
                var state = (TalbeVia.CommonTypes.DocOperationState)CommonUtils.ConvertTo<int>(propertyValue);
                TalbeVia.WebServices.Server.Interfaces.DocOperationState result;
                if (!Enum.TryParse(state.ToString(), true, out result))
                    throw new Exception(string.Format("Неизвестное значение перечисления DocOperationState: {0}", state));

                propertyValue = result;
            }

            return base.ConvertDataValue(obj, destinationProperty, ref propertyValue);
        }
    }
}
