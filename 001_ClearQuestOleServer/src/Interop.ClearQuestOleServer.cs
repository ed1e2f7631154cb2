/*
 * Declares managed bindings for COM classes and integer enumerations of an OLE automation server,
 * so .NET code can create its schema, user and report-manager objects and compare against its
 * numeric codes. Each class is a ComImport wrapper: constructing it with new makes the runtime
 * create the COM object registered under the class Guid. Its extern methods have no managed body;
 * the runtime forwards each call to that COM object, converting arguments as the MarshalAs
 * attributes specify. The collection classes expose one item method at DispId 0, the Automation
 * default member, taking the index as a VARIANT by reference and returning an IDispatch object
 * that callers cast to the element interface they expect.
 */
namespace ClearQuestOleServer {

	using System;
	using System.Reflection;
	using System.Runtime.InteropServices;

	/// <summary>
	/// CoClass for Interface OAdSchemaRevs
	/// </summary>
	[TypeLibType((System.Int16)(TypeLibTypeFlags.FCanCreate))]
	[Guid("E79F83DE-D096-11D1-B37A-00A0C9851B52")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComImport()]
	[DefaultMember("item")]
	public class OAdSchemaRevsClass : IOAdSchemaRevs, OAdSchemaRevs {
		// Dispatch and default interface ClearQuestOleServer.OAdSchemaRevs
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		[DispId(0)]
		public virtual extern object item([MarshalAs(UnmanagedType.Struct)] ref object Index);
	}

	/// <summary>
	/// CoClass for Interface OAdSchemas
	/// </summary>
	[TypeLibType((System.Int16)(TypeLibTypeFlags.FCanCreate))]
	[Guid("E79F83D8-D096-11D1-B37A-00A0C9851B52")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComImport()]
	[DefaultMember("item")]
	public class OAdSchemasClass : IOAdSchemas, OAdSchemas {
		// Dispatch and default interface ClearQuestOleServer.OAdSchemas
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		[DispId(0)]
		public virtual extern object item([MarshalAs(UnmanagedType.Struct)] ref object Index);
	}

	/// <summary>
	/// CoClass for Interface OAdUser
	/// </summary>
	[TypeLibType((System.Int16)(TypeLibTypeFlags.FCanCreate))]
	[Guid("B48005E6-CF24-11D1-B37A-00A0C9851B52")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComImport()]
	public class OAdUserClass : IOAdUser, OAdUser {
		// Dispatch and default interface ClearQuestOleServer.OAdUser
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[DispId(13)]
		public virtual extern void SubscribeDatabase(
			[MarshalAs(UnmanagedType.IDispatch)] object database);
		/// <summary>
		/// SubscribeDatabase above and UnsubscribeDatabase both marshal the database argument as
		/// IDispatch, so the managed object passed must be a COM object or be visible to COM.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[DispId(14)]
		public virtual extern void UnsubscribeDatabase(
			[MarshalAs(UnmanagedType.IDispatch)] object database);
		/// <summary>
		/// Takes no argument, unlike the single-database unsubscribe above it.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[DispId(15)]
		public virtual extern void UnsubscribeAllDatabases();
		/// <summary>
		/// Read through DispId 16; SetSubscribedToAllDatabases at DispId 17 takes a bool named
		/// bIsSubAll.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[DispId(16)]
		public virtual extern bool IsSubscribedToAllDatabases();
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[DispId(17)]
		public virtual extern void SetSubscribedToAllDatabases(bool bIsSubAll);
		/// <summary>
		/// Name and password travel together in one call, each converted to a BSTR.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[DispId(18)]
		public virtual extern void SetLoginName(
			[MarshalAs(UnmanagedType.BStr)] string new_name, 
			[MarshalAs(UnmanagedType.BStr)] string new_password);
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[DispId(19)]
		public virtual extern bool SiteHasMastership();
		/// <summary>
		/// The server returns a VARIANT, which the runtime unwraps into a managed object whose type
		/// follows the variant type; a string variant, for example, arrives as a string. Callers
		/// must check the type before casting.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Struct)]
		[DispId(20)]
		public virtual extern object UpgradeInfo();
		/// <summary>
		/// SetCQAuthentication and SetLDAPAuthentication below each take a single BSTR argument, a
		/// new password in one and a login name in the other.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[DispId(21)]
		public virtual extern void SetCQAuthentication(
			[MarshalAs(UnmanagedType.BStr)] string newPW);
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[DispId(22)]
		public virtual extern void SetLDAPAuthentication(
			[MarshalAs(UnmanagedType.BStr)] string LDAP_Login_name);
		/// <summary>
		/// Returns a raw int, and no enumeration in this file maps its values.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[DispId(23)]
		public virtual extern int GetAuthenticationMode();
	}

	/// <summary>
	/// CoClass for Interface OAdUsers
	/// </summary>
	[TypeLibType((System.Int16)(TypeLibTypeFlags.FCanCreate))]
	[Guid("B48005E9-CF24-11D1-B37A-00A0C9851B52")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComImport()]
	[DefaultMember("item")]
	public class OAdUsersClass : IOAdUsers, OAdUsers {
		// Dispatch and default interface ClearQuestOleServer.OAdUsers
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		[DispId(0)]
		public virtual extern object item([MarshalAs(UnmanagedType.Struct)] ref object Index);
	}

	// Enumerations


	[Guid("B670AEB0-EDBB-11D0-82B4-00A0C911F0B7")]
	public enum OLEWKSPCQUERYTYPE : int {

		/// <summary>
		/// BOTH (3) is numerically SYSTEM (1) | USER (2), and NONE is 0; the values cross to the
		/// server as plain ints, so renumbering any of them changes what the server receives.
		/// </summary>
		OLEWKSPCQUERIESNONE = 0,

		OLEWKSPCSYSTEMQUERIES = 1,

		OLEWKSPCUSERQUERIES = 2,

		OLEWKSPCBOTHQUERIES = 3,
	}

	/// <summary>
	/// The codes occupy the contiguous range 740 through 779, one per member with no gaps. In
	/// order, they cover session and workspace setup, query lists and definitions, charts, reports,
	/// date/time normalization, and query naming and saving.
	/// </summary>
	[Guid("B695B960-ED9A-11D0-82B4-00A0C911F0B7")]
	public enum OLEWKSPCERROR : int {

		OLEWKSPC_E_NOSESSIONSET = 740,

		OLEWKSPC_E_SESSIONALREADYSET = 741,

		OLEWKSPC_E_CANTCREATESESSION = 742,

		OLEWKSPC_E_CANTCREATEWORKSPACE = 743,

		/// <summary>
		/// Codes 744 to 749 cover the query list, including building it as a SAFEARRAY, and then
		/// finding a query definition and reading it through its bucket.
		/// </summary>
		OLEWKSPC_E_QUERYLISTFAILURE = 744,

		OLEWKSPC_E_QUERYLISTSAFEARRAYFAILURE = 745,

		OLEWKSPC_E_QUERYDEFNOTFOUND = 746,

		OLEWKSPC_E_GETQUERYDEFFAILURE = 747,

		OLEWKSPC_E_QUERYDEFGETBUCKETFAILURE = 748,

		OLEWKSPC_E_QUERYDEFBUCKETGETQUERYDEFFAILURE = 749,

		/// <summary>
		/// Codes 750 to 755 repeat the query pattern for charts, shifted by six; for example
		/// QUERYDEFNOTFOUND is 746 and CHARTDEFNOTFOUND is 752.
		/// </summary>
		OLEWKSPC_E_CHARTLISTFAILURE = 750,

		OLEWKSPC_E_CHARTLISTSAFEARRAYFAILURE = 751,

		OLEWKSPC_E_CHARTDEFNOTFOUND = 752,

		OLEWKSPC_E_GETCHARTDEFFAILURE = 753,

		OLEWKSPC_E_CHARTDEFGETBUCKETFAILURE = 754,

		OLEWKSPC_E_CHARTDEFBUCKETGETCHARTDEFFAILURE = 755,

		/// <summary>
		/// Codes 756 and 757 cover the report list, and 758 to 762 cover creating, finding and
		/// reading the report manager.
		/// </summary>
		OLEWKSPC_E_REPORTLISTFAILURE = 756,

		OLEWKSPC_E_REPORTLISTSAFEARRAYFAILURE = 757,

		OLEWKSPC_E_CANTCREATEREPORTMGR = 758,

		OLEWKSPC_E_REPORTMGRNOTFOUND = 759,

		OLEWKSPC_E_GETREPORTMGRFAILURE = 760,

		OLEWKSPC_E_REPORTMGRGETBUCKETFAILURE = 761,

		OLEWKSPC_E_REPORTMGRBUCKETGETREPORTFAILURE = 762,

		/// <summary>
		/// Codes 763 to 771 share the REPORTMGR_EXEC prefix.
		/// </summary>
		OLEWKSPC_E_REPORTMGR_EXEC_EMPTYHTMLFILENAME = 763,

		OLEWKSPC_E_REPORTMGR_EXEC_RPTENGINEINUSE = 764,

		OLEWKSPC_E_REPORTMGR_EXEC_RPT_EXTRACT_FAILURE = 765,

		OLEWKSPC_E_REPORTMGR_EXEC_RPT_ENGINE_SET_REPORT = 766,

		OLEWKSPC_E_REPORTMGR_EXEC_CADORS_CREATE_FAILURE = 767,

		OLEWKSPC_E_REPORTMGR_EXEC_ATTACH_RS_FAILURE = 768,

		OLEWKSPC_E_REPORTMGR_EXEC_CHECK_FILEPATH_FAILURE = 769,

		OLEWKSPC_E_REPORTMGR_EXEC_ENGINE_FAILURE = 770,

		OLEWKSPC_E_REPORTMGR_EXEC_CAUGHT_EXCEPTION_FAILURE = 771,

		/// <summary>
		/// Code 772 is the general NORMALIZEDATETIME failure, and 773 to 776 name specific causes:
		/// null input, parsing, formatting and an exception.
		/// </summary>
		OLEWKSPC_E_NORMALIZEDATETIME_FAIL = 772,

		OLEWKSPC_E_NORMALIZEDATETIME_NULL_INPUT_FAIL = 773,

		OLEWKSPC_E_NORMALIZEDATETIME_PARSE_FAIL = 774,

		OLEWKSPC_E_NORMALIZEDATETIME_FORMAT_FAIL = 775,

		OLEWKSPC_E_NORMALIZEDATETIME_EXCEPTION_FAIL = 776,

		/// <summary>
		/// Codes 777 to 779 close the range with query-name checks and a save-to-bucket failure.
		/// </summary>
		OLEWKSPC_E_QUERYNAMEEXISTS = 777,

		OLEWKSPC_E_INVALIDQUERYNAME = 778,

		OLEWKSPC_E_QUERYDEFSAVEBUCKETFAILURE = 779,
	}
	/// <summary>
	/// The values mirror OLEWKSPCQUERYTYPE one to one, NONE 0 through BOTH 3, where 3 equals SYSTEM
	/// 1 | USER 2.
	/// </summary>
	[Guid("91E53BD0-52DF-11D1-8C59-00A0C92337E5")]
	public enum OLEWKSPCREPORTTYPE : int {

		OLEWKSPCREPORTSNONE = 0,

		OLEWKSPCSYSTEMREPORTS = 1,

		OLEWKSPCUSERREPORTS = 2,

		OLEWKSPCBOTHREPORTS = 3,
	}

	/// <summary>
	/// CoClass for Interface ReportMgr8
	/// </summary>
	[TypeLibType((System.Int16)(TypeLibTypeFlags.FCanCreate))]
	[Guid("A0FADB3D-03D2-421C-82F3-32F6A0DD3184")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComImport()]
	public class ReportMgr8Class : IReportMgr8, ReportMgr8 {
		// Dispatch and default interface ClearQuestOleServer.ReportMgr8
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		[DispId(1)]
		public virtual extern object GetQueryDef();
		/// <summary>
		/// ReportMgr8 orders its DispIds differently from ReportMgr. Here ExecuteReport is 2,
		/// GetReportPrintJobStatus is 3 and SetHTMLFileName is 4, while ReportMgr uses 3, 4 and 2
		/// for the same names. A late-bound call must use the numbers of the class it targets.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[DispId(2)]
		public virtual extern void ExecuteReport();
		/// <summary>
		/// The status comes back as a raw int that no enumeration in this file interprets.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[DispId(3)]
		public virtual extern int GetReportPrintJobStatus();
		/// <summary>
		/// The path is converted to a BSTR; a null string is passed as a null BSTR.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[DispId(4)]
		public virtual extern void SetHTMLFileName([MarshalAs(UnmanagedType.BStr)] string HTMLPath);
	}

	/// <summary>
	/// CoClass for Interface ReportMgr
	/// </summary>
	[TypeLibType((System.Int16)(TypeLibTypeFlags.FCanCreate))]
	[Guid("3ACE8EF3-52FB-11D1-8C59-00A0C92337E5")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComImport()]
	public class ReportMgrClass : IReportMgr, ReportMgr {
		// Dispatch and default interface ClearQuestOleServer.ReportMgr
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		[DispId(1)]
		public virtual extern object GetQueryDef();
		/// <summary>
		/// In ReportMgr, SetHTMLFileName comes right after GetQueryDef at DispId 2, which
		/// ReportMgr8 gives to ExecuteReport.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[DispId(2)]
		public virtual extern void SetHTMLFileName([MarshalAs(UnmanagedType.BStr)] string HTMLPath);
		/// <summary>
		/// DispId 3 here is ExecuteReport, while in ReportMgr8 DispId 3 is GetReportPrintJobStatus.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[DispId(3)]
		public virtual extern void ExecuteReport();
		/// <summary>
		/// Both report-manager classes share DispId 1 for GetQueryDef, but this method's DispId 4
		/// is SetHTMLFileName in ReportMgr8.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[DispId(4)]
		public virtual extern int GetReportPrintJobStatus();
	}
}
