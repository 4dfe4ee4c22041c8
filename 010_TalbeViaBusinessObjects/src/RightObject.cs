/*
 * Entity loaded and saved through the ViewableObject base. Load runs the base load first and, only
 * while the object is still in the Created state, asks DataSource for its object list using the
 * schema's entity group and members plus the saved constraint. ReceiveData is the callback for
 * that list. FillObjectData adds extra attributes for deletes and updates on top of what the base
 * writes. DeleteFromList detaches the object from a parent document's RIGHTOBJECTS list without
 * deleting the object itself.
 */
using System;
using System.Reflection;
using System.Data;
using System.Windows.Forms;
using System.Diagnostics;

using log4net;

using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Repository;
using TalbeVia.CommonTypes;

using Talbevia.Client.CommonTypes;

using CC = TalbeVia.Common.Interfaces.CommonTypes;


namespace TalbeVia.BusinessObjects
{
    /// <summary>
    /// Класс, представляющий объект "Захват права"
    /// </summary>

    [EntityName("RIGHTOBJECT")]
    public class RightObject : ViewableObject
    {
        private static ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// ctor, accepting a DataRow
        /// </summary>
        /// <param name="objectData"></param>
        public RightObject(DataRow objectData)
            : base(objectData)
        {
            log.Debug("Конструктор RightObject, принимающий строку данных");
        }

        /// <summary>
        /// ctor, accepting an ID
        /// </summary>
        /// <param name="objectID"></param>
        public RightObject(long objectID)
            : base(objectID)
        {
            log.Debug("Конструктор RightObject, принимающий идентификатор");
        }

        /// <summary>
        /// Имя типа контейнера
        /// </summary>
        protected string ContainerType
        {
            // Fixed container type name for this entity.
            get { return "OBJECT"; }
        }

        /// <summary>
        /// Загружает данные с указанной схемой
        /// </summary>
        /// <param name="loadSchema"></param>
        /// <param name="constraint"></param>
        /// <param name="sync"></param>
        /// <param name="asyncCallback"></param>
        /// <param name="asyncState"></param>
        public override void Load(ILoadSchema loadSchema, IConstraint constraint, Boolean sync, EventHandler<AsyncLoadEventArgs> asyncCallback, Object asyncState)
        {
            // The base load runs first, so the State check below sees the state the base leaves
            // behind.
            base.Load(loadSchema, constraint, sync, asyncCallback, asyncState);

            // The list request is made only for objects still in the Created state.
            if (this.State == ObjectState.Created)
            {
                // The constraint is converted by ConstraintSaver before sending, and the sync flag
                // is passed through unchanged.
                DataSource.GetObjectsList(
                  ObjectType,
                  -1,
                  -1,
                  loadSchema.EntityGroup,
                  loadSchema.EntityMembersName,
                  ConstraintSaver.ConstraintSave(constraint),
                  null,
                  new DataSetCallback(ReceiveData),
                  sync);
            }
        }

        protected override void FillObjectData(IObjectBuilder objectBuilder, string action, params string[] excludeAttributes)
        {
            // The base fills its attributes first, so the assignments below overwrite any values
            // it wrote under the same keys.
            base.FillObjectData(objectBuilder, action, excludeAttributes);

            // Actions are matched by exact, case-sensitive string; any other action gets only the
            // base attributes.
            if (action == "DELETE")
            {
                objectBuilder["Member"] = Attributes["Member"];
            }

            // An update sends the member, member ID, right ID and deny flag; a delete sends only
            // the member.
            if (action == "UPDATE")
            {
                objectBuilder["Member"] = Attributes["Member"];
                objectBuilder["MemberID"] = Attributes["MemberID"];
                objectBuilder["RightID"] = Attributes["RightID"];
                objectBuilder["DenyRight"] = Attributes["DenyRight"];
            }
        }

        /// <summary>
        /// Удаляет этот объект из списка объектов, переданного в аргументе, без удаления его самого
        /// </summary>
        /// <param name="displayedObject"></param>
        public void DeleteFromList(IDocumentViewDocument displayedObject)
        {
            var assignor = displayedObject as ObjectListSupplierEx;

            // Returns quietly if the document is not an ObjectListSupplierEx, has no RIGHTOBJECTS
            // entry, or that list's content is null; the || order keeps the cast from running on a
            // null entry.
            if (assignor == null ||
                assignor["RIGHTOBJECTS"] == null ||
                ((IObjectList)assignor["RIGHTOBJECTS"])._GetContent() == null)
            {
                return;
            }

            // Removes only this instance from the RIGHTOBJECTS list.
            var success = assignor.RemoveObject("RIGHTOBJECTS", this);
        }
    }
}
