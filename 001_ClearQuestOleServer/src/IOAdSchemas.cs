/*
 * Declares the IOAdSchemas dispatch interface and a same-IID coclass interface. With them, C# code
 * can write new OAdSchemas() to create an OAdSchemasClass instance and then read entries through
 * the default item member.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ClearQuestOleServer
{
    [ComImport]
    [TypeLibType(4096)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [DefaultMember("item")]
    [Guid("E79F83D6-D096-11D1-B37A-00A0C9851B52")]
    public interface IOAdSchemas
    {
        /// <summary>
        /// Entries come back as untyped IDispatch objects, so callers must cast them or bind to
        /// them late.
        /// </summary>
        [DispId(0)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object item([MarshalAsAttribute(UnmanagedType.Struct)] ref object Index);
    }

    /// <summary>
    /// Coclass interface of OAdSchemasClass: the members of IOAdSchemas, under its IID.
    /// </summary>
    [ComImport]
    [Guid("E79F83D6-D096-11D1-B37A-00A0C9851B52")]
    [CoClass(typeof(OAdSchemasClass))]
    public interface OAdSchemas : IOAdSchemas
    {
    }
}
