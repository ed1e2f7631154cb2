using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ClearQuestOleServer
{
    /// <summary>
    /// Collection of users: item at DispId 0 is the default member, taking a VARIANT index.
    /// </summary>
    [ComImport]
    [DefaultMember("item")]
    [Guid("3C611453-0BE2-4328-8432-96EFBAD85E31")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(4096)]
    public interface IOAdUsers
    {
        [DispId(0)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object item([MarshalAsAttribute(UnmanagedType.Struct)] ref object Index);
    }

    /// <summary>
    /// Coclass interface of OAdUsersClass: the members of IOAdUsers, under its IID.
    /// </summary>
    [ComImport]
    [Guid("3C611453-0BE2-4328-8432-96EFBAD85E31")]
    [CoClass(typeof(OAdUsersClass))]
    public interface OAdUsers : IOAdUsers
    {
    }
}
