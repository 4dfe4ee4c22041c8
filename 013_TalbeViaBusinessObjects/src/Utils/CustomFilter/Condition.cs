namespace TalbeVia.BusinessObjects.Utils.CustomFilter
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Xml.Serialization;



    /// <summary>
    /// <para xml:lang="ru">
    /// Условие для фильтра
    /// </para>
    /// <para xml:lang="en">
    /// The condition for the filter
    /// </para>
    /// </summary>
    [GeneratedCode("xsd", "2.0.50727.3038")]
    [SerializableAttribute()]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlTypeAttribute(Namespace = "http://schemas.talbevia.ru/ContentServer/Client/Filter/CustomFilterScheme.xsd/2013-02")]
    public class Condition
    {

        private string listNameField;
        private string attributeNameField;
        private Operations operationField;
        private string valueField;
        private Groups groupField;
        /// <summary>
        ///Условие для списка
        /// </summary>
        [XmlAttributeAttribute()]
        public string ListName
        {
            get
            {
                return this.listNameField;
            }
            set
            {
                this.listNameField = value;
            }
        }

        /// <summary>
        ///Атрибут в списке
        /// </summary>
        [XmlAttributeAttribute()]
        public string AttributeName
        {
            get
            {
                return this.attributeNameField;
            }
            set
            {
                this.attributeNameField = value;
            }
        }

        /// <summary>
        ///Операция сравнения
        /// </summary>
        [XmlAttributeAttribute()]
        public Operations Operation
        {
            get
            {
                return this.operationField;
            }
            set
            {
                this.operationField = value;
            }
        }

        /// <summary>
        ///Значение для сравнения
        /// </summary>
        [XmlAttributeAttribute()]
        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }

        /// <summary>
        ///Объединение условий
        /// </summary>
        [XmlAttributeAttribute()]
        public Groups Group
        {
            get
            {
                return this.groupField;
            }
            set
            {
                this.groupField = value;
            }
        }
    }
}
