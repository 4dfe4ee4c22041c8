/*
 * Runs an asynchronous call against a connected client while a modal wait dialog blocks its owner,
 * and hands the call's result back synchronously. ExternalCall wraps the supplied delegate in an
 * Invoker and shows the form modally. Once shown, the form connects with a 60-second timeout, then
 * runs the delegate on the UI thread and closes when the delegate's task ends. While that task is
 * pending, a flag lets form activation and a one-shot timer pass the foreground to another process
 * through the client. After the dialog returns, ExternalCall reads the stored task and turns a
 * missing or faulted task into the default value.
 */
using System;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using DevExpress.XtraEditors;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using FenreMex.Connect;
using log4net;

namespace TalbeVia.SmartControls.ExternalCallRoot
{    
    public class WaitExtClientForm : WaitingForm
    {
        /// <summary>
        /// Non-generic view of Invoker, so the form can start the call without knowing its result
        /// type.
        /// </summary>
        private interface Invokable
        {
            Task Invoke();
        }

        private class Invoker<TRes> : Invokable
        {
            private readonly IFenreMexClient _dataLayer;
            private readonly Func<IFenreMexClient, IWin32Window, Task<TRes>> _method;   
            
            public Invoker(Func<IFenreMexClient, IWin32Window, Task<TRes>> method, IFenreMexClient dataLayer)
            {
                _method = method;
                _dataLayer = dataLayer;
            }

            /// <summary>
            /// Null until Invoke runs; ExternalCall treats null as a sign that connecting failed
            /// and the delegate never ran.
            /// </summary>
            public Task<TRes> Task { get; private set; }
            /// <summary>
            /// Passed to the delegate as its owner window; ExternalCall sets it to the wait form
            /// itself.
            /// </summary>
            public IWin32Window Owner { get; set; }

            public Task Invoke()
            {
                Task = _method(_dataLayer, Owner);
                return Task;
            }
        }

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly IFenreMexClient _dataLayer;
        private readonly Invokable _invoker;
        /// <summary>
        /// True only while the delegate's task is running; gates the foreground hand-off in
        /// OnActivated and in the timer.
        /// </summary>
        private bool canActivate;
        private IContainer components;
        private Timer timerActivate;

        private WaitExtClientForm(Invokable invoker, IFenreMexClient dataLayer)
            : base(new WaitingFormParameters
                {
                    ShowCancelButton = false,
                    MainTextResource = "msgScanDocument"
                })
        {
            _invoker = invoker;
            _dataLayer = dataLayer;
            InitializeComponent();
            SetWaitingFormHint(string.Empty);
        }


        /// <summary>
        /// Connects only once the form is visible. A task that has already completed is handled
        /// inline; otherwise the continuation is posted back to the UI thread, so Close and the
        /// timer are used there.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            var task = _dataLayer.ConnectAsync(TimeSpan.FromSeconds(60));
            if (task.IsCompleted)
            {
                CompleteWait(task);
            }
            else
            {
                task.ContinueWith(CompleteWait, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }

        private void CompleteWait(Task task)
        {
            if (task.IsFaulted)
            {
                log.Warn("CompleteWait. Close form as wait faulted");
                if (task.Exception != null)
                {
                    log.Warn("CompleteWait. Close form as wait faulted with exception", task.Exception.GetBaseException());
                }
                Close();
                return;
            }
            if (task.IsCanceled)
            {
                log.Warn("CompleteWait. Close form as the client is not ready");
                Close();
                return;
            }
            log.InfoFormat("CompleteWait. ok");
            // Starting the delegate here, after a successful connection, is what sets
            // Invoker.Task.
            var exec = _invoker.Invoke();
            if (exec.IsCompleted)
            {
                CompleteExec(task);
            }
            else
            {
                exec.ContinueWith(CompleteExec, TaskScheduler.FromCurrentSynchronizationContext());
                // Enables the hand-off and arms the timer, which ticks once after 500 ms and then
                // disables itself.
                canActivate = true;                
                timerActivate.Enabled = true;
            }
        }

        /// <summary>
        /// Clears the flag first so a later activation does not hand the foreground away again,
        /// then tries to bring this form to the foreground before closing, logging when Windows
        /// refuses.
        /// </summary>
        private void CompleteExec(Task task)        
        {
            log.Info("CompleteExec.");
            canActivate = false;
            if (!WindowsInterop.SetForegroundWindow(Handle))
            {
                log.Warn("CompleteExec. SetForegroundWindow failed.");
            }
            Close();            
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            if (canActivate)
            {                
                log.Info("OnActivated. Switch to another process");
                // Passing -1 allows any process to set the foreground window, so the client can
                // bring its own window forward.
                WindowsInterop.AllowSetForegroundWindow(-1);
                _dataLayer.ActivateWindowAsync();
            }            
        }

        /// <summary>
        /// Blocks in ShowDialog until the form closes. Returns default(TRes), with a log entry,
        /// when the delegate never ran because connecting faulted or was canceled, or when its task
        /// faulted.
        /// </summary>
        public static TRes ExternalCall<TRes>(IWin32Window owner, IFenreMexClient dataLayer, Func<IFenreMexClient, IWin32Window, Task<TRes>> extMethod)
        {
            var inv = new Invoker<TRes>(extMethod, dataLayer);
            using (var form = new WaitExtClientForm(inv, dataLayer))
            {
                inv.Owner = form;
                form.ShowDialog(owner);
                var task = inv.Task;
                if (task == null)
                {
                    log.WarnFormat("ExternalCall. Method was not called: {0}", Environment.StackTrace);
                    return default(TRes);
                }
                if (task.IsFaulted)
                {
                    log.WarnFormat("ExternalCall. Failed: {0}", task.Exception.GetBaseException());
                    return default(TRes);
                }
                return task.Result;
            }
        }

        /// <summary>
        /// Runs the same hand-off as OnActivated once, 500 ms after the call starts, even if the
        /// form is never activated.
        /// </summary>
        private void timerActivate_Tick(object sender, EventArgs e)
        {
            if (canActivate)
            {
                log.Debug("OnActivated. Switch to another process");
                WindowsInterop.AllowSetForegroundWindow(-1);                
                _dataLayer.ActivateWindowAsync();
            }
            timerActivate.Enabled = false;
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
            this.components = new System.ComponentModel.Container();
            this.timerActivate = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // timerActivate
            // 
            this.timerActivate.Interval = 500;
            this.timerActivate.Tick += new System.EventHandler(this.timerActivate_Tick);
            // 
            // WaitExtClientForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Size = new System.Drawing.Size(418, 210);
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WaitExtClientForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.UseWaitCursor = true;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
