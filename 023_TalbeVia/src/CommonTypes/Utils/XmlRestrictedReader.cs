/*
 * Wraps an XML reader with validation turned off. The wrapper reports end of input once it reaches
 * an end tag at or above a set depth, so a caller can stop at the end of one element.
 */
using System.Xml;

namespace TalbeVia.CommonTypes.Utils
{
    /// <summary>
    /// Ограниченный ридер.
    /// Помимо собственно чтения, дополнительно останавливает чтение
    /// при достижении конца узла , если был достигнут заранее определенный уровень,
    /// следуя Depth.
    /// </summary>
    public class XmlRestrictedReader : XmlWrappingReader
    {
        /// <summary>
        /// Sets the validation type to None on fresh settings; the constructor wraps its source
        /// through this.
        /// </summary>
        public static XmlReader CreateNonValidatedReader(XmlReader reader)
        {
            XmlReaderSettings readerSettings = new XmlReaderSettings();
            readerSettings.ValidationType = ValidationType.None;

            return XmlReader.Create(reader, readerSettings);
        }

        /// <summary>
        /// Устанавливаемый уровень.
        /// </summary>
        private volatile int restriction;

        public int FixedDepth
        {
            get { return restriction; }
            set { restriction = value; }
        }

        public XmlRestrictedReader(XmlReader source)
            : base(XmlRestrictedReader.CreateNonValidatedReader(source))
        { }

        public override bool EOF
        {
            get
            {
                int r = FixedDepth;
                // Zero or less, including the field's default of 0, turns the depth limit off.
                if (r > 0)
                {
                    // With FixedDepth 2, an end tag at depth 2 or 1 ends reading; one at depth 3
                    // does not.
                    return base.EOF || (base.Depth <= r && base.NodeType == XmlNodeType.EndElement);
                }
                else
                {
                    return base.EOF;
                }
            }
        }

        public override bool Read()
        {
            // Checks the overridden EOF first, so reading stops on the limiting end tag instead of
            // moving past it.
            if (EOF)
            {
                return false;
            }

            return base.Read();
        }
    }
}
