namespace TalbeVia.Server.Repository
{
    using TalbeVia.Repository;
    using Interfaces;

    /// <summary>
    /// Проверка и восстановление серверных атрибутов и сущностей после построения, а также
    /// установка длины атрибута. Атрибутам без собственного описания колонки построитель не нужен.
    /// </summary>
    internal static class AttributeBuilder
    {
        private class AttributeBuildable : IBuildable
        {
            private readonly Attribute attr;

            public AttributeBuildable(Attribute attr) { this.attr = attr; }

            public bool IsValid
            {
                get { return attr.IsValid; }
                set { attr.IsValid = value; }
            }

            public bool Repair()
            {
                return attr.Repair();
            }
        }

        private class EntityBuildable : IBuildable
        {
            private readonly Entity entity;

            public EntityBuildable(Entity entity) { this.entity = entity; }

            public bool IsValid
            {
                get { return entity.IsValid; }
                set { entity.IsValid = value; }
            }

            public bool Repair()
            {
                return entity.Repair();
            }
        }

        public static IBuildable GetBuilder(object something)
        {
            if (something is Attribute) return new AttributeBuildable((Attribute)something);
            if (something is Entity) return new EntityBuildable((Entity)something);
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
