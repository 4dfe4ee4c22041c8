/*
 * Stands in as an ISelectObjectsForm that offers nothing to select: it reports no object types,
 * returns a new empty receiver dictionary on each read, ignores preset ids and Dispose, and
 * returns DialogResult.None without showing any window. Only its construction is logged, with the
 * type name and hash code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using log4net;
using System.Reflection;

namespace TalbeVia.VisualControls
{
    public class NullSelectObjectsForm : Interfaces.ISelectObjectsForm, IDisposable
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public NullSelectObjectsForm()
        {
            log.InfoFormat("ctor. type={0}, hash={1}", GetType().Name, GetHashCode());
        }

        public bool MultiSelect { get; set; }

        public string[] AvailableObjectTypes
        {
            get { return new string[0]; }
        }

        public Dictionary<DataRow, string> SelectedReceivers
        {
            get { return new Dictionary<DataRow, string>(); }
        }
        public void SetSelectedItems(long[] ids)
        {

        }

        public void Dispose()
        {
        }

        public DialogResult ShowDialogForeground(IWin32Window ownerForm)
        {
            return DialogResult.None;
        }

    }
}
