/*
 * Blocks the owner until the client connects or the given timeout passes. It does this with a
 * borderless dialog sized to the owner, whose white background is also its transparency key, so
 * the form does not show. When shown, the form starts the connection, maps the outcome to a
 * DialogResult on the UI thread and closes.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using DevExpress.XtraEditors;
using System.Reflection;
using System.Windows.Forms;
using FenreMex.Connect;
using log4net;

namespace TalbeVia.SmartControls.ExternalCallRoot
{
    public class WaitReadyForm : XtraForm
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly TimeSpan _timeout;
        private readonly IFenreMexClient _dataLayer;
        private IContainer components;

        private WaitReadyForm(IFenreMexClient dataLayer, TimeSpan timeout)
        {
            _dataLayer = dataLayer;
            _timeout = timeout;
            InitializeComponent();            
        }


        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // A task that finished synchronously is handled at once; otherwise the continuation is
            // marshalled to the UI thread, where the form must be closed.
            var task = _dataLayer.ConnectAsync(_timeout);
            if (task.IsCompleted)
            {
                CompleteWait(task);
            }
            else
            {
                task.ContinueWith(CompleteWait, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }

        /// <summary>
        /// Sets DialogResult to Abort when faulted, No when canceled and Yes on success, and logs
        /// the base exception when one is present.
        /// </summary>
        private void CompleteWait(Task task)
        {
            if(task.IsFaulted)
            {
                log.Warn("CompleteWait. Close form as wait faulted");
                if (task.Exception != null)
                {
                    log.Warn("CompleteWait. Close form as wait faulted with exception", task.Exception.GetBaseException());
                }
                DialogResult = DialogResult.Abort;
                Close();
                return;
            }
            if (task.IsCanceled)
            {
                log.Warn("CompleteWait. Close form as canceled");
                if (task.Exception != null)
                {
                    log.Warn("CompleteWait. Close form as wait canceled with exception", task.Exception.GetBaseException());
                }
                DialogResult = DialogResult.No;
                Close();
                return;
            }
            log.InfoFormat("CompleteWait. success");
            DialogResult = DialogResult.Yes;
            Close();
        }


        /// <summary>
        /// Returns nothing and discards the dialog result, so callers learn only that the wait
        /// ended, whatever the outcome.
        /// </summary>
        public static void Wait(IWin32Window owner, IFenreMexClient dataLayer, TimeSpan timeout)
        {
            using (var form = new WaitReadyForm(dataLayer, timeout))
            {
                // Only a Form owner supplies a size; any other IWin32Window leaves the designer
                // client size of 549 by 261.
                var ownerForm = owner as Form;
                if (ownerForm != null)
                {
                    log.DebugFormat("ExternalCall. Extend size to the owner's one");
                    form.Width = ownerForm.Width;
                    form.Height = ownerForm.Height;
                }
                form.ShowDialog(owner);
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // WaitExtClientForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(549, 261);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "WaitExtClientForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "WaitExtClientForm";
            this.TransparencyKey = System.Drawing.Color.White;
            this.UseWaitCursor = true;
            this.ResumeLayout(false);

        }

        #endregion
    }
}
