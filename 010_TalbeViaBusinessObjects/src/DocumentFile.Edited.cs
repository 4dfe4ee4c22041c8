namespace TalbeVia.BusinessObjects
{
    public sealed partial class DocumentFile
    {
        /// <summary>
        /// Путь редактируемой копии файла (реквизит EditPath, записывается <see cref="SetEditPath"/>); null, если его нет.
        /// </summary>
        public string EditPath
        {
            get { return Attributes.Contains("EditPath") ? Attributes.GetString("EditPath") : null; }
        }

        /// <summary>
        /// Отмечает файл как выданный текущему пользователю на редактирование, чтобы к нему применялись
        /// возврат и отмена редактирования (файлы из списка редактируемых пользователем).
        /// </summary>
        public void SetCheckedOut()
        {
            CheckedOut = true;
        }
    }
}
