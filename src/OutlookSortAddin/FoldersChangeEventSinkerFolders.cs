using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutlookSortAddin
{
    partial class FoldersChangeEventSinker
    {
        /// <summary>
        /// Adds the folder and all its subfolders to subFolderList and listens to each one's
        /// folder changes.
        /// </summary>
        private void GetSubFolderList(Outlook.MAPIFolder folder)
        {
            subFolderList.Add(folder);
            Outlook.Folders folders = folder.Folders;
            folders.FolderAdd += new Outlook.FoldersEvents_FolderAddEventHandler(fol_FolderAdd);
            folders.FolderChange += new Outlook.FoldersEvents_FolderChangeEventHandler(fol_FolderChange);
            folders.FolderRemove += new Outlook.FoldersEvents_FolderRemoveEventHandler(fol_FolderRemove);
            foreach (Outlook.MAPIFolder subFolder in folders)
            {
                GetSubFolderList(subFolder);
            }
        }
    }
}
