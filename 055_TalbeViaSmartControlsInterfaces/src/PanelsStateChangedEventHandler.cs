using System;
using TalbeVia.GuiBase;
using TalbeVia.GuiBase.Workspace;

namespace TalbeVia.SmartControls.Interfaces
{
    /// <summary>
    /// обработчик события изменения состояния панелей 
    /// </summary>
    /// <param name="sender">объект вызвавший событие</param>
    /// <param name="args">аргументы события</param>
    [Serializable]
    public delegate void PanelsStateChangedEventHandler(object sender, PanelsStateChangedEventArgs args);
}
