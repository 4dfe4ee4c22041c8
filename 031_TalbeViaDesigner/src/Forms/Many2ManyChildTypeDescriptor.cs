/*
 * Presents a many-to-many child (IMany2ManyChild) as display properties for a property grid. It
 * mirrors the one-to-many descriptor and adds the link entity that joins the two sides. The
 * constructor stores the child once, and each getter reads it when called. Owner and list entity
 * are expandable nested descriptors, the link entity shows only its name, and ToString builds the
 * grid's one-line label.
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
    public class Many2ManyChildTypeDescriptor : DisplayNameTypeDescriptor
    {
        IMany2ManyChild child;

        public Many2ManyChildTypeDescriptor(IMany2ManyChild value)
        {
            this.child = value;
        }

        /// <summary>
        /// Browsable(false) hides this from the grid; it gives calling code the wrapped
        /// IMany2ManyChild.
        /// </summary>
        [Browsable(false)]
        public IMany2ManyChild Child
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
            // This is a fixed label for every instance, which tells this kind apart from the
            // one-to-many descriptor's label.
            get { return "Список объектов (Many2ManyChild)"; }
            set
            {
            }
        }

        [PropertyDisplayName("Агрегация")]
        public string Aggregation
        {
            get
            {
                // Maps the boolean to Russian words: false gives "нет" and true gives "да".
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
            // Each read returns a fresh wrapper that ExpandableObjectConverter lets the grid
            // unfold into nested rows.
            get { return new EntityTypeDescriptor(child.Owner); }
            set
            {
            }
        }

        [PropertyDisplayName("Объекты списка")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public EntityTypeDescriptor ListEntity
        {
            get { return new EntityTypeDescriptor(child.Entity); }
            set
            {
            }
        }

        [PropertyDisplayName("Объект - связка")]
        public string LinkEntity
        {
            // Only the name appears here, as plain text rather than an expandable node. LinkEntity
            // must be non-null when the grid reads this.
            get { return child.LinkEntity.Name; }
            set
            {

            }
        }

        public override string ToString()
        {
            // A blank or whitespace-only caption is replaced by a placeholder: Caption "" with
            // Name "Tags" gives "<Не определено> (Tags)". A null Caption would throw at Trim.
            if (this.child.Caption.Trim() == "")
                return "<Не определено> (" + this.child.Name + ")";
            else
                return this.child.Caption + " (" + this.child.Name + ")";
        }
    } //class Many2ManyChildTypeDescriptor
}//namespace TalbeVia.Designer.Forms
