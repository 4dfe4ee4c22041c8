/*
 * Wraps repository metadata (attributes, entities, linked attributes and reference attributes) in
 * descriptor objects that a property grid can show. Each descriptor holds one repository object
 * from its constructor and exposes chosen fields through properties tagged with
 * PropertyDisplayNameAttribute, while the raw object is hidden with Browsable(false) but still
 * readable from code. Properties that lead to another repository object build a new descriptor on
 * each read and carry ExpandableObjectConverter, so a grid can drill from an attribute into its
 * owner entity and onward. DisplayNamePropertyDescriptor wraps an existing PropertyDescriptor,
 * forwards everything to it and replaces only DisplayName with the attribute's text.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Repository = TalbeVia.Repository;

namespace TalbeVia.Designer.Forms
{
    /// <summary>
    /// Класс описателя реквизита
    /// </summary>
    public class AttributeTypeDescriptor : DisplayNameTypeDescriptor
    {
        /// <summary>
        /// Set once by the constructor and never replaced; every getter below dereferences it
        /// without a check, so the descriptor needs a non-null attribute.
        /// </summary>
        private Repository.IAttribute attr;

        /// <summary>
        /// Browsable(false) keeps the raw repository object out of the grid, while ToolMapper still
        /// reads it through this property to bind controls.
        /// </summary>
        [Browsable(false)]
        public Repository.IAttribute Attribute
        {
            get
            {
                return attr;
            }
        }

        /// <summary>
        /// A new EntityTypeDescriptor is built on every read, so two reads return different wrapper
        /// instances over the same owner; the converter lets the grid expand it in place.
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [PropertyDisplayName("Объект-владелец")]
        public EntityTypeDescriptor Owner
        {
            // The empty setter accepts and discards any value, so an edit made in the grid leaves
            // the repository attribute unchanged.
            set { }
            get { return new EntityTypeDescriptor(this.attr.Owner); }
        }

        [PropertyDisplayName("Отображаемое имя")]
        public string Caption
        {
            set { }
            get { return this.attr.Caption; }
        }

        [PropertyDisplayName("Логическое имя")]
        public string Name
        {
            set { }
            get { return this.attr.Name; }
        }

        [PropertyDisplayName("Имя типа")]
        public string Type
        {
            set { }
            // The attribute's type as text; ToolMapper upper-cases this string and looks it up in
            // its control table, so its wording decides which control is chosen.
            get { return this.attr.Type.ToString(); }
        }

        [PropertyDisplayName("Длина строки")]
        public int Length
        {
            set { }
            get { return this.attr.Length; }
        }

        public override string ToString()
        {
            // A caption that is blank after trimming is replaced by a placeholder: Caption
            // "Amount" with Name "AMOUNT" gives "Amount (AMOUNT)", Caption "  " gives the
            // placeholder followed by " (AMOUNT)". A null caption makes Trim throw.
            if (this.attr.Caption.Trim() != "")
                return this.attr.Caption + " (" + this.attr.Name + ")";
            else
                return "<Не определено> (" + this.attr.Name + ")";
        }

        public AttributeTypeDescriptor(Repository.IAttribute value)
        {
            this.attr = value;
        }
    }

    /// <summary>
    /// Класс описателя сущности
    /// </summary>
    public class EntityTypeDescriptor : DisplayNameTypeDescriptor
    {
        /// <summary>
        /// Held for the descriptor's lifetime; all display properties read through it on each
        /// access, so they reflect the entity's current values.
        /// </summary>
        private Repository.IEntity entity;

        [Browsable(false)]
        public Repository.IEntity Entity
        {
            get
            {
                return this.entity;
            }
        }

        [PropertyDisplayName("Отображаемое имя")]
        public string Caption
        {
            set { }
            get { return this.entity.Caption; }
        }

        [PropertyDisplayName("Логическое имя")]
        public string Name
        {
            set { }
            get { return this.entity.Name; }
        }

        [PropertyDisplayName("Имя типа")]
        public string Type
        {
            set { }
            // Unlike the attribute descriptor, the entity's Type is already text and is passed
            // through unchanged.
            get { return this.entity.Type; }
        }

        public override string ToString()
        {
            // Same caption-or-placeholder rule as AttributeTypeDescriptor.ToString, applied to the
            // entity.
            if (this.entity.Caption.Trim() != "")
                return this.entity.Caption + " (" + this.entity.Name + ")";
            else
                return "<Не определено> (" + this.entity.Name + ")";
        }

        /// <summary>
        /// Конструктор для создания описателя сущности
        /// </summary>
        /// <param name="value"></param>
        public EntityTypeDescriptor(Repository.IEntity value)
        {
            // No null check; a null entity only fails later, when a property or ToString is read.
            this.entity = value;
        }
    }

    /// <summary>
    /// Класс описателя связанного реквизита
    /// </summary>
    public class LinkedAttributeTypeDescriptor : DisplayNameTypeDescriptor
    {
        /// <summary>
        /// The wrapped linked attribute; this class does not override ToString, so its text in the
        /// grid comes from the base class.
        /// </summary>
        private Repository.ILinkedAttribute attr;

        [Browsable(false)]
        public Repository.ILinkedAttribute LinkedAttribute
        {
            get
            {
                return this.attr;
            }
        }

        [PropertyDisplayName("Отображаемое имя")]
        public string Caption
        {
            set { }
            get { return this.attr.Caption; }
        }

        [PropertyDisplayName("Логическое имя")]
        public string Name
        {
            set { }
            get { return this.attr.Name; }
        }

        [PropertyDisplayName("Имя типа")]
        public string Type
        {
            set { }
            // A fixed label instead of a value read from the repository object, so every linked
            // attribute shows the same type text.
            get { return "Связанный реквизит (LinkedAttribute)"; }
        }

        [TypeConverter(typeof(ExpandableObjectConverter))]
        [PropertyDisplayName("Реквизит источника")]
        public AttributeTypeDescriptor SourceAttribute
        {
            set { }
            // Wraps the attribute the linked value comes from, letting the grid expand into its
            // own owner, caption and type.
            get { return new AttributeTypeDescriptor(this.attr.SourceAttribute); }
        }

        [TypeConverter(typeof(ExpandableObjectConverter))]
        [PropertyDisplayName("Объект-владелец")]
        public EntityTypeDescriptor Owner
        {
            set { }
            get { return new EntityTypeDescriptor(this.attr.Owner); }
        }

        [PropertyDisplayName("Ссылочный реквизит")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public ReferenceAttributeTypeDescriptor SourceReference
        {
            set { }
            // ToolMapper reaches the target entity of a linked attribute through this property's
            // ReferenceAttribute.Entity to pick a control.
            get { return new ReferenceAttributeTypeDescriptor(this.attr.SourceReference); }
        }

        public LinkedAttributeTypeDescriptor(Repository.ILinkedAttribute value)
        {
            this.attr = value;
        }   

    }

    /// <summary>
    /// Класс описателя ссылочного реквизита
    /// </summary>
    public class ReferenceAttributeTypeDescriptor : DisplayNameTypeDescriptor
    {
        /// <summary>
        /// The wrapped reference attribute; ToolMapper reads it through ReferenceAttribute when
        /// binding a control for a child node.
        /// </summary>
        private Repository.IReferenceAttribute attr;

        [Browsable(false)]
        public Repository.IReferenceAttribute ReferenceAttribute
        {
            get
            {
                return this.attr;
            }
        }

        [PropertyDisplayName("Отображаемое имя")]
        public string Caption
        {
            set { }
            get { return this.attr.Caption; }
        }

        [PropertyDisplayName("Логическое имя")]
        public string Name
        {
            set { }
            get { return this.attr.Name; }
        }

        [PropertyDisplayName("Имя типа")]
        public string Type
        {
            set { }
            // A fixed label, like the linked-attribute descriptor, rather than a value taken from
            // the attribute.
            get { return "Ссылочный реквизит (ReferenceAttribute)"; }
        }

        [PropertyDisplayName("Объект-владелец")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public EntityTypeDescriptor Owner
        {
            set { }
            get { return new EntityTypeDescriptor(this.attr.Owner); }
        }

        [TypeConverter(typeof(ExpandableObjectConverter))]
        [PropertyDisplayName("Связанный объект")]
        public EntityTypeDescriptor SourceEntity
        {
            set { }
            // Wraps attr.Entity, the entity the reference points to, which differs from Owner, the
            // entity that declares the attribute.
            get { return new EntityTypeDescriptor(this.attr.Entity); }
        }

        public override string ToString()
        {
            if (this.attr.Caption.Trim() != "")
                return this.attr.Caption + " (" + this.attr.Name + ")";
            else
                return "<Не определено> (" + this.attr.Name + ")";
        }

        public ReferenceAttributeTypeDescriptor(Repository.IReferenceAttribute value)
        {
            this.attr = value;
        }
    }

    /// <summary>
    /// Атрибут отображаемого имени свойства
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class PropertyDisplayNameAttribute : Attribute
    {
        /// <summary>
        /// Only readable through ToString, which DisplayNamePropertyDescriptor calls to get the
        /// grid label.
        /// </summary>
        private string Value;

        public PropertyDisplayNameAttribute(string value)
        {
            Value = value;
        }

        public override string ToString()
        {
            return Value;
        }

    }

    /// <summary>
    /// Динамическое описание для свойства
    /// </summary>
    public class DisplayNamePropertyDescriptor : PropertyDescriptor
    {
        private PropertyDescriptor PropDesc;

        /// <summary>
        /// Passing propDesc to the base copies its name and attributes, so the
        /// PropertyDisplayNameAttribute lookup below finds the tags on the original property.
        /// </summary>
        public DisplayNamePropertyDescriptor(PropertyDescriptor propDesc) : base(propDesc)
        {
            this.PropDesc = propDesc;
        }

        /// <summary>
        /// Подключение атрибута PropertyDisplayNameAttribute
        /// </summary>
        public override string DisplayName
        {
            get
            {
                // When the property has no PropertyDisplayNameAttribute the cast gives null and
                // the plain property name is shown; a property tagged "Логическое имя" shows that
                // text instead of "Name".
                PropertyDisplayNameAttribute a = PropDesc.Attributes[typeof(PropertyDisplayNameAttribute)] as PropertyDisplayNameAttribute;
                if(a != null) 
                    return a.ToString();
                return PropDesc.Name;
            }
        }
        /// <summary>
        /// This and the remaining members forward unchanged to the wrapped descriptor, so value
        /// access still runs the original getters and setters.
        /// </summary>
        public override Type ComponentType
        {
            get
            {
                return PropDesc.ComponentType;
            }
        }
        public override bool IsReadOnly
        {
            get
            {
                return PropDesc.IsReadOnly;
            }
        }
        public override Type PropertyType
        {
            get
            {
                return PropDesc.PropertyType;
            }
        }
        public override bool CanResetValue(Object Component)
        {
            return PropDesc.CanResetValue(Component);
        }
        public override Object GetValue(Object component)
        {
            return PropDesc.GetValue(component);
        }
        public override void ResetValue(Object component)
        {
            PropDesc.ResetValue(component);
        }
        public override void SetValue(Object component, Object value)
        {
            // Writes go to the original setter; for the descriptor classes above those setters are
            // empty, so the assigned value is dropped.
            PropDesc.SetValue(component, value);
        }
        public override bool ShouldSerializeValue(Object component)
        {
            return PropDesc.ShouldSerializeValue(component);
        }
    }
}
