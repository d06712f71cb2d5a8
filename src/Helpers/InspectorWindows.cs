/*
 * Groups four raw window handles: one inspector window plus To, Subject and Send windows.
 */
using System;

namespace Helpers
{
	public struct InspectorWindows
	{
		public IntPtr hInspectorWnd;
		public IntPtr hToWnd;
		public IntPtr hSubjectWnd;
		public IntPtr hSendWnd;
	}
}
