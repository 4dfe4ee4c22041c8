/*
 * The base view contract. CanDisplayObject tells whether a view accepts an object, DisplayedObject
 * holds that object, and the object's data is loaded synchronously or asynchronously under an
 * IConstraint.
 */
using System.Windows.Forms;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Repository;
using TalbeVia.CommonTypes;

namespace TalbeVia.SmartControls.Interfaces
{
    public interface IView
    {
        bool CanDisplayObject(IDocumentViewDocument objectToDisplay);

        IDocumentViewDocument DisplayedObject { get; set; }

        /// <summary>
        /// Синхронное отображение обьекта отображения.
        /// </summary>
        void LoadObjectDataSync(IConstraint constraint);

        /// <summary>
        /// Асинхронное отображение объекта отображения. 
        /// </summary>
        void LoadObjectDataAsync(IConstraint constraint);
    }
}
