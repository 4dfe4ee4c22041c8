using System;
using System.Windows.Forms;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces;
using TalbeVia.Repository;

namespace TalbeVia.VisualControls.Interfaces
{
    /// <summary>
    /// View that edits a single attribute value.
    /// </summary>
    public interface IAttributeView : IControlledView
    {
        IDataMember Attribute { get; set; }
        bool EditMode { get; set; }
        bool ReadOnly { get; set; }
        /// <summary>
        /// Controls whether the value is still sent while the view is read-only.
        /// </summary>
        bool SendIfReadOnly { get; set; }
        AttributeValue Value { get; set; }
        bool RequiredAttribute { get; set; }  // this attribute is required or not
        string RequiredAttributeName { get; set; } // this NAME is required or not (need to be unique for each atr of view)
        int MaxLength { get; set; }
        /// <summary>
        /// Checks the entered value, including required and length rules, and returns whether it is
        /// valid.
        /// </summary>
        bool ValidateData();
    }
}
