namespace TalbeVia.Repository
{
    /// <summary>
    /// Запись ограничения в строку в виде вызова на самом ограничении.
    /// </summary>
    public static class ConstraintExtensions
    {
        public static string ConstraintSave(this IConstraint constraint)
        {
            return ConstraintSaver.ConstraintSave(constraint);
        }
    }
}
