using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Text;

namespace Helpers
{
	/// <summary>
	/// Finds Outlook's inspector windows and their To, Subject and Send controls through user32.
	/// </summary>
	public class Helper
	{
		private delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

		[DllImport("user32.dll", EntryPoint = "FindWindowEx", CharSet = CharSet.Auto)]
		public static extern IntPtr FindWindowExByClass(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, IntPtr lpszWindow);

		[DllImport("user32.dll")]
		private static extern bool EnumChildWindows(IntPtr hWndParent, EnumWindowsProc lpEnumFunc, IntPtr lParam);

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		private static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		private static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		private static extern int GetWindowTextLength(IntPtr hWnd);

		public static string GetText(IntPtr hWnd)
		{
			StringBuilder text = new StringBuilder(GetWindowTextLength(hWnd) + 1);
			GetWindowText(hWnd, text, text.Capacity);
			return text.ToString();
		}

		/// <summary>
		/// One entry for each top-level inspector window (class "rctrl_renwnd32") that has a To or
		/// Subject box. Among its child windows, the first rich edit box is To and the last is
		/// Subject (Cc lies between them); Send is the button whose text is "Send" without its
		/// accelerator. A control that is not found keeps a zero handle. Outlook 2002 and 2003 name
		/// the rich edit class RichEdit20W, later versions RichEdit20WPT.
		/// </summary>
		public static ArrayList FindTargetWindows(int outlookVersion)
		{
			ArrayList arrWindows = new ArrayList();
			string editClass = (outlookVersion == 2002 || outlookVersion == 2003) ? "RichEdit20W" : "RichEdit20WPT";
			IntPtr hWnd = FindWindowExByClass(IntPtr.Zero, IntPtr.Zero, "rctrl_renwnd32", IntPtr.Zero);
			while (hWnd != IntPtr.Zero)
			{
				InspectorWindows item = new InspectorWindows();
				item.hInspectorWnd = hWnd;
				EnumChildWindows(hWnd, delegate(IntPtr hChild, IntPtr lParam)
				{
					StringBuilder className = new StringBuilder(256);
					GetClassName(hChild, className, className.Capacity);
					if (className.ToString() == editClass)
					{
						if (item.hToWnd == IntPtr.Zero)
							item.hToWnd = hChild;
						else
							item.hSubjectWnd = hChild;
					}
					else if (className.ToString() == "Button" && GetText(hChild).Replace("&", "") == "Send")
					{
						item.hSendWnd = hChild;
					}
					return true;
				}, IntPtr.Zero);

				if (item.hToWnd != IntPtr.Zero || item.hSubjectWnd != IntPtr.Zero)
					arrWindows.Add(item);

				hWnd = FindWindowExByClass(IntPtr.Zero, hWnd, "rctrl_renwnd32", IntPtr.Zero);
			}
			return arrWindows;
		}
	}
}
