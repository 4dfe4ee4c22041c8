namespace TalbeVia.VisualControls.Interfaces
{
    using System;
    

    /// <summary>
    /// Делегат для обработки события начала обработки при инициализации обконтейнера.
    /// </summary>
    [Serializable]
    public delegate void ProcessingEventHandler(object sender, ProcessingEventArgs e);
}
