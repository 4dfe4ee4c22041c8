namespace TalbeVia.CommonTypes
{
    /// <summary>
    /// Название кешируемых методов сущности USER.
    /// </summary>
    public static class UserConstants
    {
        /// <summary>
        /// Имя сущности.
        /// </summary>
        public const string EntityName = "USER";

        /// <summary>
        /// Имя метода для выгрузки подразделений, системных модулей и функциональных ролей пользователя.
        /// </summary>
        public const string GetDepartmentsRecursiveMethod = "GetDepartmentsRecursive";

        /// <summary>
        /// Идентификатор пользователя системы.
        /// </summary>
        public const string UserIdParam = "UserID";
    }
}
