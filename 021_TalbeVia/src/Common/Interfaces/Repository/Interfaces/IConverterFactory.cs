using System.ComponentModel;

namespace TalbeVia.Common.Interfaces.Repository.Interfaces
{
    /// <summary>
    /// Источник настоящих преобразователей для MemberConverter и ChildConverter
    /// </summary>
    public interface IConverterFactory
    {
        TypeConverter MemberConverter { get; }

        TypeConverter ChildConverter { get; }

        TypeConverter CustomFilterConverter { get; }
    }
}
