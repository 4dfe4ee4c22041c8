using System.Windows.Forms;
using TalbeVia.CommonTypes;

namespace TalbeVia.BusinessObjects.Interfaces
{

  /// <summary>
  /// Объект, описывающий информацию о данных, котоаря перетаскивается либо копируется в буфере обмена
  /// </summary>
  public class DataObjectInfo
  {
    //allowed drag drop operations
    public readonly DragDropEffects AllowedEffects;
    
    //IDataObject object or System.Windows.Clipboard
    public readonly IDataObject Data;

    //возможный CompoundKey перетаскиваемого объекта
    public readonly CompoundKey ID;

    /// <summary>
    /// Leaves all fields at defaults: Data null, AllowedEffects None, and ID the default
    /// CompoundKey, unlike the other constructors.
    /// </summary>
    public DataObjectInfo()
    {
    }

    /// <summary>
    /// Конструктор инициализаии DataObjectInfo
    /// </summary>
    /// <param name="data">Перетаскиваемые или копируемые данные</param>
    /// <param name="eff">Допустимые операции перетаскивания</param>
    public DataObjectInfo(IDataObject data, DragDropEffects eff)
    {
      this.Data = data;
      this.AllowedEffects = eff;
      // Without an explicit id the key is built from 0 rather than left at its default.
      this.ID = new CompoundKey(0);
    }

    /// <summary>
    /// Конструктор инициализаии DataObjectInfo
    /// </summary>
    /// <param name="data">Перетаскиваемые или копируемые данные</param>
    /// <param name="eff">Допустимые операции перетаскивания</param>
    /// <param name="id">Идентификатор перетаскиваемого объекта</param>
    public DataObjectInfo(IDataObject data, DragDropEffects eff, CompoundKey id)
    {
      this.Data = data;
      AllowedEffects = eff;
      this.ID = id;
    }
  }

}
