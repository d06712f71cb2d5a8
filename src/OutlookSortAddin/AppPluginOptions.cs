/*
 * Settings holder for the add-in: behaviour flags, the default destination folder's entry and
 * store IDs, the folder tree collection and root nodes, and a session ID. The registry loader
 * fills a new instance, and the saver reads the instance held by the shared context, so whatever
 * is set here is what gets persisted. Most properties store and return their field directly. The
 * exceptions are the two root-node setters, which also mark the options as loaded.
 */
namespace OutlookSortAddin
{
    public class AppPluginOptions
    {
        /// <summary>
        /// All flags start false; promptOnSending, logging and _autoFileSent rely on the field
        /// default rather than on the constructor.
        /// </summary>
        private bool 
            bMoveEntireEmailThread, 
            promptOnSending, 
            logging,
            displayPublicFolders, 
            bAddButtonsToStandardCommandBar,
            _autoFileSent;
        /// <summary>
        /// The constructor sets both to empty strings, so length checks see zero rather than null
        /// unless a setter assigns null.
        /// </summary>
        private string 
            sDefaultFolderEntryID, 
            sDefaultFolderStoreID;
        private Node 
            folderRootNode, 
            backupFolderRootNode;
        private OutlookFolderTreeCollection olFoldersTreeCollection;
        private string currentSessionID;
        /// <summary>
        /// Set true by the registry loader when a stored folder list exists and by every
        /// FolderRootNode assignment; nothing here sets it back to false.
        /// </summary>
        public bool IsLoaded;
        /// <summary>
        /// Lock object taken only inside the BackupFolderRootNode setter.
        /// </summary>
        private object syncroot = new object();

        public AppPluginOptions()
        {
            displayPublicFolders=false;
            bMoveEntireEmailThread = false;
            sDefaultFolderEntryID = sDefaultFolderStoreID = string.Empty;
            bAddButtonsToStandardCommandBar=false;
        }

        public bool MoveEntireEmailThread
        {
            get
            {
                return bMoveEntireEmailThread;
            }
            set
            {
                bMoveEntireEmailThread = value;
            }
        }

        public bool PromptOnSending
        {
            get
            {
                return promptOnSending;
            }
            set
            {
                promptOnSending = value;
            }
        }

        public bool Logging
        {
            get
            {
                return logging;
            }
            set
            {
                logging = value;
            }
        }

        public string DefaultFolderEntryID
        {
            get
            {
                return sDefaultFolderEntryID;
            }
            set
            {
                sDefaultFolderEntryID = value;
            }
        }

        public string DefaultFolderStoreID
        {
            get
            {
                return sDefaultFolderStoreID;
            }
            set
            {
                sDefaultFolderStoreID = value;
            }
        }

        public bool AddButtonsToStandardCommandBar
        {
            get
            {
                return bAddButtonsToStandardCommandBar;
            }
            set
            {
                bAddButtonsToStandardCommandBar = value;
            }
        }

        public bool DisplayPF
        {
            get
            {
                return displayPublicFolders;
            }
            set
            {
                displayPublicFolders = value;
            }
        }

        public bool AutoFile
        {
            set { _autoFileSent = value; }
            get { return _autoFileSent; }
        }

        public Node FolderRootNode
        {
            get
            {
                return folderRootNode;
            }
            set
            {
                folderRootNode = value;
                // Any assignment, even of null, marks the options as loaded.
                IsLoaded = true;
            }
        }

        public Node BackupFolderRootNode
        {
            get
            {
                return backupFolderRootNode;
            }
            set
            {
                // The backup and the live root end up referring to the same node. The live-root
                // assignment runs under syncroot and goes through FolderRootNode's setter, which
                // also sets IsLoaded.
                backupFolderRootNode = value;
                lock (syncroot)
                {
                    FolderRootNode = value;
                }
            }
        }

        public OutlookFolderTreeCollection FoldersTreeCollection
        {
            get
            {
                return olFoldersTreeCollection;
            }
            set
            {
                olFoldersTreeCollection = value;
            }
        }

        public string sessionID
        {
            get
            {
                return currentSessionID;
            }
            set
            {
                currentSessionID = value;
            }
        }
    }
}
