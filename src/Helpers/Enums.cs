/*
 * Fixed integer codes for four inspector controls and four focus and mouse event kinds.
 */
namespace Helpers
{
	public enum ControlType
	{
		To = 0,
		Subject = 1,
		Send = 2,
		PaneSend = 3
		
	}

	public enum EventType
	{
		GotFocus = 0,
		LostFocus = 1,
		MouseEnter = 2,
		MouseLeave = 3
	}
}
