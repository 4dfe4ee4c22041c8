/*
 * Reloads individual list objects by id, either synchronously or asynchronously, and recovers when
 * the list's SQL filter is rejected. Both the per-object reload and the full load catch a
 * ValidationException whose Reason is "IncorrectSqlFilter". They show an error, switch the user
 * filter off through TurnOffIncorrectSQLFilter and retry. Two instance flags, one for the async
 * object reload and one for the full load, limit that retry to a single pass. ResourceNames pairs
 * a stored value with display text and an icon resource name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Interfaces.Subscribers;
using TalbeVia.CommonTypes;
using TalbeVia.GuiBase;
using TalbeVia.Repository;
using TalbeVia.SmartControls.Interfaces;
using log4net;

namespace TalbeVia.SmartControls {
    public partial class ObjectListGridView : ObjectListView, IObjectListGridView, IObjectListExportView, IFilterableListView, IListWithFocusView {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Bundles a field value with its display text and icon resource name. The two-argument
        /// constructor leaves the display text empty, so ToString then yields "".
        /// </summary>
        public struct ResourceNames {
            public readonly object fieldValue;
            public readonly string rusName;
            public readonly string iconName;

            public ResourceNames(object value, string resName) {
                fieldValue = value;
                iconName = resName;
                rusName = "";
            }

            public ResourceNames(object value, string rus, string resName) {
                rusName = rus;
                fieldValue = value;
                iconName = resName;
            }

            public override string ToString() {
                return rusName;
            }
        }

        /// <summary>
        /// Перегружает представленные объект. В случае если в списке нет такого объект, сообщение будет проигнорировано.
        /// </summary>
        public virtual void ReloadObjects(bool sync, string entityName, params long[] ids) {
            // When there is no real list behind the view, the request is only logged and dropped.
            var objectList = TryGetRealObjectList();
            if (objectList == null) {
                log.InfoFormat("ReloadObjects. No a list: {0}. Request: [{1}]/{2}", DisplayedObject, entityName, ids.LogList());
                return;
            }

            // A null entityName skips the type check. Otherwise the list's item entity must be a
            // successor of the requested entity, or the request is ignored.
            if (entityName != null && !objectList.ItemEntity.IsSuccessorOf(entityName)) {
                log.InfoFormat("ReloadObjects. list item not match: {0}. Request: [{1}]/{2}", objectList, entityName, ids.LogList());
                return;
            }

            log.InfoFormat("ReloadObjects. entity=[{0}], ids={1}, sync={2}", entityName, ids.LogList(), sync);

            // Each id becomes a single-part CompoundKey, so ids {5, 7} yield two keys.
            var keys = ids.Select(l => new CompoundKey(l)).ToArray();
            if (sync) {
                // In sync mode no exception leaves this method; every failure ends in a log entry.
                try {
                    objectList.RefreshObjects(keys);
                } catch (Common.Interfaces.Exceptions.ValidationException e) {
                    // The filter is disabled before the one retry; a failure on the retry is only
                    // logged, never retried again.
                    if (e.Reason == "IncorrectSqlFilter") {
                        log.ErrorFormat("ReloadObjects. reload without user filter");
                        ResourceMessageBox.ShowError(ParentForm, "errIncorrectSqlFilter");
                        TurnOffIncorrectSQLFilter();
                        try {
                            objectList.RefreshObjects(keys);
                        } catch (Exception retryError) {
                            log.ErrorFormat("ReloadObjects. sync mode. ids={0}. Failed: {1}", ids.LogList(), retryError);
                        }
                    } else {
                        log.ErrorFormat("ReloadObjects. sync mode. ids={0}. Failed: {1}", ids.LogList(), e);
                    }
                } catch (Exception e) {
                    log.ErrorFormat("ReloadObjects. sync mode. ids={0}. Failed: {1}", ids.LogList(), e);
                }
            } else {
                // Lists inside a DocumentProjectFolder are refreshed through IRuntimeObjectList
                // with the keys passed twice and the "DocID" name. Other lists receive the raw ids
                // and the keys.
                var asyncOperationResult = objectList.Container is DocumentProjectFolder ?
                      ((IRuntimeObjectList)objectList).RefreshObjectsAsync(keys, keys, "DocID")
                    : objectList.RefreshObjectsAsync(ids, keys);

                // The subscription keeps the pending operation tied to OnReloadObjectComplete,
                // which runs when the async refresh ends.
                _listChangeSubscriptions.Add(new AsyncCompleteSubscription<AsyncLoadEventArgs>(asyncOperationResult, OnReloadObjectComplete));
            }
        }

        private void OnReloadObjectComplete(object sender, AsyncLoadEventArgs e) {
            // The ids come back through the event state; if the state is not a long[], ids is
            // null.
            var ids = e.State as long[];
            if (e.Error != null) {
                log.ErrorFormat("OnReloadObjectComplete. ids={0}. Failed: {1}", ids.LogList(), e.Error);
                var exception = e.Error as Common.Interfaces.Exceptions.ValidationException;
                if (exception != null && exception.Reason == "IncorrectSqlFilter") {
                    // The flag breaks a reload loop. The first filter error sets it and reloads
                    // without the filter. A second filter error while it is set logs a warning,
                    // clears it and stops.
                    if (_validationFilterReloadObjectsFlag) {
                        log.Warn("OnReloadObjectComplete. sql filter caused too much reloads");
                        _validationFilterReloadObjectsFlag = false;
                        return;
                    }
                    log.Warn("OnReloadObjectComplete. reload without user filter");
                    _validationFilterReloadObjectsFlag = true;
                    ResourceMessageBox.ShowError(ParentForm, "errIncorrectSqlFilter");
                    TurnOffIncorrectSQLFilter();
                    ReloadObjects(false, ids);
                    return;
                }
                // Errors other than the filter error clear the flag and are not retried.
                _validationFilterReloadObjectsFlag = false;
            } else {
                _validationFilterReloadObjectsFlag = false;
                log.InfoFormat("OnReloadObjectComplete. ids={0}", ids.LogList());

                // Only an error-free completion reaches ReloadObjectCompleteSuccessed subscribers.
                OnReloadObjectCompleteSuccessed(e);
            }
        }

        /// <summary>
        /// Handlers registered here run only after an asynchronous object reload completes without
        /// error.
        /// </summary>
        public event EventHandler<AsyncLoadEventArgs> ReloadObjectCompleteSuccessed {
            add { fb += value; }
            remove { fb -= value; }
        }

        private void OnReloadObjectCompleteSuccessed(AsyncLoadEventArgs e) {
            if (fb != null) {
                fb(this, e);
            }
        }

        private static int _hscrollHeight = 17;

        private static HashSet<Control> _stubsToAdjust = new HashSet<Control>();

        /// <summary>
        /// Clearing the flag after a good load lets a later filter error earn its own retry.
        /// </summary>
        internal override void LoadSucceed() {
            _validationFilterReloadFlag = false;
            base.LoadSucceed();
        }
        /// <summary>
        /// Mirrors the async recovery for a full load. The first filter error disables the filter,
        /// sets the flag and calls Reload. A repeat error while the flag is set falls to the base
        /// handling.
        /// </summary>
        protected override void LoadFailed(ErrorInfo errors) {
            log.Debug("Метод LoadFailed");
            var exception = errors.Error as Common.Interfaces.Exceptions.ValidationException;
            if (exception != null && exception.Reason == "IncorrectSqlFilter") {
                if (_validationFilterReloadFlag) {
                    log.Warn("LoadFailed. Повторная ошибка при перегрузке без фильтра, стандартная обработка");
                    _validationFilterReloadFlag = false;
                    base.LoadFailed(errors);
                    return;
                }
                log.Warn("LoadFailed. Перегружаем без пользовательского фильтра");
                ResourceMessageBox.ShowError(ParentForm, "errIncorrectSqlFilter");
                TurnOffIncorrectSQLFilter();
                //Остановить текущий таймер (PageDownDelayTimer), т.к. представленные в Хэндле уже не соответствуют отображаемым
                ResetLoadRequestHandle();
                // The flag is set before Reload so that a failure of that reload is recognised as
                // the repeat.
                _validationFilterReloadFlag = true;
                Reload();
                return;
            }
            _validationFilterReloadFlag = false;
            base.LoadFailed(errors);
        }

        private void TurnOffIncorrectSQLFilter() {
            // ei is invoked only while the user filter is enabled and ei is set. Otherwise only a
            // warning is logged.
            if (_filterManager.UserFilter.Enabled && ei != null) {
                ei(this, new EventArgs());
            } else {
                log.Warn("Должен быть отключен SQL фильтр");
            }
        }

        /// <summary>
        /// The explicit interface member maps directly onto the control's own Visible property.
        /// </summary>
        bool IObjectListGridView.Visible {
            get { return base.Visible; }
            set { base.Visible = value; }
        }
    }
}
