using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Reflection;

using log4net;

using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraTreeList;

using Microsoft.Office.Interop.Outlook;

using GarroTor.Properties;
using GarroTor.ChildForm;

using FenreMex.Communication;
using FenreMex.Info;
using FenreMex.Misc;
using FenreMex.Processor;
using FenreMex.Processor.Plugin;
using FenreMex.HotKey;
using FenreMex.Barcode;
using FenreMex.API;
using FenreMex.Source.Scanner;
using FenreMex.Source.File;

using GarroTor.Logic;
using GarroTor.Logic.Interface;

using TalbeVia.Common.Interfaces.Data;




namespace GarroTor
{
    public partial class MainForm : RibbonForm, IMainForm, IMessageFilter, IForm
    {

        /// <summary>
        /// Logs go to the named "FenreMexLogRepository" repository rather than the default one, so
        /// that repository must be configured or this form's output is not written.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger("FenreMexLogRepository", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #region Делегаты


       #endregion Делегаты


        #region Внутренние типы

        /// <summary>
        /// Parameterless callback type exposed for save notifications.
        /// </summary>
        public delegate void OnSaveEventDelegate();

        #endregion Внутренние типы
    }
}
