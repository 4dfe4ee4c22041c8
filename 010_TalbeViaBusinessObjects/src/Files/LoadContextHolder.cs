/*
 * Binds a fixed id to a callback, so that a later Callback(e) call passes the exception together
 * with the id given at construction.
 */
using System;

namespace TalbeVia.BusinessObjects.Files
{
   public class LoadContextHolder
   {
      public LoadContextHolder(HolderCallbackHandler callback, long paramId)
      {
         _voidCallBack = callback; 
         _paramId = paramId;
      }

      private HolderCallbackHandler _voidCallBack;
      private long _paramId;

      public delegate void HolderCallbackHandler(Exception e, long id);

      public void Callback (Exception e)
      {
         _voidCallBack.Invoke(e, _paramId);
      }
   }
}
