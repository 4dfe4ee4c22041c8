/*
 * Shows a sample alert with fixed text and a test icon, so a caller can preview the display delay
 * and transparency passed to the constructor.
 */
using System.Drawing;
using System.Windows.Forms;
using TalbeVia.GuiBase;

namespace TalbeVia.SmartControls.Notify
{
    #region TestNotify

    public class TestNotify : BaseNotifyControl
    {
        #region Constructor

        /// <summary>
        /// The speed argument goes to AutoFormDelay unchanged. The size and the single-window
        /// setting match those of InstructionNotify.
        /// </summary>
        public TestNotify(int speed, int transparency)
        {
            Size = new Size(342, 107);
            SingleWindow = true;
            AutoFormDelay = speed;
            Transparency = transparency;
            ShowPinButton = false;
        }

        #endregion

        #region Properties
        private static Image TestIcon
        {
            get
            {
                if (WinFormsUtils.DesignModeRight)      // Для предотвращения вызова раноее чем будет готов ImageManager а это происходит при рисовании
                {
                    return null;
                }

                return ImageManager.Instance.LargeImages.Images[ImageManager.Instance["FormsGroup", "NotifyInstrTest"]];
            }
        }

        #endregion    
    
        #region Public function
        /// <summary>
        /// No caption or subject is given, only the fixed sample text and the icon, which is null
        /// at design time.
        /// </summary>
        public void Show()
        {
            Show(null, null, null, "Пример уведомления.", TestIcon);
        }
        #endregion
    }
    #endregion
}
