namespace TalbeVia.Repository
{
    using System;
    using System.Collections.Generic;
    using TalbeVia.Repository.Interfaces;    
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Wraps an attribute with an overlay. Caption, VisibleIndex, ShowInGUI and non-empty roles
    /// come from the overlay; everything else comes from the wrapped attribute.
    /// </summary>
    internal class AttributeView : IAttribute
    {
        internal AttributeView(IAttribute attribute, AttributeOverlay overlay)
        {
            Update(attribute, overlay);
        }

        /// <summary>
        /// Overlay must not be null, since caption, visibility and roles read it without checks;
        /// attribute is not checked here but is needed by every other member.
        /// </summary>
        internal void Update(IAttribute attribute, AttributeOverlay overlay)
        {
            if (overlay == null) throw new ArgumentNullException("overlay");
            Attribute = attribute;
            Overlay = overlay;
        }

        public IAttribute Attribute { get; private set; }

        internal AttributeOverlay Overlay { get; private set; }


        /// <summary>
        /// Returns a <see cref="String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return Attribute.ToString();
        }

        #region IAttribute
        /// <summary>
        /// Gets a value indicating whether this instance is calculated.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if calculated; otherwise, <c>false</c>.
        /// </value>
        public bool Calculated
        {
            get { return Attribute.Calculated; }
        }

        /// <summary>
        /// Gets the column.
        /// </summary>
        /// <value>
        /// The column.
        /// </value>
        public string Column
        {
            get { return Attribute.Column; }
        }

        /// <summary>
        /// Gets a value indicating whether [database primary key].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [database primary key]; otherwise, <c>false</c>.
        /// </value>
        public bool DatabasePrimaryKey
        {
            get { return Attribute.DatabasePrimaryKey; }
        }

        /// <summary>
        /// Gets the width of the default.
        /// </summary>
        /// <value>
        /// The width of the default.
        /// </value>
        public int DefaultWidth
        {
            get { return Attribute.DefaultWidth; }
        }

        /// <summary>
        /// Gets the enum values.
        /// </summary>
        /// <value>
        /// The enum values.
        /// </value>
        public IDictionary<int, EnumValue> EnumValues
        {
            get { return Attribute.EnumValues; }
        }

        /// <summary>
        /// Finds the visible indexes.
        /// </summary>
        /// <param name="name">The name.</param>
        public void FindVisibleIndexes(string name)
        {
            Attribute.FindVisibleIndexes(name);
        }

        /// <summary>
        /// Gets the format string.
        /// </summary>
        /// <value>
        /// The format string.
        /// </value>
        public string FormatString
        {
            get { return Attribute.FormatString; }
        }

        /// <summary>
        /// Gets the key number.
        /// </summary>
        /// <value>
        /// The key number.
        /// </value>
        public int KeyNumber
        {
            get { return Attribute.KeyNumber; }
        }

        /// <summary>
        /// Gets the length.
        /// </summary>
        /// <value>
        /// The length.
        /// </value>
        public int Length
        {
            get { return Attribute.Length; }
        }

        /// <summary>
        /// Gets a value indicating whether [model primary key].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [model primary key]; otherwise, <c>false</c>.
        /// </value>
        public bool ModelPrimaryKey
        {
            get { return Attribute.ModelPrimaryKey; }
        }

        /// <summary>
        /// Gets the role for attribute.
        /// </summary>
        /// <value>
        /// The role for attribute.
        /// </value>
        public AttributeRole RoleForAttribute
        {
            get
            {
                // An empty or null overlay role falls back to the attribute's own role, so create
                // and update can each be overridden on their own. Example: overlay CreateRole
                // "ServerOnly" with UpdateRole empty gives create "ServerOnly" and the attribute's
                // update role.
                string create = string.IsNullOrEmpty(Overlay.CreateRole) ? Attribute.RoleForAttribute.createRoleToString : Overlay.CreateRole;
                string update = string.IsNullOrEmpty(Overlay.UpdateRole) ? Attribute.RoleForAttribute.updateRoleToString : Overlay.UpdateRole;
                return new AttributeRole(create, update);
            }
        }

        /// <summary>
        /// Tries the parse enum value.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public bool TryParseEnumValue(string text, out int key)
        {
            return Attribute.TryParseEnumValue(text, out key);
        }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public DataTypes Type
        {
            get { return Attribute.Type; }
        }

        /// <summary>
        /// Gets the index of the auto search.
        /// </summary>
        /// <value>
        /// The index of the auto search.
        /// </value>
        public int AutoSearchIndex
        {
            get { return Attribute.AutoSearchIndex; }
        }

        /// <summary>
        /// Gets the index of the visible.
        /// </summary>
        /// <value>
        /// The index of the visible.
        /// </value>
        public int VisibleIndex
        {
            // Visible order comes only from the overlay, even when it is 0, with no fallback to
            // the wrapped attribute.
            get { return Overlay.VisibleIndex; }
        }

        /// <summary>
        /// Gets the groups.
        /// </summary>
        /// <value>
        /// The groups.
        /// </value>
        public ICollection<string> Groups
        {
            get { return Attribute.Groups; }
        }

        /// <summary>
        /// Determines whether [is member of group] [the specified group].
        /// </summary>
        /// <param name="group">The group.</param>
        /// <returns>
        /// 	<c>true</c> if [is member of group] [the specified group]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsMemberOfGroup(string group)
        {
            return Attribute.IsMemberOfGroup(group);
        }
        #endregion

        #region IMember
        /// <summary>
        /// Gets a value indicating whether [show in GUI].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [show in GUI]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowInGUI
        {
            // Visibility depends only on the overlay caption; an attribute with an empty or null
            // caption is hidden whatever the wrapped attribute says.
            get { return !string.IsNullOrEmpty(Caption); }
        }

        public string Caption
        {
            get { return Overlay.Caption; }
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get { return Attribute.Name; }
        }

        /// <summary>
        /// Gets the owner.
        /// </summary>
        /// <value>The owner.</value>
        public IEntity Owner
        {
            get { return Attribute.Owner; }
        }
        #endregion
    }
}
