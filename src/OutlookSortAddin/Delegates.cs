/*
 * Handler signature that takes one FolderChangeEventArgs and returns nothing.
 */
namespace OutlookSortAddin
{
	public delegate void FolderChangeDelegate(FolderChangeEventArgs folderChangeEventArgs);
}
