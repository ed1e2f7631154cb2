/*
 * Declares the report manager's COM interface, where each call goes through IDispatch by the
 * DispId on its method. It also declares a coclass interface, so that new ReportMgr() creates
 * ReportMgrClass.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ClearQuestOleServer
{
    /// <summary>
    /// Report manager: SetHTMLFileName is DispId 2 and ExecuteReport DispId 3, unlike
    /// IReportMgr8.
    /// </summary>
    [ComImport]
    [Guid("811134E9-9D1B-47C0-A354-79BD1A437558")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(4096)]
    public interface IReportMgr
    {
        /// <summary>
        /// Returns the query definition as a plain IDispatch object, so its members can only be
        /// reached by late binding.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object GetQueryDef();
        /// <summary>
        /// The path is marshaled as a BSTR. DispId 2 must match the server's dispatch table,
        /// because IReportMgr8 puts a different method at that number.
        /// </summary>
        [DispId(2)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void SetHTMLFileName([MarshalAs(UnmanagedType.BStr)] string HTMLPath);
        [DispId(3)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void ExecuteReport();
        /// <summary>
        /// The status comes back as a plain int, and nothing here interprets its values.
        /// </summary>
        [DispId(4)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        int GetReportPrintJobStatus();
    }

    /// <summary>
    /// Coclass interface of ReportMgrClass: the members of IReportMgr, under its IID.
    /// </summary>
    [ComImport]
    [Guid("811134E9-9D1B-47C0-A354-79BD1A437558")]
    [CoClass(typeof(ReportMgrClass))]
    public interface ReportMgr : IReportMgr
    {
    }
}
