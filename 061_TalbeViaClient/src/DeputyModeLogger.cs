using System;
using System.Windows.Forms;
using TalbeVia.GuiBase;

namespace TalbeVia.Client
{
	/// <summary>
	/// Журнал входа в режим работы за доверителя: сообщения передаёт основному журналу, а при ошибке
	/// спрашивает, продолжать ли запуск под своим именем (ContinueInitialization).
	/// </summary>
	public class DeputyModeLogger : IAuthenticationLogger
	{
		private readonly string _reason;
		private readonly IAuthenticationLogger _logger;
		private readonly string _deputyUserName;

		/// <param name="reason">Текст причины для вопроса; null - имя ресурса ошибки.</param>
		/// <param name="logger">Основной журнал входа.</param>
		/// <param name="deputyUserName">Имя доверителя (или текст, если его не нашли).</param>
		public DeputyModeLogger(string reason, IAuthenticationLogger logger, string deputyUserName)
		{
			_reason = reason;
			_logger = logger;
			_deputyUserName = deputyUserName;
		}

		/// <summary>
		/// После ошибки: пользователь согласился продолжить запуск под своим именем.
		/// </summary>
		public bool ContinueInitialization { get; private set; }

		public void SetSplashText(string resourceName)
		{
			_logger.SetSplashText(resourceName);
		}

		public void ShowError(string resourceName)
		{
			AskContinue(resourceName);
		}

		public void ShowError(string captionResourceName, string messageResourceName)
		{
			AskContinue(messageResourceName);
		}

		public void ShowError(string resourceName, params object[] args)
		{
			AskContinue(resourceName);
		}

		public void ShowException(Exception e)
		{
			_logger.ShowException(e);
			AskContinue(null);
		}

		public void ShowException(string captionText, string text, string textDetails, Exception e)
		{
			_logger.ShowException(captionText, text, textDetails, e);
			AskContinue(null);
		}

		public void ShowWarningOK(string captionResourceName, string resourceName)
		{
			_logger.ShowWarningOK(captionResourceName, resourceName);
		}

		public DialogResult ShowQuestion(string resourceName, params object[] args)
		{
			return _logger.ShowQuestion(resourceName, args);
		}

		public MessageDisplayModes ShowLicenceExpiration(int daysLeft)
		{
			return _logger.ShowLicenceExpiration(daysLeft);
		}

		private void AskContinue(string resourceName)
		{
			string reason = _reason ?? TalbeViaResourceManager.Instance.GetString("MessagesGroup", resourceName, resourceName ?? string.Empty);
			ContinueInitialization = _logger.ShowQuestion("qstDeputyModeFailed", _deputyUserName, reason) == DialogResult.Yes;
		}
	}
}
