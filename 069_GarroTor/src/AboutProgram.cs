/*
 * Fills an about dialog when it loads. The caller sets IsBatchMode before showing the form, and
 * the Load handler uses that flag to pick the window title and program name. It also takes the
 * version from the application's product version and rewrites the contact and notice labels.
 * Clicking the site or e-mail link passes a URL or mailto request to the shell.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;

namespace GarroTor
{
    public partial class AboutProgram : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// This flag is read only in the Load handler, so it must be set before the form is shown;
        /// changing it later does not retitle an open dialog.
        /// </summary>
        bool _isBatchMode = false;

        public AboutProgram()
        {
            InitializeComponent();
        }

        public bool IsBatchMode
        {
            get { return _isBatchMode; }
            set { _isBatchMode = value; }
        }

        private void labelControl8_Click(object sender, EventArgs e)
        {

        }

        private void AboutProgram_Load(object sender, EventArgs e)
        {
            // Обновляем текст
            if (_isBatchMode)
            {
                this.Text = "О программе TalbeVia: Пакетное cканирование документов";
                ProgramNameLbl.Text = "TalbeVia: Пакетное сканирование документов";
            }
            else
            {
                this.Text = "О программе TalbeVia: Сканирование документов";
                ProgramNameLbl.Text = "TalbeVia: Сканирование документов";
            }

            VersionLbl.Text = "Версия " + Application.ProductVersion;

            AttentionLbl.Text = "Внимание! Данная программа защищена законами об авторских правах и международными соглашениями. " +
                                "Незаконное воспроизведение или распространение программы или любой ее части влечет за собой гражданскую " +
                                "и уголовную ответственность.";

            TelLbl.Text = "тел. +7 (000) 000-0000";
            FaksLbl.Text = "факс +7 (000) 000-0001";
            EmailLbl.Text = "e-mail: support@scan-vendor.example";
            SiteLbl.Text = "www.scan-vendor.example";
            CopyrightLbl.Text = "© 2005-2010 ЗАО «Разработчик»";
            RihgtsLbl.Text = "Все права защищены";
        }

        private void OKButton_Click(object sender, EventArgs e)
        {

        }

        private void SiteLbl_Click(object sender, EventArgs e)
        {
            Process.Start("http://www.scan-vendor.example/");
        }

        private void EmailLbl_Click(object sender, EventArgs e)
        {
            // The mailto URI carries a preset subject and body, so the default mail client opens a
            // prefilled message.
            Process.Start("mailto:support@scan-vendor.example?subject=Вопрос.&Body=У меня следующий вопрос.");
        }

    }
}
