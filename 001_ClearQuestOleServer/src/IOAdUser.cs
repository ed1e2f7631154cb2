/*
 * Declares, for .NET callers, the late-bound COM interface of a user object, plus a coclass
 * interface under the same IID so that `new OAdUser()` creates OAdUserClass. Each call goes
 * through IDispatch by the DispId on its member (13 to 23), so those numbers, not the member
 * order, must match the server.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ClearQuestOleServer
{
    /// <summary>
    /// Dispatch interface of OAdUserClass, with the class's DispIds. The IIDs of IOAdUser,
    /// IOAdUsers, IReportMgr8 and IReportMgr were generated here; they do not come from the
    /// server's type library.
    /// </summary>
    [ComImport]
    [Guid("3B90620C-4573-4920-82F7-6DB0FAFE3453")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(4096)]
    public interface IOAdUser
    {
        /// <summary>
        /// The database argument is marshaled as an IDispatch pointer, so the object passed must be
        /// visible to COM through a dispatch interface.
        /// </summary>
        [DispId(13)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void SubscribeDatabase([MarshalAs(UnmanagedType.IDispatch)] object database);
        /// <summary>
        /// Takes the same IDispatch-marshaled argument as SubscribeDatabase at DispId 13.
        /// </summary>
        [DispId(14)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void UnsubscribeDatabase([MarshalAs(UnmanagedType.IDispatch)] object database);
        [DispId(15)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void UnsubscribeAllDatabases();
        [DispId(16)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        bool IsSubscribedToAllDatabases();
        [DispId(17)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void SetSubscribedToAllDatabases(bool bIsSubAll);
        /// <summary>
        /// Both arguments cross as BSTRs; a null string is passed as a null BSTR.
        /// </summary>
        [DispId(18)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void SetLoginName([MarshalAs(UnmanagedType.BStr)] string new_name, [MarshalAs(UnmanagedType.BStr)] string new_password);
        [DispId(19)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        bool SiteHasMastership();
        /// <summary>
        /// UnmanagedType.Struct on an object return means a VARIANT, so the caller receives a boxed
        /// value whose runtime type is set by the server and must be checked before casting.
        /// </summary>
        [DispId(20)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object UpgradeInfo();
        [DispId(21)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void SetCQAuthentication([MarshalAs(UnmanagedType.BStr)] string newPW);
        [DispId(22)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void SetLDAPAuthentication([MarshalAs(UnmanagedType.BStr)] string LDAP_Login_name);
        /// <summary>
        /// The integer is returned unchanged; what each value means is defined by the server.
        /// </summary>
        [DispId(23)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        int GetAuthenticationMode();
    }

    /// <summary>
    /// Coclass interface of OAdUserClass: the members of IOAdUser, under its IID.
    /// </summary>
    [ComImport]
    [Guid("3B90620C-4573-4920-82F7-6DB0FAFE3453")]
    [CoClass(typeof(OAdUserClass))]
    public interface OAdUser : IOAdUser
    {
    }
}
