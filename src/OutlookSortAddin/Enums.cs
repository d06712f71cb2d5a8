/*
 * Integer codes for expanded or collapsed node state and data change kinds.
 */
namespace OutlookSortAddin
{
#region Application Custom Event Data

	public enum NodeState
	{
		Expanded = 0,
		Collapsed = 1
	}

	public enum DataChangeAction
	{
		Added = 0,
		Removed = 1,
		Changed = 2,
		None = 3
	}
#endregion
}
