/*
 * Shows a waiting dialog with either an endless marquee bar or a stepped progress bar, and runs
 * work while it is on screen. The parameter constructors subscribe the form to events of a
 * WaitingFormParameters object, so code holding that object can step progress, close, hide or
 * enable Cancel from any thread; each such handler re-enters itself through Invoke when called off
 * the form's thread. CallMethodAndShowSync runs the function on the calling thread beside a
 * modeless form. CallMethodAndShow opens the form as a dialog on an STAThreadPool thread and
 * returns the function's result once that task completes. CallMethodAndShowWithoutWaiting returns
 * at once and signals an AutoResetEvent when the form appears.
 */
using System;
using TalbeVia.GuiBase;
using System.Threading;
using System.Windows.Forms;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes.Utils;
using DevExpress.LookAndFeel;

namespace TalbeVia.SmartControls
{
    /// <summary>
    /// Форма ожидания.
    /// </summary>
    public partial class WaitingForm : LocalizableForm
    {       
        /// <summary>
        /// Set only by the parameter-based constructors; Cancel checks it for null because the
        /// parameterless constructor leaves it unset.
        /// </summary>
        private WaitingFormParameters _parameters;
        /// <summary>
        /// Set only by the two-argument constructor and signalled in WaitingForm_Shown, so a thread
        /// holding the same event learns when the form is actually on screen.
        /// </summary>
        private AutoResetEvent _sync;

        /// <summary> 
        /// Событие нажатия на кнопку Отмена.
        /// </summary>
        public event EventHandler Canceled
        {
            // Handlers go straight onto btnCancel.Click, so they run on the form's thread and only
            // fire if the button is visible, which needs ShowCancelButton.
            add {
                btnCancel.Click += value;
            }
            remove {
                btnCancel.Click -= value;
            }
        }

        /// <summary>
        /// Конструктор формы ожидания.
        /// </summary>      
        public WaitingForm()
        {
            InitializeComponent();
        }

        /// <summary> Конструктор формы ожидания </summary>
        public WaitingForm(WaitingFormParameters parameters, AutoResetEvent sync) : this(parameters)
        {
            _sync = sync;
        }

        /// <summary>
        /// Конструктор формы ожидания
        /// </summary>
        public WaitingForm(WaitingFormParameters parameters) : this()
        {
            InitializeForm();

            _parameters = parameters;
            if (_parameters.FinitenessProgress)
            {
                // Only a finite bar has steps; with a marquee bar, raising PerformStepEvent has no
                // effect on this form.
                _parameters.PerformStepEvent += PerformStep;
            }

            _parameters.CloseWaitFormEvent += CloseWaitForm;
            _parameters.EnableCancelBtnEvent += EnableCancelBtn;
            _parameters.HideWaitFormEvent += HideWaitForm;

            btnCancel.Visible = parameters.ShowCancelButton;
            // Both bars sit at the same location in the designer, so exactly one of them is shown.
            marqueeProgressBarControl1.Visible = !parameters.FinitenessProgress;
            progressBarControl.Visible = parameters.FinitenessProgress;
            progressBarControl.Properties.Maximum = parameters.MaxValue;

            if (!string.IsNullOrEmpty(parameters.FormCaption))
            {
                Text = parameters.FormCaption;
            }

            // Fills the labels once here, with the progress value still at its designer value of
            // 0.
            SetMessageText();

            if (parameters.ShowCancelButton)
            {
                // A click runs both this handler and any Canceled subscribers.
                btnCancel.Click += (o, e) => Cancel();
            }
        }

        /// <summary> Конструктор формы ожидания </summary>    
        /// <param name="waitingTextResource">Имя ключа в ресурсах с текстом сообщения</param>
        public WaitingForm(string waitingTextResource): this(new WaitingFormParameters(){MainTextResource = waitingTextResource, ShowCancelButton = false})
        {
        }

        /// <summary>
        /// Конструктор формы ожидания
        /// </summary>
        /// <param name="target">Обрабатываемая функция</param>
        /// <param name="waitingTextResource">Имя ресурса отображаемого текста</param>
        public WaitingForm(FuncHolder target, string waitingTextResource, SynchronizationContext executionContext)
            : this(waitingTextResource)
        {
            // Method mode: WaitingForm_Shown calls the held function and then closes the form.
            waitingControl1.SetMethodForWaiting(target, executionContext);
        } 

        public WaitingForm(FuncHolder target, WaitingFormParameters waitingFormParameters, SynchronizationContext executionContext)
            : this(waitingFormParameters)
        {
            waitingControl1.SetMethodForWaiting(target, executionContext);
        }

        public WaitingForm(string waitingTextResource, string infoTextResource, bool showCancelButton)
            : this(new WaitingFormParameters(){MainTextResource = waitingTextResource, ShowCancelButton = showCancelButton, SubTextResource = infoTextResource})
        {
        }

        /// <summary>
        /// Конструктор формы ожидания
        /// </summary>
        /// <param name="waitingObject">Обрабатываемый отображаемый объект</param>
        /// <param name="waitingTextResource">Имя ресурса отображаемого текста</param>
        public WaitingForm(IDocumentViewDocument waitingObject, string waitingTextResource)
            : this(waitingTextResource)
        {
            waitingControl1.SetDisplayedObject(waitingObject);
            // Document mode: the form closes itself when the control raises ObjectReady.
            waitingControl1.ObjectReady += waitingControl1_ObjectReady;
        }

        /// <summary> Заголовок формы </summary>
        public override string Caption
        {
            get { return ResourceLoader.GetFormString("TalbeVia"); }
        }

        private void waitingControl1_ObjectReady(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary> Вызывает указанную функцию, отображая форму ожидания </summary>
        /// <typeparam name="T">Тип результата функции</typeparam>
        /// <param name="func">Функция, результат выполнения которой требуется получить</param>
        /// <param name="parentForm">Родительская форма</param>
        /// <param name="waitingTextResource">Текст формы-ожидания</param>
        /// <returns>Результат выполнения указанной функции</returns>
        public static T CallMethodAndShowSync<T>(Func<T> func, IWin32Window parentForm, string waitingTextResource)
        { 
            var funcHolder = new FuncHolder<T>(func);
            var parent = parentForm.Cast<Control>();
            var form = parent.FindForm();
            // Built from a resource name only, so there is no held method and Shown does not run
            // anything; func is run below instead.
            var wf = new WaitingForm(waitingTextResource);

            wf.Show(form);
            try
            {
                // Runs on the calling thread while the modeless form is open; finally closes the
                // form even when the call throws.
                funcHolder.Invoke();
            }
            finally
            {
                wf.Close();
            }

            return funcHolder.GetResult();
        }

        /// <summary> Вызывает указанную функцию, отображая форму ожидания </summary>
        /// <typeparam name="T">Тип результата функции</typeparam>
        /// <param name="func">Функция, результат выполнения которой требуется получить</param>
        /// <param name="parentForm">Родительская форма</param>
        /// <param name="waitingTextResource">Текст формы-ожидания</param>
        /// <param name="bringToFront">Вывести родительскую форму на передний план при закрытии</param>
        /// <returns>Результат выполнения указанной функции</returns>
        public static T CallMethodAndShow<T>(Func<T> func, IWin32Window parentForm, string waitingTextResource, bool bringToFront = true)
        {
            var wfp = new WaitingFormParameters() { MainTextResource = waitingTextResource, ShowCancelButton = false };
            return CallMethodAndShow(func, parentForm, wfp, bringToFront);
        }

        public static T CallMethodAndShow<T>(Func<T> func, IWin32Window parentForm, WaitingFormParameters waitingFormParameters, bool bringToFront = true)
        {
            var funcHolder = new FuncHolder<T>(func);
            var callContext = SynchronizationContext.Current;
            var parent = parentForm.Cast<Control>();
            var form = parent.FindForm();
            var userLookAndFeel = UserLookAndFeel.Default;

            // Centre of the parent, e.g. Top 100 and Height 600 give top 400; -1 marks that no
            // parent form was found, which leaves the designer's CenterParent start position.
            int top = -1; int left = -1;
            if (form != null) { top = form.Top + form.Height / 2; left = form.Left + form.Width / 2; }
            // The dialog gets its own thread and message loop; skins are loaded there and the
            // look-and-feel captured on the calling thread is copied in so the form matches the
            // caller.
            var task = STAThreadPool.QueueWorkItem(() =>
            {
                WinFormsUtils.LoadBonusSkins();
                DevExpress.LookAndFeel.UserLookAndFeel.Default.Assign(userLookAndFeel);
                
                // The holder and the caller's SynchronizationContext go to the waiting control,
                // which runs the function when the form is shown; using disposes the form after
                // ShowDialog returns.
                using (var wf = new WaitingForm(funcHolder, waitingFormParameters, callContext))
                {                
                    if (top >= 0)
                    {
                        wf.StartPosition = FormStartPosition.Manual;
                        // Centres the dialog on the parent's centre, e.g. top 400 and a form
                        // Height of 200 give Top 300.
                        wf.Top = top - wf.Height/2;
                        wf.Left = left - wf.Width / 2;
                        // The dialog is shown without an owner, so TopMost keeps it above the
                        // parent window.
                        wf.TopMost = true;
                    }
                    
                    wf.ShowDialog();
                }

                // Read on the worker thread after the dialog has closed; this becomes task.Result
                // below.
                return funcHolder.GetResult();
            });

            // Holds the calling thread here until the worker task reports completion.
            WinFormsUtils.WaitFor(() => task.IsCompleted);

            if (bringToFront && form != null)
            {
                form.BringToFront();
            }

            return task.Result;
        }

        /// <summary>
        /// Returns right after queuing the form; the caller drives it through the parameters'
        /// events and can wait on sync to know it is visible.
        /// </summary>
        public static void CallMethodAndShowWithoutWaiting(IWin32Window parentForm, WaitingFormParameters waitingFormParameters, AutoResetEvent sync, bool bringToFront = true)
        {
            // ReSharper disable once NotAccessedVariable
            var callContext = SynchronizationContext.Current;

            var parent = parentForm.Cast<Control>();
            var form = parent.FindForm();
            var userLookAndFeel = UserLookAndFeel.Default;

            int top = -1; int left = -1;
            if (form != null) { top = form.Top + form.Height / 2; left = form.Left + form.Width / 2; }
            STAThreadPool.QueueWorkItem(() =>
            {
                WinFormsUtils.LoadBonusSkins();
                DevExpress.LookAndFeel.UserLookAndFeel.Default.Assign(userLookAndFeel);

                // No function is held, so the form stays open until CloseWaitFormEvent is raised
                // or the user closes it.
                using (var wf = new WaitingForm(waitingFormParameters, sync))
                {
                    if (top >= 0)
                    {
                        wf.StartPosition = FormStartPosition.Manual;
                        wf.Top = top - wf.Height / 2;
                        wf.Left = left - wf.Width / 2;
                        wf.TopMost = true;
                    }

                    wf.ShowDialog();
                }
            });
        }

        //Если требуется вызвать формы ожидания, с уже определенными методами, вызов происходит по отображении формы.
        private void WaitingForm_Shown(object sender, EventArgs e)
        {
            // sync is signalled before any method runs, so a waiter is released even in method
            // mode.
            BringToFront();
            if (_sync != null)
            {
                _sync.Set();
            }
            if (!waitingControl1.IsMethodMode)
            {
                return;
            }
            // CallMethod is called directly inside the Shown handler, and Close follows once it
            // returns.
            waitingControl1.CallMethod();
            Close();
        }

        /// <summary>
        ///Изменяет текст подсказки формы ожидания.
        /// </summary>
        /// <param name="text">Новый текст подсказки формы</param>
        public void SetWaitingFormHint(string text)
        {
            // Invoke blocks the caller until the form's thread has applied the text.
            if (InvokeRequired)
            {
                Invoke(new Action(() => SetWaitingFormHint(text)));
                return;
            }
            lblWaitingFormHint.Text = text;
        }

        /// <summary>
        /// Закрытие формы ожидания
        /// </summary>
        public void CloseWaitForm()
        {
            if (InvokeRequired)
            {
                Invoke(new Action(CloseWaitForm));
                return;
            }
            Close();
        }

        /// <summary>
        /// Активация/деактивация кнопки Отмена
        /// </summary>
        public void EnableCancelBtn(bool enable)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<bool>(EnableCancelBtn), enable);
                return;
            }
            btnCancel.Enabled = enable;
        }

        /// <summary>
        /// Сворачивание/отображение формы
        /// </summary>
        public void HideWaitForm(bool hide)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<bool>(HideWaitForm), hide);
                return;
            }

            // Hiding only sends the form behind other windows; it stays open and visible.
            if (hide)
                SendToBack();
            else
                BringToFront();
        }

        /// <summary>
        /// Обработка нажатия на кнопку Отмена
        /// </summary>
        public void Cancel()
        {
            if (InvokeRequired)
            {
                Action action = Cancel;
                Invoke(action);
                return;
            }
            // The button is disabled before the callback runs, so further clicks cannot start the
            // cancellation again.
            lblWaitingFormHint.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup", "lblInfoTextCancellation");
            btnCancel.Enabled = false;
            if (_parameters != null && _parameters.CancelCallback != null)
            {
                _parameters.CancelCallback();
            }
        }

        /// <summary>
        ///Увеличение текущего значения progressBarControl на 1
        /// </summary>
        public void PerformStep()
        {
            if (InvokeRequired)
            {
                Invoke(new Action(PerformStep));
                return;
            }
            // Advances by the designer Step of 1 and refreshes the labels, e.g. with MaxValue 10
            // the third step passes 3 and 10 to the message.
            progressBarControl.PerformStep();
            SetMessageText();
        }

        private void SetMessageText()
        {
            // The current progress value and MaxValue are passed as extra arguments, so a resource
            // text can show progress such as 3 of 10.
            lblMainText.Text = TalbeViaResourceManager.Instance.GetString("MessagesGroup", _parameters.MainTextResource, progressBarControl.EditValue,
                                                         _parameters.MaxValue);
            // IsEmptySubText takes precedence; when it is false and no SubTextResource is given,
            // the hint keeps its current text.
            if (_parameters.IsEmptySubText)
            {
                lblWaitingFormHint.Text = string.Empty;
            }
            else if (!string.IsNullOrEmpty(_parameters.SubTextResource))
            {
                lblWaitingFormHint.Text = TalbeViaResourceManager.Instance.GetString("MessagesGroup", _parameters.SubTextResource, progressBarControl.EditValue,
                                                                      _parameters.MaxValue);
            }
        }
    }
}
