namespace TalbeVia.Server.Repository
{
    using TalbeVia.Repository;
    using Interfaces;

    /// <summary>
    /// Проверка и восстановление серверных атрибутов и сущностей после построения, а также
    /// установка длины атрибута.
    /// </summary>
    internal static class AttributeBuilder
    {
        /// <summary>
        /// Атрибут и сущность проверяются и восстанавливаются сами; прочим построитель не нужен.
        /// </summary>
        public static IBuildable GetBuilder(object something)
        {
            if (something is Attribute || something is Entity) return (IBuildable)something;
            return null;
        }

        public static void SetLength(this IAttribute attribute, int value)
        {
            Attribute attr = attribute as Attribute;
            if (attr != null)
            {
                attr.SetLength(value);
                return;
            }
            LinkedAttribute linkattr = attribute as LinkedAttribute;
            if (linkattr != null)
            {
                linkattr.SetLength(value);
            }
        }
    }
}
