/*
 * Shows a signature check result in a read-only, unfocusable image combo box: the constructor
 * gives each designer item an icon from the shared image manager, the Value setter selects the
 * item for a SignCheckResult, and Text reports what the combo then displays.
 */
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.GuiBase;
using TalbeVia.Security.Client.Interfaces;

namespace TalbeVia.SmartControls
{
	public sealed partial class SignatureCheckResult : XtraUserControl
	{
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Icon names paired by position with the five designer items; order and count must match
		/// the item list, or the constructor indexes past this array.
		/// </summary>
		private readonly string[] _imageNames = { "CorrectIco", "IncorrectIco", "NotCertifiedIco", "NotCheckedIco", "CheckErrorIco" };

		public SignatureCheckResult()
		{
			InitializeComponent();

			cboEditSignatureCheckResult.Properties.SmallImages = ImageManager.Instance.SmallImages;

			int i = 0;
			foreach (DevExpress.XtraEditors.Controls.ImageComboBoxItem item in cboEditSignatureCheckResult.Properties.Items)
			{
				item.ImageIndex = ImageManager.Instance["FormsGroup" , _imageNames[i]];
				i++;
			}
		}

		public SignCheckResult Value
		{
			set
			{
				// Indexes 0 to 4 follow the designer item order; any value outside these five
				// cases throws rather than keeping the previous selection.
				switch (value)
				{
					case SignCheckResult.Success:
						{
							cboEditSignatureCheckResult.SelectedIndex = 0;
							break;
						}
					case SignCheckResult.SignInvalid:
						{
							cboEditSignatureCheckResult.SelectedIndex = 1;
							break;
						}
					case SignCheckResult.NotSignedByServer:
						{
							cboEditSignatureCheckResult.SelectedIndex = 2;
							break;
						}
					case SignCheckResult.NoSign:
						{
							cboEditSignatureCheckResult.SelectedIndex = 3;
							break;
						}
					case SignCheckResult.OtherError:
						{
							cboEditSignatureCheckResult.SelectedIndex = 4;
							break;
						}
					default:
						{
							throw new BusinessLayerException("Неожиданное значение результата проверки подписи: " + value, log);
						}
				}
			}
	
		}

		/// <summary>
		/// Getter-only override returning the text the inner combo box currently shows.
		/// </summary>
		public override string Text
		{
			get
			{
				return cboEditSignatureCheckResult.Text;
			}
		}
	}
}
