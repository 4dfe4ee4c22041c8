/*
 * Adapts repository objects to IBuildable so callers can read or reset validity and request repair
 * without knowing the concrete type. GetBuilder wraps an Attribute or an Entity in a private
 * forwarding adapter. SetLength passes a length change to whichever concrete attribute type an
 * IAttribute actually is.
 */
namespace TalbeVia.Repository
{
    using TalbeVia.Repository.Interfaces;

    /// <summary>
    /// Form attributes/entities that are building
    /// </summary>
    /// <remarks>
    /// This is not bulletproof, but at least is also catches possible form entities members (and not just root entities)
    /// </remarks>
    internal static class AttributeBuilder
    {

        /// <summary>
        /// Forwards each IBuildable call to the wrapped Attribute, so validity and repair state
        /// stay on the attribute, not on the adapter.
        /// </summary>
        private class AttributeBuildable : IBuildable
        {
            Attribute attr;

            public AttributeBuildable(Attribute attr) { this.attr = attr;}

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

        /// <summary>
        /// Same forwarding as AttributeBuildable, but for an Entity.
        /// </summary>
        private class EntityBuildable : IBuildable
        {
            Entity attr;

            public EntityBuildable(Entity attr) { this.attr = attr; }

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


        public static IBuildable GetBuilder(object something)
        {
            if (something is Attribute) return new AttributeBuildable((Attribute)something);
            if (something is Entity) return new EntityBuildable((Entity)something);
            // Linked, view and detail attributes return null, as do null and any other object, so
            // callers must check the result.
            if (something is LinkedAttribute || something is ViewAttribute || something is DetailAttribute) return null;
            return null;
        }

        /// <summary>
        /// The casts are tried in the order Attribute, LinkedAttribute, DetailAttribute, and the
        /// first match gets the value. Any other implementation, such as AttributeView, or a null
        /// argument, is left unchanged with no error.
        /// </summary>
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
                return;
            }
            DetailAttribute detattr = attribute as DetailAttribute;
            if (detattr != null)
            {
                detattr.SetLength(value);
                return;
            }
        }
    }
}
