/*
 * Declares the handler signature for events that carry a BarEventArgs argument.
 */
using System;
using DevExpress.XtraBars;

namespace TalbeVia.SmartControls.Interfaces
{
    [Serializable]
    public delegate void BarEventHandler(object sender, BarEventArgs e);
}
