/*
 * When constructed, passes each top-level folder of the current Outlook session to
 * GetSubFolderList, giving each one a fresh list that is cleared afterwards. The three folder
 * handlers each only write the same console line.
 */
using System;

using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutlookSortAddin
{
    partial class FoldersChangeEventSinker
    {
        private Outlook.Application app;
        private Outlook.NameSpace nSpace;
        private System.Collections.ArrayList subFolderList;

        public FoldersChangeEventSinker()
        {
            try
            {
                app = new Outlook.Application();

                {
                    // Iterates the session of the shared AppCurrentContext application, not the
                    // app instance created above. A new list for each top-level folder keeps one
                    // root's results apart from the next.
                    foreach (Outlook.MAPIFolder folder in AppCurrentContext.GetInstance().OutlookApplication.Session.Folders)
                    
                    {
                        subFolderList = new System.Collections.ArrayList();
                        GetSubFolderList(folder);
                        subFolderList.Clear();
                    }
                } 
            }
            catch (System.Exception e)
            {
                // Any failure, even part-way through the loop, ends the walk and is only printed
                // to the console.
                System.Console.WriteLine(e.Message);
            }

        }
        private void fol_FolderRemove()
        {
            System.Console.WriteLine("Folder has been changed....");
        }
        private void fol_FolderAdd(Outlook.MAPIFolder Folder)
        {
            System.Console.WriteLine("Folder has been changed....");
        }
        private void fol_FolderChange(Outlook.MAPIFolder Folder)
        {
            System.Console.WriteLine("Folder has been changed....");
        }
    }
}
