using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraBars.Ribbon;
using TalbeVia.Common.Client.Plugins;
using TalbeVia.GuiBase.Composing;

namespace TalbeVia.SmartForms.Plugins
{
    /// <summary>
    /// Форма, в которой расширение показывает свой элемент управления: с лентой или в виде диалога.
    /// </summary>
    public class PluginForm : RibbonForm, IPluginForm
    {
        private readonly List<object> _customContexts = new List<object>();

        public PluginForm(IPluginControl control, bool withRibbon)
        {
            Control hosted = control as Control;
            if (hosted != null)
            {
                hosted.Dock = DockStyle.Fill;
                Controls.Add(hosted);
            }
            if (withRibbon)
            {
                Ribbon = new RibbonControl { Dock = DockStyle.Top };
                Controls.Add(Ribbon);
            }
            else
            {
                FormBorderStyle = FormBorderStyle.FixedDialog;
                MinimizeBox = false;
                MaximizeBox = false;
                ShowInTaskbar = false;
                StartPosition = FormStartPosition.CenterParent;
            }
            control.Initialize(this, new ComposableForm(this, control.GetType().Name));
        }

        /// <summary>
        /// Returns the hosted control or a custom context added to the form that is of type T;
        /// null when there is none.
        /// </summary>
        public T GetProviderReference<T>() where T : class
        {
            foreach (Control control in Controls)
            {
                if (control is T)
                    return control as T;
            }
            foreach (object context in _customContexts)
            {
                if (context is T)
                    return (T)context;
            }
            return null;
        }

        public void AddCustomContext(object customContext)
        {
            _customContexts.Add(customContext);
        }

        IWin32Window IPluginForm.Owner
        {
            get { return Owner; }
            set { Owner = value as Form; }
        }
    }
}
