/*
 * Exposes an editable list of business objects over the DataTable held in _Content, adding
 * creation, removal, addition and deleted-row tracking to SimpleObjectList. Every change is
 * delegated to the Container, which must implement IObjectListSupplierEx; otherwise these methods
 * throw InvalidDataException. Reads resolve a DataRow by its RowState: added rows become new
 * objects from the supplier, detached rows yield null, and the rest go to the base lookup.
 * GetDeletedObjects and HasDeletedObjects scan the rows for the Deleted state, and
 * GetCertainObjects sends each match back through the DataRow indexer.
 */
using System.Data;
using log4net;
using System.Collections;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.CommonTypes;
using TalbeVia.Repository;


namespace TalbeVia.BusinessObjects.Utils
{
    public class ModifiableObjectList : SimpleObjectList
    {
        /// <summary>
        /// Scans the rows and stops at the first one in the Deleted state; with no table loaded the
        /// answer is false.
        /// </summary>
        public override bool HasDeletedObjects
        {
            get
            {
                log.Debug("Свойство HasDeletedObjects, get");
                if (_Content == null)
                    return false;
                foreach (DataRow row in _Content.Rows)
                {
                    if (row.RowState == DataRowState.Deleted) return true;
                }
                return false;
            }
        }

        public override IBusinessObject this[DataRow objectData]
        {
            get
            {
                log.Debug("Свойство this[DataRow], get, вход");
                // Rows added since the last accept are handed to the supplier, which builds a new
                // object for them, instead of going to the base lookup.
                if (objectData.RowState == DataRowState.Added)
                {
                    if (Container is IObjectListSupplierEx)
                    {
                        log.Debug("Свойство this[DataRow], get, выход, возвращается новый объект");
                        return (Container as IObjectListSupplierEx).GetNewObject(objectData);
                    }

                    log.Error("Свойство this[DataRow], get, выход, неверный тип контейнера");
                    throw new InvalidDataException("Неверный тип контейнера", log);
                }
                else if (objectData.RowState == DataRowState.Detached)
                {
                    // A detached row belongs to no table, so it maps to no object.
                    return null;
                }

                log.Debug("Свойство this[DataRow], get, выход, возвращается результат вызова предка");
                return base[objectData];
            }
        }

        public override IBusinessObject this[CompoundKey objectID]
        {
            get
            {
                // When the base lookup finds nothing for the key, a container that implements
                // IObjectListSupplierEx is asked for a new object with that key; with any other
                // container the null from the base is returned.
                IBusinessObject obj = base[objectID];
                if (obj == null)
                {
                    IObjectListSupplierEx supplier = Container as IObjectListSupplierEx;
                    if (supplier != null)
                        return supplier.GetNewObject(objectID);
                }

                return obj;
            }
        }

        public ModifiableObjectList(IObjectListSupplier supplier, string name, string loadMode, string type,
                                    IRepositoryManager repositoryManager)
            : base(supplier, name, loadMode, type, repositoryManager)
        {
            log.Debug("Конструктор");
        }
        

        #region Добавления, удаления объектов

        public override IBusinessObject CreateNewObject()
        {
            return CreateNewObject(ItemEntity);
        }

        public override IBusinessObject CreateNewObject(IEntity entity)
        {
            log.Debug("Метод CreateNewObject, вход");

            // A null entity means the list's own ItemEntity, and only that entity or one of its
            // successors is accepted; any other returns null after a warning rather than throwing.
            if (entity == null) entity = ItemEntity;

            if (!entity.IsSuccessorOf(ItemEntity))
            {
                log.WarnFormat("CreateNewObject. Entity [{0}] is not successor of [{1}]. Creation skipped.", entity, ItemEntity);
                return null;
            }

            
            if (!(Container is IObjectListSupplierEx))
            {
                log.Error("Метод CreateNewObject, выход, неверный тип контейнера");
                throw new InvalidDataException("Неверный тип контейнера", log);
            }

            log.Debug("Метод CreateNewObject, выход");

            // The list's Name tells the container which list the new object belongs to.
            return (Container as IObjectListSupplierEx).CreateNewObject(Name, entity);
        }

        public override bool RemoveObject(IBusinessObject obj)
        {
            log.Debug("Метод RemoveObject, вход");

            if (!(Container is IObjectListSupplierEx))
            {
                log.Error("Метод RemoveObject, выход, неверный тип контейнера");
                throw new InvalidDataException("Неверный тип контейнера", log);
            }

            log.Debug("Метод RemoveObject, выход");
            return (Container as IObjectListSupplierEx).RemoveObject(Name, obj);
        }

        public override bool AddObject(DataRow obj, string parentList)
        {
            log.Debug("Метод AddObject, вход");

            if (!(Container is IObjectListSupplierEx))
            {
                log.Error("Метод RemoveObject, выход, неверный тип контейнера");
                throw new InvalidDataException("Неверный тип контейнера", log);
            }

            log.Debug("Метод RemoveObject, выход");
            // A null parentList makes the row go into this list, named by Name.
            if (parentList == null)
                parentList = Name;
            return (Container as IObjectListSupplierEx).AddObject(parentList, obj);
      
        }

        public override IBusinessObject[] GetDeletedObjects()
        {
            log.Debug("Метод GetDeletedObjects");

            return GetCertainObjects(DataRowState.Deleted);
        }
        #endregion

        /// <summary>
        /// Collects the rows with the given state in a first pass, then maps each one through the
        /// DataRow indexer, so the result follows the table's row order; with no table it returns
        /// an empty array rather than null.
        /// </summary>
        private IBusinessObject[] GetCertainObjects(DataRowState state)
        {
            log.Debug("Метод GetCertainObjects, вход");

            ArrayList list = new ArrayList();
            if (this._Content != null)
            {
                foreach (DataRow row in this._Content.Rows)
                {
                    if (row.RowState == state) list.Add(row);
                }
            }
            IBusinessObject[] res = new IBusinessObject[list.Count];
            for (int i = 0; i < list.Count; i++)
                res[i] = this[list[i] as DataRow];

            log.Debug("Метод GetCertainObjects, выход");
            return res;
        }


        #region Static logging

        /// <summary>
        /// One logger shared by all instances, named after the declaring type found by reflection.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        #endregion
    }
}
