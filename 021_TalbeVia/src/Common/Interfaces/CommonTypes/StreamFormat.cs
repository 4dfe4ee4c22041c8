/*
 * Packs stream-format settings into one 32-bit integer; only RawData crosses the data contract,
 * and FormatVersion reads and writes the low eight bits of it through a BitVector32 section.
 */
using System.Runtime.Serialization;

namespace TalbeVia.Common.Interfaces.CommonTypes
{
    [DataContract]
    public struct StreamFormat
    {

        /// <summary>
        /// A section with maximum 0xFF covers bits 0 to 7, the version field.
        /// </summary>
        private static readonly System.Collections.Specialized.BitVector32.Section
            formatSection = System.Collections.Specialized.BitVector32.CreateSection((short)0x00FF);

        private static readonly StreamFormat
            _default = new StreamFormat() { FormatVersion = 2 };


        private System.Collections.Specialized.BitVector32 _rawData;

        [DataMember]
        public int RawData
        {
            get
            {
                return _rawData.Data;
            }
            set
            {
                // Replaces all 32 bits at once, including any beyond the version field.
                _rawData = new System.Collections.Specialized.BitVector32(value);
            }
        }

        /* data format:
         * b0..b7 - format version. min: 2. for old formats: not set (0)
         ***/

        public int FormatVersion
        {
            get
            {
                return _rawData[formatSection];
            }
            set
            {
                _rawData[formatSection] = value;
            }
        }


        /// <summary>
        /// Returns a copy of the cached struct, so changing the result leaves Default at version 2.
        /// </summary>
        public static StreamFormat Default
        {
            get
            {
                return _default;
            }
        }

    }
}
