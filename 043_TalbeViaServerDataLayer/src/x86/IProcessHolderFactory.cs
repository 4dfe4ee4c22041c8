/*
 * Declares a factory that builds a process holder from an Action named checkDisposed and an exit
 * handler.
 */
using System;
using System.ComponentModel.Composition;

namespace TalbeVia.Server.DataLayer.x86
{
    public interface IProcessHolderFactory
    {
        IProcessHolder Create(Action checkDisposed, EventHandler OnExit);
    }    
}
