/*
 * Declares view-side types: receiver type names as string constants plus a matching enum, view
 * callbacks, auto-search filter outcomes, and contracts for drag-and-drop integration, menu
 * building and window wrapping. The drop handlers take UpdateViewHandler or ItemViewHandler
 * callbacks and an IWindowInfo owner, and build drop menus through IMenuBuilder.
 */
using TalbeVia.CommonTypes;
using System;
using System.Windows.Forms;
using TalbeVia.BusinessObjects.Events;
using TalbeVia.BusinessObjects.Interfaces.Subscribers;

namespace TalbeVia.BusinessObjects.Interfaces
{
    [Serializable]
    public delegate void IdentifiableEventHandler(object sender, IdentifiableEventArgs e);

    /// <summary>
    /// Определяет набор типов для отправители документа на рассмотрения
    /// </summary>
    public class TypeReceiverNames
    {
        /// <summary>
        /// Each constant's text equals the name of the TypesReceiver member at the same position,
        /// so TypesReceiver.Role.ToString() gives "Role", the value of Role here.
        /// </summary>
        public const string User = "User";
        public const string Role = "Role";
        public const string Department = "Department";
        public const string Organization = "Organization";
        public const string Citizen = "Citizen";
        public const string GroupUser = "GroupUser";
        public const string SendingGroupDepartment = "SendingGroupDepartment";
        public const string SendingGroupOrgPartner = "SendingGroupOrgPartner";
        public const string SendingGroupPartner = "SendingGroupPartner";
    }

    /// <summary>
    /// Определяет типы получателя
    /// </summary>
    public enum TypesReceiver
    {
        User,
        Role,
        Department,
        Organization,
        Citizen,
        GroupUser,
        SendingGroupDepartment,
        SendingGroupOrgPartner,
        /// <summary>
        /// Members without an explicit value count up from 0, so this member is 8 and the explicit
        /// 9 on the next member follows it directly.
        /// </summary>
        SendingGroupPartner,
        /// <summary>Получатели рассылки (PanelOfChosenValues); value not given by any source; next free value.</summary>
        MailingReceviers = 9
    }

    public class ViewResult
    {
    }

    /// <summary>
    /// Receives an ID together with the business objects to show for it.
    /// </summary>
    public delegate void ItemViewHandler(
        Guid id,
        IBusinessObject[] busObjs
        );

    /// <summary>
    /// params lets callers pass any number of view documents; passing none arrives as an empty
    /// array.
    /// </summary>
    public delegate void UpdateViewHandler(
        params IDocumentViewDocument[] busObjs
        );

    /// <summary>
    /// Validate returns one of these three outcomes, and NotApplicable is a separate answer from
    /// both Accept and Reject.
    /// </summary>
    public enum FilterResult
    {
        Accept,
        Reject,
        NotApplicable,
    }

    public interface IAutoSearchFilter
    {
        /// <summary>
        /// Checks one item, identified by its vocabulary list name and long id. ReleaseCache lets
        /// the implementer drop whatever it kept between checks.
        /// </summary>
        FilterResult Validate(string vocabularyListName, long id);
        void ReleaseCache();
    }

    public interface IDataIntegrator
    {
        void OnDataDragOver(DragEventArgs e, IDocumentViewDocument sourceFolder, IWindowInfo owner);
        /// <summary>
        /// Returns the DragDropEffects chosen for the drop, whereas OnDataDragOver returns nothing.
        /// </summary>
        DragDropEffects OnDataDragDrop(DragEventArgs e, UpdateViewHandler UpdateView, IWindowInfo owner);
        void FillDropContextMenu(IMenuBuilder menu, DragEventArgs e, UpdateViewHandler UpdateView, IWindowInfo owner);
        /// <summary>
        /// The two overloads differ only in their refresh callback: UpdateViewHandler takes view
        /// documents, while ItemViewHandler takes an id with business objects.
        /// </summary>
        void FillDropContextMenu(IMenuBuilder menu, DragEventArgs e, ItemViewHandler UpdateView, IWindowInfo owner);
    }

    public interface IMenuBuilder
    {
        bool IsMenuEmpty { get; }
        void AddItem(string caption);
        void AddItem(string caption, Action handler);
        void AddItem(string caption, int imageIndex, Action handler);
        /// <summary>
        /// The typed overloads store a state value of type T with the item and give the handler
        /// that same type, so one handler can serve several items.
        /// </summary>
        void AddItem<T>(string caption, Action<T> handler, T state);
        void AddItem<T>(string caption, int imageIndex, Action<T> handler, T state);
        /// <summary>
        /// Returns an IMenuBuilder, so nested items are added through the returned builder rather
        /// than through this one.
        /// </summary>
        IMenuBuilder AddSubItem(string caption);
        IMenuBuilder AddSubItem(string caption, int imageIndex);
        void AddSeparator();
    }

    public interface IWindowInfo
    {
        IWin32Window Window { get; }
    }
}
