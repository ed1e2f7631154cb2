/*
 * Declares a dispatch collection interface and a coclass interface that shares its IID. The
 * collection can be read through its default item member, and the CoClass attribute lets C# write
 * new OAdSchemaRevs() to get an OAdSchemaRevsClass.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ClearQuestOleServer
{
    [ComImport]
    [DefaultMember("item")]
    [Guid("E79F83DC-D096-11D1-B37A-00A0C9851B52")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(4096)]
    public interface IOAdSchemaRevs
    {
        /// <summary>
        /// DispId 0 is the dispatch default-value member, which matches DefaultMember. Index is
        /// passed by reference as a VARIANT.
        /// </summary>
        [DispId(0)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object item([MarshalAsAttribute(UnmanagedType.Struct)] ref object Index);
    }

    /// <summary>
    /// Coclass interface of OAdSchemaRevsClass: the members of IOAdSchemaRevs, under its IID.
    /// </summary>
    [ComImport]
    [Guid("E79F83DC-D096-11D1-B37A-00A0C9851B52")]
    [CoClass(typeof(OAdSchemaRevsClass))]
    public interface OAdSchemaRevs : IOAdSchemaRevs
    {
    }
}
