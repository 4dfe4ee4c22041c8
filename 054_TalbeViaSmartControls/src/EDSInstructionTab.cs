/*
 * Shows the electronic signature state of the displayed Instruction and can print it through a
 * configured report. DisplayData checks the signature through SecurityContext when security is
 * enabled, picks the newest signature record with SignState "+", resolves the signer and
 * department, turns the SignCheckResult into localized text and hands it all to edsDetails.
 * PrintEDS takes the signer, date, result and key that edsDetails currently shows, so it uses the
 * values DisplayData supplied. It finds the report through TryGetReport and opens it through the
 * window manager. The _userID field links the two display steps: DisplayData sets it and then
 * passes it to edsDetails.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces.Queries;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.GuiBase;
using TalbeVia.SmartControls.Interfaces;
using Talbevia.Client.CommonTypes;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Security.Client;
using TalbeVia.Security.Client.Interfaces;
using log4net;
using System.Reflection;

namespace TalbeVia.SmartControls
{
	/// <summary>
	/// Вкладка ЭП в карточке документа.
	/// </summary>
	public sealed partial class EDSInstructionTab : ProcessorView
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private const string CheckUser = "CheckUser";

		private const string SignUser = "SignUser";

		private const string SignDate = "SignDate";

		private const string CheckResult = "CheckResult";

		private const string EDSResultInstruction = "EDSResultInstruction";

		private const string EDSKeyID = "EDSKeyID";

		private const string InstrType = "InstrType";

		private const string Sender = "Sender";

		private const string Recipient = "Recipient";

		private const string SendDate = "SendDate";

		private const string InstrText = "InstrText";

		private const string CheckDateSS = "CheckDateSS";

		/// <summary>
		/// Starts at 0 and is assigned only in DisplayData, and only when a valid signature record
		/// is found. It is then passed to edsDetails as a Guid.
		/// </summary>
		private long _userID;

		/// <summary>
		/// Контрол с данными.
		/// </summary>
		protected override Control DataControl
		{
			get { return pnlMain; }
		}

		/// <summary>
		/// Режим загрузки.
		/// </summary>
		protected override String LoadMode
		{
			get
			{
				log.Debug("Свойство LoadMode, get");

				return "EDS";
			}
		}

		/// <summary>
		/// Конструктор без параметров для дизайнера.
		/// </summary>
		public EDSInstructionTab()
		{
			InitializeComponent();
			// The caption set in the designer is replaced here by a resource string. If the
			// resource is missing, the caption becomes an empty string.
			edsDetails.Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "groupBoxInstrEDSResult", string.Empty);
		}

		/// <summary>
		/// Отображение данных в представлении.
		/// </summary>
		protected override void DisplayData()
		{
			log.Debug("Метод DisplayData, вход");

			// Anything other than an Instruction makes the method return early. The controls keep
			// their previous text and base.DisplayData is not called.
			var displayedInstruction = DisplayedObject as Instruction;

			if (displayedInstruction == null)
			{
				log.Error("DisplayData: displayedInstruction == null");

				return;
			}

			// -результата проверки
			SignCheckResult result = 0;

			// -детальная информация о ЭП
			FullSignatureInfoEx signInfoDetail = null;

			// -ошибки
			var errorList = new List<String>();

			// -проверка ЭП, получение результата проверки
			if (SecurityContext.Current.Enabled)
			{
				// A SecurityClientException thrown by the check becomes OtherError, and its
				// message is queued. The detail step below still runs either way.
				try
				{
					result = displayedInstruction.CheckSignature();
				}
				catch (SecurityClientException secExc)
				{
					result = SignCheckResult.OtherError;
					errorList.Add(secExc.Message);
				}

				// -получение детальной информации о ЭП
				try
				{
					// Failing to read the signature details also forces OtherError, even when the
					// check above returned Success.
					var fullSicnature = displayedInstruction.Signature;

					if (fullSicnature != null)
					{
						signInfoDetail = SecurityContext.Current.GetFullSignatureInfoEx(fullSicnature);
					}
				}
				catch (SecurityClientException secExc)
				{
					result = SignCheckResult.OtherError;
					errorList.Add(secExc.Message);
				}
			}
			else
			{
				// The added text is later looked up as a resource key in the OtherError branch.
				result = SignCheckResult.OtherError;
				errorList.Add("SS_RES_SECURITYSYSTEM_DISABLED");
			}

			var attributeCollection = displayedInstruction.Attributes;
			txtType.Text = attributeCollection.GetString("InstructionTypeName");

			// The execution date is filled only for tasks and reports. For other instructions,
			// txtExecDate keeps whatever text it already had.
			if (displayedInstruction.IsTask || displayedInstruction.IsReport)
			{
				txtExecDate.Text = attributeCollection.GetString("ExecutionDate");
			}

			// -загрузка подписей
			var signatures = displayedInstruction.Signatures;
			// The signatures are loaded before Count is read, so the count and the loop below see
			// the loaded records.
			signatures.LoadGeneric(GroupAttributes.Generic);
			log.Info(string.Format("Колличество подписей: {0}", signatures.Count));

			String displayedSignUser = null;
			String department = null;

			if (signatures.Count > 0)
			{
				IBusinessObject signRecord = null;

				foreach (var record in signatures)
				{
					log.Info(string.Format("Подпись: state {0}, дата {1}, операция {2}",
						record.Attributes.GetString("SignState"), record.Attributes.GetDateTime(SignDate), record.Attributes.GetString("OperationName")));
					// Keeps the "+" record with the latest SignDate. The comparison is strict, so
					// when two records have the same date the earlier one in the list is kept.
					// Example: "+" at 10:00, "-" at 12:00 and "+" at 11:00 selects the 11:00
					// record.
					if (record.Attributes.GetString("SignState") == "+")
					{
						if (signRecord == null || signRecord.Attributes.GetDateTime(SignDate) < record.Attributes.GetDateTime(SignDate))
						{
							signRecord = record;
						}
					}
				}

				if (signRecord != null)
				{
					txtOperation.Text = signRecord.Attributes.GetString("OperationName");

					// When the physical and logical users differ, the record was signed on
					// someone's behalf. With the fallback format, PhysicalUser "A" and LogicalUser
					// "B" give "A/за B".
					if (CommonUtils.ObjectsEqual(signRecord.Attributes["PhysicalUserID"], signRecord.Attributes["LogicalUserID"]))
					{
						displayedSignUser = signRecord.Attributes.GetString("PhysicalUser");
					}
					else
					{
						displayedSignUser = string.Format(
							TalbeViaResourceManager.Instance.GetString("FormsGroup", "SignedInDeputyMode", "{0}/за {1}"),
							signRecord.Attributes.GetString("PhysicalUser"),
							signRecord.Attributes.GetString("LogicalUser"));
					}

					// PhysicalUserID is read as a decimal and cast to long. It is then used to
					// load the USER object, which gives the department name.
					_userID = (long)signRecord.Attributes.GetDecimal("PhysicalUserID");
					var user = ObjectManager.Instance.GetBusinessObject(_userID, "USER");
					department = user.Attributes.GetString("DepartmentName");
				}
				else
				{
					// Records exist but none has SignState "+", so the check result is overridden
					// to NoSign. When there are no records at all, the result from the check is
					// kept.
					result = SignCheckResult.NoSign;
				}
			}

			// -подпись ключем и результат проверки
			String displayedResult;

			// Maps each result to localized text. NoSign also disables the print button.
			switch (result)
			{
				case SignCheckResult.Success:
					displayedResult = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "SSOk");
					break;
				case SignCheckResult.SignInvalid:
					displayedResult = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "SSWrongSignature");
					break;
				case SignCheckResult.NoSign:
					displayedResult = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "txtNoSignature");
					btnPrint.Enabled = false;
					break;
				case SignCheckResult.NotSignedByServer:
					displayedResult = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "txtNotSignedByServer");
					break;
				case SignCheckResult.OtherError:
					displayedResult = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "SS_RES_DEFAULT");

					if (errorList.Count > 0)
					{
						for (var i = 0; i < errorList.Count; i++)
						{
							// Each entry is used as a resource key, with itself as the fallback.
							// Messages that are not keys stay unchanged.
							errorList[i] = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", errorList[i], errorList[i]);
						}
					}

					// When errors were collected, the default text set above is replaced by the
					// joined, localized error messages.
					if (errorList.Count > 0)
					{
						displayedResult = StringUtils.Join(errorList);
					}
					break;
				// Any result value not handled above throws, so edsDetails is never given an
				// unmapped result.
				default:
					throw new BusinessLayerException("Неожиданное значение SignCheckResult", log);
			}

			edsDetails.DisplayInfo(
				result,
				GuidHelper.GetGuid(_userID),
				displayedSignUser,
				department,
				signInfoDetail,
				displayedResult);

			// The base display runs only after this tab's own fields and edsDetails have been
			// filled.
			base.DisplayData();

			log.Debug("Метод DisplayData, выход");
		}

		/// <summary>
		/// Инициализация панелей инструментов.
		/// </summary>
		/// <param name="manager">Менеджер с панелью инструментов.</param>
		public override void InitializeBars(IBarManagerSafe manager)
		{
			base.InitializeBars(manager);
			// edsDetails gets the same bar manager so it can set up its own toolbar items.
			edsDetails.InitializeBars(manager);
		}

		private void btnPrint_Click(object sender, EventArgs e)
		{
			PrintEDS();
		}

		/// <summary>
		/// Вывод ЭП поручения в отчет
		/// </summary>
		public void PrintEDS()
		{
			// Printing does nothing unless an Instruction is displayed.
			if (!(DisplayedObject is Instruction))
			{
				return;
			}

			IBusinessObject report;

			// TryGetReport has already shown an error message whenever it returns false.
			if (!TryGetReport(out report))
			{
				return;
			}

			var reportId = report.Attributes.GetInt("ID");

			ReportParameters rawReportParameters;

			try
			{
				// Only a missing template directory or a missing template file is handled here,
				// each with its own message. Any other exception propagates to the caller.
				rawReportParameters = (ReportParameters)SessionContext.CurrentContext.DataSource.GetNewReportParameters(reportId, string.Empty);
			}
			catch (GetReportParamDirNotFoundException exc)
			{
				log.Error("Ошибка печати ЭП поручения. Не найдена директория шаблонов отчетов.", exc);

				ResourceMessageBox.ShowError(this, "errTemplateDirNotFound");

				return;
			}
			catch (GetReportParamFileNotFoundException exc)
			{
				log.Error("Ошибка печати ЭП поручения. Не найден шаблон отчета.", exc);

				ResourceMessageBox.ShowError(this, "errTemplateFileNotFound");

				return;
			}

			// The builder combines the current session user with the signature values that
			// edsDetails currently shows.
			var builder = new ReportParametersBuilder(rawReportParameters);
			builder.ReportID = reportId;
			builder.UserID = GuidHelper.GetGuid(ObjectManager.Instance.CurrentUser.UserID);
			builder.PhysicalUserID = GuidHelper.GetGuid(ObjectManager.Instance.CurrentUser.PhysicalUserID);
			builder.SelectedObjectID = ((Instruction)DisplayedObject).ID;
			builder.SignUser = edsDetails.User;
			builder.SignDate = edsDetails.SignDate;
			builder.SignCheckResult = edsDetails.EDSResult;
			builder.SignKeyID = edsDetails.Key;

			// -если безопасность включена
			if (SecurityContext.Current.Enabled)
			{
				// Certificate numbers are added as hex strings. A failure here is only logged, so
				// the report is still built without them.
				try
				{
					var instruction = DisplayedObject as Instruction;

					// -если подпись есть
					var fullSicnature = instruction.Signature;

					if (fullSicnature != null)
					{
						// -номер клюца клиента
						var fullSignatureInfo = SecurityContext.Current.GetFullSignatureInfoEx(instruction.Signature);

						builder.UserCertificateNumber = StringUtils.ToHexString(fullSignatureInfo.UserSignature.CertificateNumber);

						// -номер клюца сервера
						builder.ServerCertificateNumber = StringUtils.ToHexString(fullSignatureInfo.ServerSignature.CertificateNumber);
					}
				}
				catch (SecurityClientException ex)
				{
					log.ErrorFormat("PrintEDS: ошибка получения номера сертификата. {0}", ex.Message);
				}
			}

			var parameters = builder.Build();

			var reportTemplateInfo = new ReportTemplateInfo
			{
				Id = reportId,
				ReportTypeId = report.Attributes.GetInt("ReportTypeID"),
				Name = report.Attributes.GetString("Name")
			};

			// The report is opened with this tab as the owner, using the built parameters and the
			// template identity.
			BaseView.WindowManager.FormAndShowReport(this, reportTemplateInfo, parameters, null);
		}

		private bool TryGetReport(out IBusinessObject report)
		{
			report = null;

			// The report ID comes from the OPTIONS vocabulary entry named ESignMailReportID. Its
			// Value must be a positive number.
			IQueryBuilder options = VocabulariesLists.Instance["OPTIONS"].Where("Name", "ESignMailReportID");

			if (options.Count <= 0 || options[0].Attributes.GetInt("Value") <= 0)
			{
				ResourceMessageBox.ShowError(this, "errMailEDSReportNotPointed");
				return false;
			}

			var reportId = options[0].Attributes.GetInt("Value");
			// The ID is looked up in REPORTS. A configured ID with no matching report is reported
			// as a separate error.
			report = VocabulariesLists.Instance["REPORTS"][new CompoundKey(reportId)];

			if (report == null)
			{
				ResourceMessageBox.ShowError(this, "errUnknownReportTemplate");
				return false;
			}

			return true;
		}
	}
}
