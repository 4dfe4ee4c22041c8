/*
 * Wraps a server attribute for an overlay. Construction hands both to the client AttributeView,
 * and every server-only member reads from the wrapped attribute, so only members supplied by the
 * base class can differ from the original.
 */
using TalbeVia.Repository;

namespace TalbeVia.Server.Repository
{
    using Interfaces;

    /// <summary>
    /// Серверный атрибут, видимый через оверлей: подпись, порядок вывода, видимость и роли берёт
    /// клиентское представление атрибута; здесь добавлены только серверные члены исходного атрибута.
    /// </summary>
    internal sealed class AttributeView : TalbeVia.Repository.AttributeView, IServerAttribute
    {
        internal AttributeView(IServerAttribute attribute, AttributeOverlay overlay)
            : base(attribute, overlay)
        {
        }

        /// <summary>
        /// The cast holds as long as base.Attribute returns the attribute given to the constructor,
        /// which only accepts IServerAttribute.
        /// </summary>
        public new IServerAttribute Attribute
        {
            get { return (IServerAttribute)base.Attribute; }
        }

        #region IServerAttribute

        /// <summary>
        /// Re-declared with new to expose the owner as IServerEntity; it comes from the wrapped
        /// attribute and is untouched by the overlay.
        /// </summary>
        public new IServerEntity Owner
        {
            get { return Attribute.Owner; }
        }

        public IJoin Join
        {
            get { return Attribute.Join; }
        }

        public string SQLFormatString
        {
            get { return Attribute.SQLFormatString; }
        }

        public string ExprForCreation
        {
            get { return Attribute.ExprForCreation; }
        }

        public string ExprForUpdate
        {
            get { return Attribute.ExprForUpdate; }
        }

        public string ParentFieldName
        {
            get { return Attribute.ParentFieldName; }
        }

        public bool IsAutoIncrement
        {
            get { return Attribute.IsAutoIncrement; }
        }

        public DataTypes PhysicalType
        {
            get { return Attribute.PhysicalType; }
        }

        public string CalculatedExpression
        {
            get { return Attribute.CalculatedExpression; }
        }

        #endregion
    }
}
