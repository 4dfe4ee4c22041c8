namespace TalbeVia.BusinessObjects
{
    /// <summary>
    /// Level of rights separation applied to receivers. The values go from no limits up to full
    /// separation.
    /// </summary>
    public enum ReceiversLimitType
    {
        /// <summary>
        /// Без ограничения на создание 
        /// </summary>
        Unlimited,
        /// <summary>
        /// Неполное разграничение прав
        /// </summary>
        PartlyLimited,
        /// <summary>
        /// Полное разграничение прав
        /// </summary>
        FullLimited

    }

}
