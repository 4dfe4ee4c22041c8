/*
 * Holds one instance of each of three type converters. Each is created with the factory and
 * returned as the same reference on every property read, so all callers of one factory share them.
 * Nothing here replaces or disposes them.
 */
using System.ComponentModel;
using TalbeVia.Common.Interfaces.Repository.Interfaces;

namespace TalbeVia.SmartForms
{
    /// <summary>
    /// Отдает преобразователи репозитория для свойств-членов и свойств-списков карточки
    /// </summary>
    public class ConverterFactory : IConverterFactory
    {
        private readonly TypeConverter memberConverter = new TalbeVia.Repository.MemberConverter();
        private readonly TypeConverter childConverter = new TalbeVia.Repository.ChildConverter();
        private readonly TypeConverter customFilterConverter = new TalbeVia.VisualControls.TypeConverters.CustomFilterConverter();

        public TypeConverter MemberConverter
        {
            get { return memberConverter; }
        }

        public TypeConverter ChildConverter
        {
            get { return childConverter; }
        }

        public TypeConverter CustomFilterConverter
        {
            get { return customFilterConverter; }
        }
    }
}
