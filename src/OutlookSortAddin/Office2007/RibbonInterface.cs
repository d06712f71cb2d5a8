/*
 * Declares COM imports of the Office ribbon interfaces, bound by fixed interface GUIDs and
 * dispatch IDs. Office calls GetCustomUI to fetch ribbon XML. It passes an IRibbonControl to
 * callbacks to identify the control, and IRibbonUI lets the add-in request refreshes.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace OutlookSortAddin.Office2007
{
	/// <summary>
	/// The GUID must match the Office interface exactly, or casting the COM object fails.
	/// </summary>
	[Guid("000C0395-0000-0000-C000-000000000046")]
	[TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual), ComImport]
	public interface IRibbonControl
	{
		[DispId(1)]
		string Id
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
			[DispId(1)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(2)]
		object Context
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
			[DispId(2)]
			[return: MarshalAs(UnmanagedType.IDispatch)]
			get;
		}

		[DispId(3)]
		string Tag
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
			[DispId(3)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}
	}

	[Guid("000C0396-0000-0000-C000-000000000046")]
	[TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual), ComImport]
	public interface IRibbonExtensibility
    {
		/// <summary>
		/// Receives the ribbon ID and returns the ribbon XML as a BSTR.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		[DispId(1)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetCustomUI([In, MarshalAs(UnmanagedType.BStr)] string RibbonID);
	}

	[Guid("000C03A7-0000-0000-C000-000000000046")]
	[ComImport, TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
	public interface IRibbonUI
	{
		/// <summary>
		/// Makes every control of this add-in requery its callbacks; InvalidateControl does this
		/// for one control ID.
		/// </summary>
		[DispId(1)]
		void Invalidate();

		[DispId(2)]
		void InvalidateControl(string ControlID);
		
	}
}
