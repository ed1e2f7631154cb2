using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ClearQuestOleServer
{
    /// <summary>
    /// Report manager of version 8: ExecuteReport is DispId 2 and SetHTMLFileName DispId 4,
    /// unlike IReportMgr.
    /// </summary>
    [ComImport]
    [Guid("E1C69065-870E-4265-A47C-887CB503CF07")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(4096)]
    public interface IReportMgr8
    {
        [DispId(1)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object GetQueryDef();
        [DispId(2)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void ExecuteReport();
        [DispId(3)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        int GetReportPrintJobStatus();
        [DispId(4)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void SetHTMLFileName([MarshalAs(UnmanagedType.BStr)] string HTMLPath);
    }

    /// <summary>
    /// Coclass interface of ReportMgr8Class: the members of IReportMgr8, under its IID.
    /// </summary>
    [ComImport]
    [Guid("E1C69065-870E-4265-A47C-887CB503CF07")]
    [CoClass(typeof(ReportMgr8Class))]
    public interface ReportMgr8 : IReportMgr8
    {
    }
}
