/*
 * Maps instruction list rows onto InstructionListItem, renaming the ID and the priority columns.
 * ERCID is filled from the DocumentID column, and a zero is cleared before it is set.
 */
using System;
using TalbeVia.WebServices.Server.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using System.Reflection;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Web.BusinessLogic.Instructions;

namespace BraleMex.DataAdapter
{
    public class InstructionListItemAdapter : CommonAdapter<InstructionListItem>
    {
        public InstructionListItemAdapter()
        {
            AddMapping("ID", "InstructionID");
            AddMapping("INSTRUCTIONPRIORITY", "PriorityID");
            AddMapping("Priority", "PriorityName");

            // The existing ERCID mapping is switched off first, so ERCID is filled from the
            // DocumentID column registered next.
            DisableMapping("ERCID");
            AddMapping("DocumentID", "ERCID");
        }

        protected override void PropertySetPostProcessing(InstructionListItem obj, PropertyInfo propertyInfo, object propertyValue)
        {
            // В данном месте требуется убрать значение 0
            // в ключевом поле ERC, поскольку его использование в запросе привело бы к 
            // ошибке.
            if (propertyInfo.Name == "ERCID")
                if (0.Equals(propertyValue))
                    propertyValue = null;
            // The base call gets the replaced null. Only a boxed int 0 matches, so a long 0 or a
            // null passes through unchanged.
            base.PropertySetPostProcessing(obj, propertyInfo, propertyValue);
        }
    }
}
