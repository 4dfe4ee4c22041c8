/*
 * Under a lock on an instruction card, runs NeMailReport for it, refreshes its links and returns
 * the resulting mail ID as the response. Execute takes the lock-service lock, opens a transaction
 * and takes the data-level lock only when the user does not already hold it. It releases that lock
 * only if it took it, so a lock held before the call stays held afterwards.
 */
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces.Containers;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.DataProvider.Interface;
using System.Reflection;
using System;

using log4net;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.Server.Processing.Instructions {
  public class MoveToArchiveRequest : WriteRequest {

    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    public MoveToArchiveRequest(IObjectContainer container, IUserData user, string operTypeName, long objectID)
      : base(container, user, operTypeName, objectID) {
    }

    public override void Execute() {
      long docID = CommonUtils.ConvertToLong(this.ObjectID);
      // Сначала захватываем лок на карточку, если это первая транзакция
      var lockService = this.Container.DataManager.LockService;
      using (lockService.LockIfFirst(docID)) {
        var rep = this.Container.DataManager.RepositoryManager.CurrentRepository;
        using (var tr = this.Container.DataManager.CreateTransaction()) {
          // получаем сущность поручения
          IServerEntity ent = rep.GetEntity("INSTRUCTION");
          // Recorded once so that both the lock and the unlock branches decide the same way.
          var isMyLock = this.Container.DataManager.IsMyLock(docID, (decimal)User.ID, ent, tr);
          if (!isMyLock)
          {
            // A failed lock throws before any report or link work runs.
            if (this.Container.DataManager.Lock(docID, User.ID, tr) == false) {
              throw new TalbeVia.Common.Interfaces.Exceptions.LockException(log, "Пользователь с ID = {0} не смог заблокировать поручение с ID = {1}", User.ID, docID);
            }
          }

          long mailID = this.Container.DataManager.NeMailReport(docID, User.SessionID, DateTime.MinValue, DateTime.MinValue, null, -1, -1, -1, -1, -1, -1, null, tr);

          UpdateInstructionRequest.UpdateInstructionLinks(this.Container.DataManager, docID, this.User);

          // Unlocking a lock the user held before the call would take it away from their other
          // work.
          if (!isMyLock)
          {
            if (this.Container.DataManager.Unlock(docID, User.ID, tr) == false)
            {
              throw new TalbeVia.Common.Interfaces.Exceptions.LockException(log, "Пользователь с ID = {0} не смог снять блокировку с поручения с ID = {1}", User.ID, docID);
            }
          }
          this.Response = mailID;
          // Reached only after every step above succeeded; any thrown exception skips it.
          tr.Complete();
        }
      }
    }

  }
}
