/*
 * Event data about an operation on one named list of a container, with any exception it raised.
 * The list object itself is not stored: it is looked up by name whenever List is read.
 */
using System;

using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Interfaces;

namespace TalbeVia.Common.Client.Interfaces.VisualControlInterfaces
{
  public class ListOperationEventArgs : EventArgs
  {
    private IObjectListContainer _container;

    private string _listName;

    private System.Exception _error;

    public ListOperationEventArgs(IObjectListContainer container, string listName, Exception error)
    {
      _container = container;

      _listName = listName;

      _error = error;
    }

    ///<summary>
    /// Контейнер запрашиваемого списка
    /// </summary>
    public IObjectListContainer Container
    {
      get { return _container; }
    }

    /// <summary>
    /// Имя списка
    /// </summary>
    public string ListName
    {
      get { return _listName; }
    }

    /// <summary>
    /// Запрашиваемый список 
    /// </summary>
    public IObjectList List
    {
      // Indexes the container on every read, so the result follows the container's current
      // contents; a null container throws NullReferenceException here.
      get { return Container[ListName]; }
    }

    /// <summary>
    /// Ошибка, возникшая в процессе операции
    /// </summary>
    public Exception Error
    {
      get { return _error; }
    }
  }
}
