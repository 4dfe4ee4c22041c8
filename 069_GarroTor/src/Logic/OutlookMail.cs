using Outlook = Microsoft.Office.Interop.Outlook;

namespace GarroTor.Logic
{
    /// <summary>
    /// Письмо с вложенным документом через Outlook.
    /// </summary>
    public class OutlookMail
    {
        /// <summary>
        /// Создает в Outlook письмо с файлом attachment и открывает его для отправки.
        /// </summary>
        /// <param name="presenter">Презентер, документ которого отправляется.</param>
        public void addToOutBox(string to, string subject, string body, string attachment, FormPresenter presenter)
        {
            var application = new Outlook.Application();
            var mail = (Outlook.MailItem)application.CreateItem(Outlook.OlItemType.olMailItem);
            mail.To = to;
            mail.Subject = subject;
            mail.Body = body;
            mail.Attachments.Add(attachment);
            mail.Display(false);
        }
    }
}
