/*
 * Main window selection contracts: ISelectedObjectData describes a selection by entity name, a
 * single id and an array of ids.
 */
using System;
using System.Windows.Forms;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Repository;
using TalbeVia.Security;
using TalbeVia.Common.Client.Interfaces.FlexibleCardApi;

namespace TalbeVia.Common.Client.Interfaces.VisualControlInterfaces
{
    public interface ISelectedObjectData
    {
        string EntityName
        {
            get;
        }

        /// <summary>
        /// A single id alongside an array of ids, both tied to EntityName.
        /// </summary>
        long SelectedObjectId
        {
            get;
        }

        long[] SelectedObjectsIds
        {
            get;
        }
    }

    /// <summary>
    /// Main window form with separate selection data and change events for the table and the tree.
    /// </summary>
    public interface IMainWindow : FlexibleCardApi.IForm
    {
        event EventHandler SelectedTableObjectChanged;
        event EventHandler SelectedTreeNodeChanged;
        ISelectedObjectData SelectedTableObjectData { get; }
        ISelectedObjectData SelectedTreeObjectData { get; }
    }
}
