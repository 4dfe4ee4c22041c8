/*
 * Presents a one-to-many child (IChild) as display properties for a property grid. The constructor
 * stores the child once, and every getter reads from it when called, so the shown values follow
 * later changes to the child. Owner and list entity appear as nested, expandable descriptors, and
 * ToString gives the one-line label for the whole object.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

using TalbeVia.Repository;
using TalbeVia.Repository.SchemaComponentModel;
using TalbeVia.Common.Interfaces;

using TalbeVia.Designer.Forms;
using TalbeVia.Designer.DataLayer;

namespace TalbeVia.Designer.Forms
{
    public class ChildTypeDescriptor : DisplayNameTypeDescriptor
    {
        IChild child;

        public ChildTypeDescriptor(IChild value)
        {
            this.child = value;
        }

        /// <summary>
        /// Browsable(false) hides this from the grid; it lets calling code reach the wrapped
        /// IChild.
        /// </summary>
        [Browsable(false)]
        public IChild Child
        {
            get { return child; }
        }

        [PropertyDisplayName("Отображаемое имя")]
        public string Caption
        {
            get { return child.Caption; }
            set
            {
            }
        }

        [PropertyDisplayName("Логическое имя")]
        public string Name
        {
            get { return child.Name; }
            set
            {
            }
        }

        [PropertyDisplayName("Имя типа")]
        public string Type
        {
            // This is a fixed label, the same for every instance, and is not read from the child.
            get { return "Список объектов (One2ManyChild)"; }
            set
            {
            }
        }

        [PropertyDisplayName("Агрегация")]
        public string Aggregation
        {
            get
            {
                // Turns the boolean into Russian words for display: false gives "нет" and true
                // gives "да".
                if (!child.Aggregation)
                    return "нет";
                else
                    return "да";
            }
            set
            {
            }
        }

        [PropertyDisplayName("Объект-владелец")]
        [TypeConverter(typeof(ExpandableObjectConverter))]  
        public EntityTypeDescriptor Owner
        {
            // Each read builds a new wrapper, and ExpandableObjectConverter lets the grid unfold
            // it into the owner's own properties.
            get { return new EntityTypeDescriptor(child.Owner); }
            set
            {
            }
        }

        [TypeConverter(typeof(ExpandableObjectConverter))]
        [PropertyDisplayName("Объекты списка")]
        public EntityTypeDescriptor ListEntity
        {
            get { return new EntityTypeDescriptor(child.Entity); }
            set
            {
            }
        }

        public override string ToString()
        {
            // A whitespace-only caption counts as blank: Caption "  " with Name "Order" yields
            // "<Не определено> (Order)". Caption must not be null, because Trim is called on it.
            if (this.child.Caption.Trim() == "")
                return "<Не определено> (" + this.child.Name + ")";
            else
                return this.child.Caption + " (" + this.child.Name + ")";
        }

    } //class ChildTypeDescriptor
}//namespace TalbeVia.Designer.Forms
