namespace TalbeVia.Designer.Interfaces {

    /// <summary>
    /// Класс, реализующий этот интерфейс, может выводить сообщения на заставку в процессе аутентификации.
    /// </summary>
    public interface IAuthenticationLogger {
        /// <summary>
        /// Shows a progress message on the splash screen during authentication.
        /// </summary>
        void SetSplashMessage(string message);
    }
}
