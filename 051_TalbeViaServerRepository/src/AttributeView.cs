using System;
using System.Collections.Generic;
using TalbeVia.Repository;

namespace TalbeVia.Server.Repository
{
    using Interfaces;

    /// <summary>
    /// Серверный атрибут, видимый через оверлей: подпись, порядок вывода, видимость и непустые
    /// роли берутся из оверлея, всё остальное - из исходного атрибута.
    /// </summary>
    internal sealed class AttributeView : IServerAttribute
    {
        internal AttributeView(IServerAttribute attribute, AttributeOverlay overlay)
        {
            Update(attribute, overlay);
        }

        internal void Update(IServerAttribute attribute, AttributeOverlay overlay)
        {
            if (overlay == null) throw new ArgumentNullException("overlay");
            Attribute = attribute;
            Overlay = overlay;
        }

        public IServerAttribute Attribute { get; private set; }

        internal AttributeOverlay Overlay { get; private set; }

        public override string ToString()
        {
            return Attribute.ToString();
        }

        #region IServerAttribute

        public IServerEntity Owner
        {
            get { return Attribute.Owner; }
        }

        IEntity IMember.Owner
        {
            get { return Attribute.Owner; }
        }

        public IJoin Join
        {
            get { return Attribute.Join; }
        }

        public string SQLFormatString
        {
            get { return Attribute.SQLFormatString; }
        }

        public string ExprForCreation
        {
            get { return Attribute.ExprForCreation; }
        }

        public string ExprForUpdate
        {
            get { return Attribute.ExprForUpdate; }
        }

        public string ParentFieldName
        {
            get { return Attribute.ParentFieldName; }
        }

        public bool IsAutoIncrement
        {
            get { return Attribute.IsAutoIncrement; }
        }

        public DataTypes PhysicalType
        {
            get { return Attribute.PhysicalType; }
        }

        public string CalculatedExpression
        {
            get { return Attribute.CalculatedExpression; }
        }

        #endregion

        #region IAttribute

        public bool Calculated
        {
            get { return Attribute.Calculated; }
        }

        public string Column
        {
            get { return Attribute.Column; }
        }

        public bool DatabasePrimaryKey
        {
            get { return Attribute.DatabasePrimaryKey; }
        }

        public int DefaultWidth
        {
            get { return Attribute.DefaultWidth; }
        }

        public IDictionary<int, EnumValue> EnumValues
        {
            get { return Attribute.EnumValues; }
        }

        public void FindVisibleIndexes(string name)
        {
            Attribute.FindVisibleIndexes(name);
        }

        public string FormatString
        {
            get { return Attribute.FormatString; }
        }

        public int KeyNumber
        {
            get { return Attribute.KeyNumber; }
        }

        public int Length
        {
            get { return Attribute.Length; }
        }

        public bool ModelPrimaryKey
        {
            get { return Attribute.ModelPrimaryKey; }
        }

        /// <summary>
        /// Пустая роль оверлея оставляет роль атрибута, так что создание и изменение переопределяются
        /// независимо.
        /// </summary>
        public AttributeRole RoleForAttribute
        {
            get
            {
                string create = string.IsNullOrEmpty(Overlay.CreateRole) ? Attribute.RoleForAttribute.createRoleToString : Overlay.CreateRole;
                string update = string.IsNullOrEmpty(Overlay.UpdateRole) ? Attribute.RoleForAttribute.updateRoleToString : Overlay.UpdateRole;
                return new AttributeRole(create, update);
            }
        }

        public bool TryParseEnumValue(string text, out int key)
        {
            return Attribute.TryParseEnumValue(text, out key);
        }

        public DataTypes Type
        {
            get { return Attribute.Type; }
        }

        public int AutoSearchIndex
        {
            get { return Attribute.AutoSearchIndex; }
        }

        public int VisibleIndex
        {
            get { return Overlay.VisibleIndex; }
        }

        public ICollection<string> Groups
        {
            get { return Attribute.Groups; }
        }

        public bool IsMemberOfGroup(string group)
        {
            return Attribute.IsMemberOfGroup(group);
        }

        #endregion

        #region IMember

        public bool ShowInGUI
        {
            get { return !string.IsNullOrEmpty(Caption); }
        }

        public string Caption
        {
            get { return Overlay.Caption; }
        }

        public string Name
        {
            get { return Attribute.Name; }
        }

        #endregion
    }
}
