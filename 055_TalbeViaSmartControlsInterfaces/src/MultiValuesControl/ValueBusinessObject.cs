/*
 * Two immutable values that link a display name to a business object; RecognizedObjectData also
 * carries extra text.
 */
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.SmartControls.Interfaces.MultiValuesControl
{
    public struct RecognizedObjectData
    {
        public readonly string Name;
        public readonly string AdvancedText;
        public readonly IBusinessObject BusinessObject;

        public RecognizedObjectData(IBusinessObject businessObject, string name, string advancedText)
        {
            Name = name;
            BusinessObject = businessObject;
            AdvancedText = advancedText;
        }
    }

    public struct ValueBusinessObject
    {
        /// <summary>
        /// Chaining to this() assigns every field its default first, so the struct's
        /// auto-properties can be set in the body as C# struct constructors require.
        /// </summary>
        public ValueBusinessObject(string name, IBusinessObject businessObject) : this()
        {
            Name = name;
            BusinessObject = businessObject;
        }

        public string Name { get; private set; }

        public IBusinessObject BusinessObject { get; private set; }
    }
}
