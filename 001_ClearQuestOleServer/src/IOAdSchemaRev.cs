/*
 * Declares a late-bound COM dispatch interface whose two methods each return an untyped IDispatch
 * object. Calls go through IDispatch by DispId, so these numbers must match the server's type
 * library.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ClearQuestOleServer
{
    [ComImport]
    [Guid("E79F83D9-D096-11D1-B37A-00A0C9851B52")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(4096)]
    public interface IOAdSchemaRev
    {
        [DispId(4)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object GetEnabledEntityDefs([MarshalAs(UnmanagedType.BStr)] string package, [MarshalAs(UnmanagedType.BStr)] string rev);
        [DispId(5)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object GetEnabledPackageRevs();
    }
}
