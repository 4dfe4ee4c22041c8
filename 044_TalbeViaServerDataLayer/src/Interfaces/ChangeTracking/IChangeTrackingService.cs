/*
 * Keeps subscribers and passes changes on to them. InformAboutChange takes object IDs either with
 * change times or as a bare collection.
 */
using System;
using System.Collections.Generic;

namespace TalbeVia.Server.DataLayer.Interfaces.ChangeTracking
{
   public interface IChangeTrackingService
   {
      void Subscribe(IObjectChangeSubscriber subscriber);
      void Unsubscribe(IObjectChangeSubscriber subscriber);
      void InformAboutChange(IDictionary<long, DateTime> objectIds);
      void InformAboutChange(ICollection<long> objectIds);
   }
}
