/*
 * Declares the COM callback interface whose Notify receives an event number and a NOTIFYITEM
 * passed by reference.
 */
namespace CyraRa
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    [ComImport, Guid("D782CCBA-AFB0-43F1-94DB-FDA3779EACCB"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface INotificationCb
    {
        void Notify([In]uint nEvent, [In]ref NOTIFYITEM notifyItem);
    }
}
