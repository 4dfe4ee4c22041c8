/*
 * A modal dialog where the user picks one member of a repository entity from a tree. The
 * constructor builds the tree once. The root node is the named entity, and under it go up to four
 * group nodes: simple, linked, reference and child members. Each group lists only the members that
 * pass the optional data-type, entity-name and category filters. Each leaf keeps its member in
 * Tag, and OK or a double-click accepts only a leaf holding an attribute or a child, storing it in
 * SelectedAttribute and closing with DialogResult.OK.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TalbeVia.Repository;

namespace TalbeVia.VisualControls.TypeEditors
{
    public partial class AttributeFormEditor : Form
    {
        /// <summary>
        /// Assigned only by btnOK_Click after a valid leaf is chosen, so it stays null when the
        /// dialog is cancelled or closed otherwise.
        /// </summary>
        public IDataMember SelectedAttribute;
        /// <summary>
        /// A null filter argument means no restriction: a null typeAttribute shows all four groups,
        /// and a null dataTypeAttribute, availableEntities or disabledCategories skips that check.
        /// </summary>
        public AttributeFormEditor(string entityName, IEnumerable<Type> typeAttribute, IEnumerable<DataTypes> dataTypeAttribute, IEnumerable<string> availableEntities, IEnumerable<ObjectCategory> disabledCategories)
        {
            InitializeComponent();
            FillTV(entityName, typeAttribute, dataTypeAttribute, availableEntities, disabledCategories);
        }

        private void FillTV(string entityName, IEnumerable<Type> typeAttribute, IEnumerable<DataTypes> dataTypeAttribute, IEnumerable<string> availableEntities, IEnumerable<ObjectCategory> disabledCategories)
        {
            var entity = RepositoryRegistrator.Current.GetEntity(entityName);
            var tn = new TreeNode();
            // A blank or whitespace-only caption falls back to the entity's Name; the same
            // fallback is used for every leaf below.
            tn.Text = entity.Caption.Trim() == "" ? entity.Name : entity.Caption;
            tn.Tag = entity;
            this.tv.Nodes.Add(tn);

            if (typeAttribute == null)
            {
                FillTVSimpleAttribute(tn, entity.AllAttributes, dataTypeAttribute, availableEntities);
                FillTVLinkedAttribute(tn, entity.AllAttributes, dataTypeAttribute, availableEntities,disabledCategories);
                FillTVReferenceAttribute(tn, entity.AllAttributes, availableEntities, disabledCategories);
                FillTVChilds(tn, entity.AllChilds, availableEntities, disabledCategories);
            }
            else
            {
                // Each loop only asks whether a kind is listed, and break keeps a group from being
                // added twice when a type repeats. The comparison is by exact Type, so a derived
                // type in the list does not match.
                foreach (var type in typeAttribute)
                    if (type == typeof(TalbeVia.Repository.Attribute))
                    {
                        FillTVSimpleAttribute(tn, entity.AllAttributes, dataTypeAttribute, availableEntities);
                        break;
                    }

                foreach (var type in typeAttribute)
                    if (type == typeof(LinkedAttribute))
                    {
                        FillTVLinkedAttribute(tn, entity.AllAttributes, dataTypeAttribute, availableEntities, disabledCategories);
                        break;
                    }

                foreach (var type in typeAttribute)
                    if (type == typeof(ReferenceAttribute))
                    {
                        FillTVReferenceAttribute(tn, entity.AllAttributes, availableEntities, disabledCategories);
                        break;
                    }

                // Listing either child type brings in the whole children group, with both
                // many-to-many and one-to-many children.
                foreach (var type in typeAttribute)
                    if (type == typeof(Many2ManyChild)||type==typeof(One2ManyChild))
                    {
                        FillTVChilds(tn, entity.AllChilds, availableEntities, disabledCategories);
                        break;
                    }
            }
        }

        private void FillTVSimpleAttribute(TreeNode rootEntity, IEnumerable<IAttribute> attributes, IEnumerable<DataTypes> dataTypeAttribute, IEnumerable<string> availableEntities)
        {
            // The group node is added even when no member passes the filters, so it can appear
            // empty.
            var tnSimpleAttribute = rootEntity.Nodes.Add("Простые реквизиты");
            // GetType() is compared exactly, so instances of types derived from Attribute are not
            // listed in this group. The entity filter is applied to the attribute's owner name.
            foreach (var attribute in attributes)
                if (attribute.GetType() == typeof(TalbeVia.Repository.Attribute)
                    && IsExistDataType(attribute.Type, dataTypeAttribute)
                    && IsLinkedWithEntity(attribute.Owner.Name, availableEntities))
                {
                    var attr = (IDataMember)attribute;
                    var tn = new TreeNode((attr.Caption.Trim() == "") ? attr.Name : attr.Caption);
                    tnSimpleAttribute.Nodes.Add(tn);
                    tn.Tag = attribute;
                }
        }

        private void FillTVChilds(TreeNode rootEntity, IEnumerable<IChild> childs, IEnumerable<string> availableEntities, IEnumerable<ObjectCategory> disabledCategories)
        {
            var tnChilds = rootEntity.Nodes.Add("Множественные реквизиты");
            foreach (var child in childs)
                if (child != null)
                {
                    // The target entity comes from the referenced entity for a many-to-many child,
                    // or from the child's own Entity for a one-to-many child; that entity is what
                    // the name and category filters test.
                    IEntity entity = null;
                    if (child is IMany2ManyChild)
                        entity = (child as IMany2ManyChild).ToRef.Entity;
                    if (child is IOne2ManyChild)
                        entity = (child as IOne2ManyChild).Entity;

                    if (IsLinkedWithEntity(entity.Name, availableEntities)
                        && !IsLinkedWithCategory(entity, disabledCategories))
                    {
                        var tn = new TreeNode((child.Caption.Trim() == "") ? child.Name : child.Caption);
                        tnChilds.Nodes.Add(tn);
                        tn.Tag = child;
                    }
                }
        }

        private void FillTVReferenceAttribute(TreeNode rootEntity, IEnumerable<IAttribute> attributes, IEnumerable<string> availableEntities, IEnumerable<ObjectCategory> disabledCategories)
        {
            var tnReferenceAttribute = rootEntity.Nodes.Add("Ссылочные реквизиты");
            // Unlike the simple and linked groups, this test uses is, so subclasses of
            // ReferenceAttribute are included, and no data-type filter applies here.
            foreach (var attribute in attributes)
                if (attribute is ReferenceAttribute
                    && IsLinkedWithEntity((attribute as IReferenceAttribute).Entity.Name, availableEntities)
                    && !IsLinkedWithCategory((attribute as IReferenceAttribute).Entity, disabledCategories))
                {
                    var tn = new TreeNode((attribute.Caption.Trim() == "") ? attribute.Name : attribute.Caption);
                    tnReferenceAttribute.Nodes.Add(tn);
                    tn.Tag = attribute;
                }
        }

        private void FillTVLinkedAttribute(TreeNode rootEntity, IEnumerable<IAttribute> attributes, IEnumerable<DataTypes> dataTypeAttribute,
            IEnumerable<string> availableEntities, IEnumerable<ObjectCategory> disabledCategories)
        {
            var tnLinkedAttribute = rootEntity.Nodes.Add("Связанные реквизиты");
            // A linked attribute is filtered by the data type of its SourceAttribute and by the
            // entity reached through its SourceReference, not by its own owner.
            foreach (var attribute in attributes)
                if (attribute.GetType() == typeof(LinkedAttribute)
                    && IsExistDataType(((ILinkedAttribute)((LinkedAttribute)attribute)).SourceAttribute.Type, dataTypeAttribute)
                    && IsLinkedWithEntity(((ILinkedAttribute)((LinkedAttribute)attribute)).SourceReference.Entity.Name, availableEntities)
                    && !IsLinkedWithCategory(((ILinkedAttribute)((LinkedAttribute)attribute)).SourceReference.Entity, disabledCategories))
                {
                    var tn = new TreeNode((attribute.Caption.Trim() == "") ? attribute.Name : attribute.Caption);
                    tnLinkedAttribute.Nodes.Add(tn);
                    tn.Tag = attribute;
                }        
        }

        /// <summary>
        /// Linear search over the allowed types; for example, a String attribute against the list
        /// [Int, String] returns true on the second item.
        /// </summary>
        private bool IsExistDataType(DataTypes typeAttribute, IEnumerable<DataTypes> typeArray)
        {
            if (typeArray == null)
                return true;

            foreach (var type in typeArray)
                if (typeAttribute == type)
                    return true;
            return false;
        }

        private bool IsLinkedWithEntity(String entityName, IEnumerable<string> availableEntities)
        {
            // A null list accepts every entity.
            if (availableEntities == null)
                return true;

            // Comparison is case-insensitive through ToUpper, so "orders" matches "ORDERS".
            foreach (var av in availableEntities)
                if (av.ToUpper() == entityName.ToUpper())
                    return true;

            return false;
        }

        /// <summary>
        /// Returns true when the entity's category is in the disabled list; callers negate it to
        /// hide such members. A null list disables nothing.
        /// </summary>
        static private bool IsLinkedWithCategory(IEntity entity, IEnumerable<ObjectCategory> disabledCategories)
        {
            if (disabledCategories != null)
                foreach (var c in disabledCategories)
                    if (c == entity.Category)
                        return true;
            return false;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Group header nodes have no Tag and fail these is checks, so only member leaves can
            // be accepted; otherwise a message is shown and the dialog stays open.
            if (this.tv.SelectedNode != null && (this.tv.SelectedNode.Tag is TalbeVia.Repository.IAttribute ||  this.tv.SelectedNode.Tag is TalbeVia.Repository.IMany2ManyChild || this.tv.SelectedNode.Tag is TalbeVia.Repository.IOne2ManyChild))
            {
                SelectedAttribute = (IDataMember)this.tv.SelectedNode.Tag;
                DialogResult = DialogResult.OK;
                Close();
            }
            else
                GuiBase.ResourceMessageBox.ShowInfo(this, "Необходимо выбрать реквизит");
        }

        private void tv_DoubleClick(object sender, EventArgs e)
        {
            // Double-click goes through the OK handler so that the same validation and result
            // setting apply.
            btnOK.PerformClick();
        }
    }
}
