/*
 * Records up to three Outlook folder entry IDs in the current user's registry, under the offline
 * exchange add-in key. They go in a subkey that lists folders to keep out of the web view pane
 * layout. The parent key is only opened, never created, so nothing is written when it is absent.
 */
using System;
using Microsoft.Win32;
namespace OutlookSortAddin
{
    class OfflineExchangeHelper
    {
        /// <summary>
        /// Set default folder id for offlineexchangeaddin autocheck excluding from use web view pane 
        /// </summary>
        /// <param name="PublicFoldersEntryID">Public Folders id</param>
        /// <param name="PublicFoldersAllPublicFoldersEntryID">All public folders id</param>
        /// <param name="FolderSyncIssuesEntryID">Sync folder id</param>
        internal void SaveDefaultFoldersEntryIDToRegistry(String PublicFoldersEntryID, String PublicFoldersAllPublicFoldersEntryID, String FolderSyncIssuesEntryID)
        {
            RegistryKey offlineExchangeAddinReg = null;
            RegistryKey excludingFromUseWebViewPaneLayoutReg = null;

            try
            {
                offlineExchangeAddinReg = Registry.CurrentUser.OpenSubKey(AppDefs.REG_KEY_OUTLOOK_OFFLINEEXCHANGE_ADDIN, true);

                if (offlineExchangeAddinReg != null)
                {

                    // CreateSubKey opens the subkey if it exists and creates it otherwise, so
                    // repeated calls update the same place.
                    excludingFromUseWebViewPaneLayoutReg = offlineExchangeAddinReg.CreateSubKey("FoldersForExcludingFromUseWebViewPaneLayout");
                    // Each value below is written only when its ID is non-empty, so an empty
                    // argument leaves any earlier value in place. A null argument throws on
                    // Length.
                    if (excludingFromUseWebViewPaneLayoutReg != null)
                    {

                        // Set data for registry
                        if (PublicFoldersEntryID.Length > 0)
                            excludingFromUseWebViewPaneLayoutReg.SetValue("PublicFolders", PublicFoldersEntryID);

                        if (PublicFoldersAllPublicFoldersEntryID.Length > 0)
                            excludingFromUseWebViewPaneLayoutReg.SetValue("PublicFoldersAllPublicFolders", PublicFoldersAllPublicFoldersEntryID);

                        if (FolderSyncIssuesEntryID.Length > 0)
                            excludingFromUseWebViewPaneLayoutReg.SetValue("FolderSyncIssues", FolderSyncIssuesEntryID);
                    }
                }
            }
            finally
            {
                // Runs even when opening or writing throws, and closes the child key before its
                // parent.
                if (excludingFromUseWebViewPaneLayoutReg != null)
                    excludingFromUseWebViewPaneLayoutReg.Close();

                if (offlineExchangeAddinReg != null)
                    offlineExchangeAddinReg.Close();
            }
        }
    }
}
