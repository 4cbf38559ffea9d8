/*
 * Declares a COM interface imported by GUID with IUnknown-based calls. Its methods must stay in
 * this order, because the order sets the vtable slots.
 */
namespace CyraRa
{
    using System;
    using System.Runtime.InteropServices;

    [ComImport, Guid("D133CE13-3537-48BA-93A7-AFCD5D2053B4"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface ITrayNotify
    {
        /// <summary>
        /// The handle returned here is the one UnregisterCallback takes.
        /// </summary>
        void RegisterCallback([MarshalAs(UnmanagedType.Interface)] INotificationCb callback, out ulong handle);
        void UnregisterCallback([ In ] ulong handle);
        void SetPreference([In] ref NOTIFYITEM_Writable notifyItem);
        void EnableAutoTray([ In ] bool enabled);
        void DoAction([In] bool enabled);
    }
}
