/*
 * Pairs an Outlook Inspector with an Office command bar button.
 */
namespace OutlookSortAddin
{

	public struct InspectorObjects
	{
		public Microsoft.Office.Interop.Outlook.Inspector objInspector;
		public Microsoft.Office.Core.CommandBarButton objInspectorButton;
	}
}
