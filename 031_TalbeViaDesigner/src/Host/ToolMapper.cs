/*
 * Chooses a visual control class for the repository node selected in a tree and then binds a newly
 * added control to that node's metadata. The constructor captures the Tag of the node and of its
 * parent and fills a table from type names to control class names. ControlTypeName sorts the node
 * into an AttributeType, stores that kind and the chosen class name in fields and returns the
 * name; host_ComponentAdding later reads the stored kind, so it has to run after ControlTypeName
 * on the same mapper. TypeDescriptorFilterService sends property, attribute and event filtering of
 * designed components to each component's designer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Windows.Forms;
using Repository = TalbeVia.Repository;
using TalbeVia.Designer.Forms;
using TalbeVia.VisualControls;


namespace TalbeVia.Designer.Host
{
    /// <summary>
    /// Класс для работы с хостом дизайнеров
    /// </summary>
    public class ToolMapper
    {
        /// <summary>
        /// Records whether a reference target is a linear or hierarchical vocabulary;
        /// ControlTypeName sets it alongside the control name.
        /// </summary>
        enum VocabularyType
        {
            Unknown,
            Linear,
            Hierarchic,
        }

        /// <summary>
        /// Kinds of node ControlTypeName recognises; Unknown, the default of a new field, makes
        /// host_ComponentAddingShadow bind nothing.
        /// </summary>
        enum AttributeType
        {
            Unknown,
            Reference,
            Link,
            Many2Many,
            One2Many,
            Simple
        }

        /// <summary>
        /// Соответствие логических имен контролов и реальных имен классов в контексте сборки
        /// </summary>
        private Dictionary<string, string> toolMapper = new Dictionary<string, string>();

        /// <summary>
        /// Тип атрибута формы
        /// </summary>
        AttributeType attributeType;

        /// <summary>
        /// Категория классификатора для гиперссылочных реквизитов
        /// </summary>
        VocabularyType vocabularyType;

        /// <summary>
        /// Единица дерева
        /// </summary>
        object nodeObject;
        /// <summary>
        /// Единица дерева- родитель
        /// </summary>
        object parentNodeObject;

        /// <summary>
        /// Тип объекта TP
        /// </summary>
        int ObjTpCategory = -1;

        /// <summary>
        /// Отдельно вытаскиваем имя контрола, так как понадобится для обработки события SetEmptyContext()
        /// </summary>
        string controlTypeName = "";

        // Список имен сущностей, которые представляют агентов
        List<string> AddresseeEntities = new List<string>(new string[] {"USER", "MEMBER", "CITIZEN", "DEPARTMENT", "ORGANIZATION", "ROLE"});

        /// <summary>
        /// Имя пространства имен для типов визуальных контролов
        /// </summary>
        private const string controlNamespace = "TalbeVia.VisualControls";

        /// <summary>
        /// Конструктор для хоста
        /// </summary>
        /// <param name="node">Узел, выбранный в дереве</param>
        public ToolMapper(System.Windows.Forms.TreeNode node)
        {
            // The Tag carries the descriptor for the node; the parent's Tag decides later whether
            // a child node counts as Reference or Link, and a root node gets null here.
            this.nodeObject = node.Tag;
            if (node.Parent != null)
                this.parentNodeObject = node.Parent.Tag;
            else
                this.parentNodeObject = null;

            // Keys are upper-cased so the lookup, which also upper-cases the attribute type,
            // ignores case: "datetime" becomes "DATETIME" and maps to the date-time box. Several
            // types share one control, and adding a key twice would throw ArgumentException.
            this.toolMapper.Add("Integer".ToUpper(), "TalbeVia.VisualControls.TalbeViaIntegerBox");
            this.toolMapper.Add("String".ToUpper(), "TalbeVia.VisualControls.TalbeViaTextBox");
            this.toolMapper.Add("Date".ToUpper(), "TalbeVia.VisualControls.TalbeViaDateTimeBox");
            this.toolMapper.Add("Time".ToUpper(), "TalbeVia.VisualControls.TalbeViaDateTimeBox");
            this.toolMapper.Add("Text".ToUpper(), "TalbeVia.VisualControls.TalbeViaTextBox");
            this.toolMapper.Add("Multi line string".ToUpper(), "TalbeVia.VisualControls.TalbeViaTextBox");
            this.toolMapper.Add("Float".ToUpper(), "TalbeVia.VisualControls.TalbeViaFloatBox");
            this.toolMapper.Add("DateTime".ToUpper(), "TalbeVia.VisualControls.TalbeViaDateTimeBox");
        }

        /// <summary>
        /// Задачит различные реквизиты объекта под управлением дизайнера
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void host_ComponentAdding(object sender, ComponentEventArgs e)
        {
            // If the dropped component is not a TalbeViaBaseAttributeView, the cast yields null,
            // and the shadow handler then dereferences it for every recognised field kind.
            this.host_ComponentAddingShadow(sender, e.Component as TalbeViaBaseAttributeView);
        }


        /// <summary>
        /// Name of control type
        /// </summary>
        /// <returns></returns>
        public string ControlTypeName()
        {
            // A node without a Tag returns null and leaves attributeType and controlTypeName as an
            // earlier call set them.
            if (this.nodeObject == null)
                return null;

            // The tests below are independent ifs, not else-ifs, so when a node matches several,
            // the last match decides the kind.
            this.attributeType = AttributeType.Unknown;

            //Задачим тип управляющего элемента визуальной формы шаблона
            if (this.nodeObject is AttributeTypeDescriptor)
                this.attributeType = AttributeType.Simple;

            // Reference and Link both need the node itself to be a ChildTypeDescriptor; only the
            // parent's descriptor type tells them apart.
            if ((this.parentNodeObject is ReferenceAttributeTypeDescriptor) && (this.nodeObject is ChildTypeDescriptor))
                this.attributeType = AttributeType.Reference;

            if ((this.parentNodeObject is LinkedAttributeTypeDescriptor) && (this.nodeObject is ChildTypeDescriptor))
                this.attributeType = AttributeType.Link;

            // Tested after Reference and Link, so a many-to-many or one-to-many child node ends
            // with these kinds even under a reference or linked parent.
            if ((this.nodeObject is Many2ManyChildTypeDescriptor))
                this.attributeType = AttributeType.Many2Many;

            if (this.nodeObject is One2ManyChildTypeDescriptor)
                this.attributeType = AttributeType.One2Many;

            if (AttributeType.Simple == this.attributeType)
            {
                AttributeTypeDescriptor attd = this.nodeObject as AttributeTypeDescriptor;
                string ss = attd.Type.ToString();
                // A type missing from the table, for example "BOOLEAN", leaves controlTypeName
                // unchanged, so the value from an earlier call, or the empty string, is returned.
                bool found = this.toolMapper.ContainsKey(ss.ToUpper());
                if (found)
                    this.controlTypeName = this.toolMapper[ss.ToUpper()];
            }

            if (AttributeType.Reference == this.attributeType)
            {
                ReferenceAttributeTypeDescriptor refattr = this.parentNodeObject as ReferenceAttributeTypeDescriptor;
                // A linear vocabulary gets a combo box and a hierarchical one a select-list box;
                // other categories set no control here.
                if (Repository.ObjectCategory.VOCABULARY_LINEAR == refattr.ReferenceAttribute.Entity.Category)
                {
                    this.controlTypeName = "TalbeVia.VisualControls.TalbeViaComboBox";
                    this.vocabularyType = VocabularyType.Linear;
                }
                if (Repository.ObjectCategory.VOCABULARY_HIERARCHICAL == refattr.ReferenceAttribute.Entity.Category)
                {
                    this.controlTypeName = "TalbeVia.VisualControls.TalbeViaSelectListTextBox";
                    this.vocabularyType = VocabularyType.Hierarchic;
                }

                // The addressee check runs last and overrides the category choice: an entity named
                // "DEPARTMENT" in a linear vocabulary first gets the combo box, then the addressee
                // box. List.Contains is an exact, case-sensitive match.
                if (this.AddresseeEntities.Contains(refattr.ReferenceAttribute.Entity.Name))
                    this.controlTypeName = "TalbeVia.VisualControls.TalbeViaAddresseeBox";
            }


            if (AttributeType.Link == this.attributeType)
            {
                LinkedAttributeTypeDescriptor linkattr = this.parentNodeObject as LinkedAttributeTypeDescriptor;
                // Same rules as the Reference branch, but the target entity is reached through the
                // linked attribute's source reference.
                if (Repository.ObjectCategory.VOCABULARY_LINEAR == linkattr.SourceReference.ReferenceAttribute.Entity.Category)
                {
                    this.controlTypeName = "TalbeVia.VisualControls.TalbeViaComboBox";
                    this.vocabularyType = VocabularyType.Linear;
                }
                if (Repository.ObjectCategory.VOCABULARY_HIERARCHICAL == linkattr.SourceReference.ReferenceAttribute.Entity.Category)
                {
                    this.controlTypeName = "TalbeVia.VisualControls.TalbeViaSelectListTextBox";
                    this.vocabularyType = VocabularyType.Hierarchic;
                }

                if (this.AddresseeEntities.Contains(linkattr.SourceReference.ReferenceAttribute.Entity.Name))
                    this.controlTypeName = "TalbeVia.VisualControls.TalbeViaAddresseeBox";
            }

            if (AttributeType.Many2Many == this.attributeType)
            {
                Many2ManyChildTypeDescriptor m2mchild = this.nodeObject as Many2ManyChildTypeDescriptor;
                // For child collections a linear vocabulary maps to a list box rather than a combo
                // box; hierarchical and addressee entities map as in the single-value branches.
                if (Repository.ObjectCategory.VOCABULARY_LINEAR == m2mchild.Child.Entity.Category)
                    this.controlTypeName = "TalbeVia.VisualControls.TalbeViaListBox";
                if (Repository.ObjectCategory.VOCABULARY_HIERARCHICAL == m2mchild.Child.Entity.Category)
                    this.controlTypeName = "TalbeVia.VisualControls.TalbeViaSelectListTextBox";
                if (AddresseeEntities.Contains(m2mchild.Child.Entity.Name))
                    this.controlTypeName = "TalbeVia.VisualControls.TalbeViaAddresseeBox";
            }

            if (AttributeType.One2Many == this.attributeType)
            {
                One2ManyChildTypeDescriptor o2mchild = this.nodeObject as One2ManyChildTypeDescriptor;
                // Same mapping as the many-to-many branch, applied to the one-to-many child.
                if (Repository.ObjectCategory.VOCABULARY_LINEAR == o2mchild.Child.Entity.Category)
                    this.controlTypeName = "TalbeVia.VisualControls.TalbeViaListBox";
                if (Repository.ObjectCategory.VOCABULARY_HIERARCHICAL == o2mchild.Child.Entity.Category)
                    this.controlTypeName = "TalbeVia.VisualControls.TalbeViaSelectListTextBox";
                if (AddresseeEntities.Contains(o2mchild.Child.Entity.Name))
                    this.controlTypeName = "TalbeVia.VisualControls.TalbeViaAddresseeBox";
            }

            // Returns the field, not a local, so the result can carry over from an earlier call
            // when no branch assigned a name this time.
            return this.controlTypeName;
        }

        /// <summary>
        /// Связывает добавленный элемент управления с реквизитом выбранного узла дерева
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="control"></param>
        private void host_ComponentAddingShadow(object sender, TalbeViaBaseAttributeView control)
        {
            // Each branch reads the kind ControlTypeName stored and returns as soon as it has
            // bound the control, so at most one branch runs per added component.
            if (AttributeType.Simple == this.attributeType)
            {
                AttributeTypeDescriptor attd = this.nodeObject as AttributeTypeDescriptor;
                if (attd == null)
                    return;
                // A plain attribute is bound directly, with no extra setup for any control type.
                Repository.IAttribute attrDef = attd.Attribute;
                control.Attribute = attrDef;
                return;
            }

            if (AttributeType.Reference == this.attributeType)
            {
                // The control's Attribute is the parent reference attribute, while its SourceChild
                // comes from the selected child node, so control and child are taken from
                // different tree levels.
                ReferenceAttributeTypeDescriptor refattr = this.parentNodeObject as ReferenceAttributeTypeDescriptor;
                if (refattr == null)
                    return;
                Repository.IReferenceAttribute attrDef = refattr.ReferenceAttribute;
                // Пришлось хранить контекс равным ссылочному типу реквизита, вместо дочерней связи. отвязанной от типа,
                // потому что тогда можно было бы использвать реквизиты ссылочного типа, не добавленные на форму
                
                control.Attribute = attrDef;
                
                // Each control type is tested separately; only a combo box, select-list box or
                // addressee box receives SourceChild, and the select-list box is set to single
                // selection because a reference holds one value.
                if (control is TalbeViaComboBox)
                    (control as TalbeViaComboBox).SourceChild = (this.nodeObject as ChildTypeDescriptor).Child;
                if (control is TalbeViaSelectListTextBox)
                {
                    (control as TalbeViaSelectListTextBox).SourceChild = (this.nodeObject as ChildTypeDescriptor).Child;
                    (control as TalbeViaSelectListTextBox).Multiselect = false;
                }
                if (control is TalbeViaAddresseeBox)
                    (control as TalbeViaAddresseeBox).SourceChild = (this.nodeObject as ChildTypeDescriptor).Child;

                return;
            }


            if (AttributeType.Link == this.attributeType)
            {
                LinkedAttributeTypeDescriptor linkattr = this.parentNodeObject as LinkedAttributeTypeDescriptor;
                if (linkattr == null)
                    return;

                // Mirrors the Reference branch with the linked attribute as the bound attribute;
                // the select-list box again gets single selection.
                Repository.ILinkedAttribute attrDef = linkattr.LinkedAttribute;
                control.Attribute = attrDef;

                if (control is TalbeViaSelectListTextBox)
                {
                    (control as TalbeViaSelectListTextBox).Multiselect = false;
                    (control as TalbeViaSelectListTextBox).SourceChild = (this.nodeObject as ChildTypeDescriptor).Child;
                }
                if (control is TalbeViaComboBox)
                    (control as TalbeViaComboBox).SourceChild = (this.nodeObject as ChildTypeDescriptor).Child;
                if (control is TalbeViaAddresseeBox)
                    (control as TalbeViaAddresseeBox).SourceChild = (this.nodeObject as ChildTypeDescriptor).Child;
                return;
            }

            // For a child collection the control's Attribute is the IChild itself, and a
            // select-list box is switched to multiple selection; other control types get no extra
            // settings here.
            if (AttributeType.Many2Many == this.attributeType)
            {
                Many2ManyChildTypeDescriptor m2mchild = this.nodeObject as Many2ManyChildTypeDescriptor;

                Repository.IChild attrDef = m2mchild.Child;
                control.Attribute = attrDef;

                if (control is TalbeViaSelectListTextBox)
                    (control as TalbeViaSelectListTextBox).Multiselect = true;
                return;
            }

            // Same binding as the many-to-many branch, for one-to-many children.
            if (AttributeType.One2Many == this.attributeType)
            {
                One2ManyChildTypeDescriptor o2mchild = this.nodeObject as One2ManyChildTypeDescriptor;

                Repository.IChild attrDef = o2mchild.Child;
                control.Attribute = attrDef;

                if (control is TalbeViaSelectListTextBox)
                    (control as TalbeViaSelectListTextBox).Multiselect = true;
                return;
            }

        }
    }

    /// <summary>
    /// Служба для работы с хостом
    /// </summary>
    public class TypeDescriptorFilterService : ITypeDescriptorFilterService
    {
        /// <summary>
        /// Хост под управлением
        /// </summary>
        public IDesignerHost host;

        /// <summary>
        /// Конструктор для службы
        /// </summary>
        /// <param name="host">Хост под управлением</param>
        public TypeDescriptorFilterService(IDesignerHost host)
        {
            // Stored as given; GetDesignerFilter calls it on every filter request, so it must be
            // non-null before filtering starts.
            this.host = host;
        }

        /// <summary>
        /// Extracts the designer filter from the component, if one's available.
        /// </summary>
        private IDesignerFilter GetDesignerFilter(IComponent component)
        {
            // GetDesigner gives the designer registered for the component, and the as-cast yields
            // null when that designer does not implement IDesignerFilter.
            return (host.GetDesigner(component) as IDesignerFilter);
        }

        /// <summary>
        /// FilterProperties
        /// </summary>
        public bool FilterProperties(System.ComponentModel.IComponent component, System.Collections.IDictionary properties)
        {
            // The designer edits the dictionary in place: the pre-pass runs before the post-pass,
            // so entries added first are present when the post-pass changes or removes them.
            IDesignerFilter filter = GetDesignerFilter(component);

            if (filter != null)
            {
                // Call the designer's Pre- and PostFilter methods
                filter.PreFilterProperties(properties);
                filter.PostFilterProperties(properties);
                // True tells TypeDescriptor the filtered set may be cached; false leaves the
                // dictionary unfiltered.
                return true;
            }
            return false;
        }

        /// <summary>
        /// FilterAttributes
        /// </summary>
        public bool FilterAttributes(IComponent component, IDictionary attributes)
        {
            // Same pre-then-post sequence as FilterProperties, applied to the component's
            // attributes.
            IDesignerFilter filter = GetDesignerFilter(component);

            if (filter != null)
            {
                // Call the designer's Pre- and PostFilter methods
                filter.PreFilterAttributes(attributes);
                filter.PostFilterAttributes(attributes);
                return true;
            }
            return false;
        }

        /// <summary>
        /// FilterEvents
        /// </summary>
        public bool FilterEvents(IComponent component, IDictionary events)
        {
            // Without a filtering designer the events are returned untouched and false is
            // reported.
            IDesignerFilter filter = GetDesignerFilter(component);

            if (filter == null)
                return false;

            // Pre-filtering runs before post-filtering, as for properties and attributes; true
            // lets the filtered events be cached.
            filter.PreFilterEvents(events);
            filter.PostFilterEvents(events);
            return true;
        }
    }
}
