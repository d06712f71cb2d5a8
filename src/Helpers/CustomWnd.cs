using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using OutlookSortAddin;

namespace Helpers
{
	/// <summary>
	/// Subclasses an inspector's To, Subject or Send control and passes focus gained and lost and
	/// mouse enter and leave on it to Connect.OnEvent, while _bRaiseEvents is true.
	/// </summary>
	public class CustomWnd : NativeWindow
	{
		private const int WM_SETFOCUS = 0x0007;
		private const int WM_KILLFOCUS = 0x0008;
		private const int WM_MOUSEMOVE = 0x0200;
		private const int WM_MOUSELEAVE = 0x02A3;
		private const uint TME_LEAVE = 0x00000002;

		[StructLayout(LayoutKind.Sequential)]
		private struct TRACKMOUSEEVENT
		{
			public int cbSize;
			public uint dwFlags;
			public IntPtr hwndTrack;
			public uint dwHoverTime;
		}

		[DllImport("user32.dll")]
		private static extern bool TrackMouseEvent(ref TRACKMOUSEEVENT lpEventTrack);

		private Connect _connect;
		private ControlType _type;
		private bool _bMouseInside;
		public bool _bRaiseEvents;

		public CustomWnd(Connect connect, ControlType type)
		{
			_connect = connect;
			_type = type;
			_bRaiseEvents = true;
		}

		protected override void WndProc(ref Message m)
		{
			base.WndProc(ref m);

			if (!_bRaiseEvents)
				return;

			switch (m.Msg)
			{
				case WM_SETFOCUS:
					_connect.OnEvent(_type, EventType.GotFocus, Helper.GetText(Handle));
					break;
				case WM_KILLFOCUS:
					_connect.OnEvent(_type, EventType.LostFocus, Helper.GetText(Handle));
					break;
				case WM_MOUSEMOVE:
					if (!_bMouseInside)
					{
						// Ask for WM_MOUSELEAVE, which Windows sends once the mouse leaves.
						_bMouseInside = true;
						TRACKMOUSEEVENT tme = new TRACKMOUSEEVENT();
						tme.cbSize = Marshal.SizeOf(tme);
						tme.dwFlags = TME_LEAVE;
						tme.hwndTrack = Handle;
						TrackMouseEvent(ref tme);
						_connect.OnEvent(_type, EventType.MouseEnter, Helper.GetText(Handle));
					}
					break;
				case WM_MOUSELEAVE:
					_bMouseInside = false;
					_connect.OnEvent(_type, EventType.MouseLeave, Helper.GetText(Handle));
					break;
			}
		}
	}
}
