/*
 * Builds in-memory trees of Outlook mail folders and carries folder-change notifications.
 * CreateFolderTreeData walks each top-level folder it is given and asks CheckToContinue whether to
 * keep it. It then recursively turns each kept folder and its kept subfolders into Node objects
 * under a synthetic "Root". CheckToContinue reads the shared plugin options and the session's
 * Exchange connection mode on every call, so the options must already be in AppCurrentContext
 * before a build. AddChildMapiFolder inserts one new folder into the stored
 * OutlookFolderTreeCollection beneath its parent's entry.
 */
using System;
using Microsoft.Office.Interop.Outlook;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace OutlookSortAddin
{
    #region FolderChangeEventArgs

    /// <summary>
    /// Pairs the kind of change with the Outlook folder it concerns.
    /// </summary>
    public class FolderChangeEventArgs : System.EventArgs
    {
        public DataChangeAction DataChange { get; set; }
        public MAPIFolder Folder { get; set; }

        public FolderChangeEventArgs(DataChangeAction dataChangeAction, MAPIFolder folders)
        {
            DataChange = dataChangeAction;
            Folder = folders;
        }
    }

    #endregion //FolderChangeEventArgs


    #region FolderTreeFactory

    class FolderTreeFactory
    {
        /// <summary>
        /// Static, so handlers attach to the type rather than to an instance.
        /// </summary>
        public static event FolderChangeDelegate FolderChanged;

        internal static Node CreateFolderTreeData(
            string sessionID,
            bool attachEvents,
            Folders outlookFolders)
        {
            // Top-level folders get index and depth -1, their children 0, grandchildren 1, and so
            // on, because each recursion level adds one.
            int currentIndex = -1;
            var nodeInfoRoot = new NodeInfo("Root");
            var root = new Node(nodeInfoRoot);
            AppCurrentContext.GetInstance().log(DateTime.Now.ToString() + "connection mode" + AppCurrentContext.GetInstance().OutlookApplication.Session.ExchangeConnectionMode);
            foreach (MAPIFolder of in outlookFolders)
            {
                // An exception on a top-level folder is rethrown and aborts the whole build,
                // whereas failing subfolders inside GetNodeInfo are only skipped.
                try
                {
                    AppCurrentContext.GetInstance().log(DateTime.Now.ToString() + " current folder " + of.Name);

                    if (!CheckToContinue(of))
                        continue;

                    var node = GetNodeInfo(of, currentIndex, sessionID);
                    root.AddChildren(node);
                }
                catch (System.Exception)
                {

                    throw;
                }
            }

            return root;
        }

        /// <summary>
        /// NodeIndex and Depth both take currentIndex, so they are equal on every node built here.
        /// </summary>
        private static Node GetNodeInfo(
            MAPIFolder emailFolder,
            int currentIndex,
            string sessionID)
        {
            #region Get Node's info

            var nodeInfo = new NodeInfo(emailFolder.Name)
            {
                NodeIndex = currentIndex,
                EntryID = emailFolder.EntryID,
                StoreID = emailFolder.StoreID,
                SessionID = sessionID,
                Name = emailFolder.Name,
                Depth = currentIndex
            };

            #endregion //Get Node's info

            var node = new Node(nodeInfo);

            foreach (MAPIFolder folder in emailFolder.Folders)
            {
                // A subfolder that throws while being read is left out together with its whole
                // subtree, and its siblings are still processed.
                try
                {
                    if (!CheckToContinue(folder))
                        continue;
                    node.Children.Add(
                        GetNodeInfo(
                        folder,
                        currentIndex + 1,
                        sessionID));
                }
                catch { }
            }

            return node;
        }

        /// <summary>
        /// Returns true only for folders to show, checked in this order. A post folder already in
        /// the stored collection, matched by entry ID, is dropped. Other post folders are dropped
        /// unless DisplayPF is set. Folders that are neither mail nor post folders are dropped, and
        /// so are paths containing \Sync Issues. Any exception during the checks yields false,
        /// hiding that folder.
        /// </summary>
        private static bool CheckToContinue(MAPIFolder folder)
        {
            try
            {
                if (folder.DefaultItemType == OlItemType.olPostItem && AppCurrentContext.GetInstance().PluginOptions.FoldersTreeCollection.GetFolderByID(folder.EntryID) != null)
                    return false;

                if (!AppCurrentContext.GetInstance().PluginOptions.DisplayPF && folder.DefaultItemType == OlItemType.olPostItem)
                    return false;

                // folder types are olMailItem (0) or olPostItem (6)
                if (folder.DefaultItemType != OlItemType.olMailItem && folder.DefaultItemType != OlItemType.olPostItem)
                    return false;

                // don't include known faux folders corresponding to 'sync issues'
                if (folder.FolderPath.Contains(@"\Sync Issues"))
                    return false;

                //Don't include public folders in offline/disconnected modes
                var currConnMode = AppCurrentContext.GetInstance().OutlookApplication.Session.ExchangeConnectionMode;
                // Only these offline or no-Exchange modes hide paths containing \Public Folders;
                // any other mode falls through to true.
                switch (currConnMode)
                {
                    case Microsoft.Office.Interop.Outlook.OlExchangeConnectionMode.olNoExchange:
                    case Microsoft.Office.Interop.Outlook.OlExchangeConnectionMode.olCachedDisconnected:
                    case Microsoft.Office.Interop.Outlook.OlExchangeConnectionMode.olDisconnected:
                    case Microsoft.Office.Interop.Outlook.OlExchangeConnectionMode.olCachedOffline:
                    case Microsoft.Office.Interop.Outlook.OlExchangeConnectionMode.olOffline:
                        if (folder.FolderPath.Contains(@"\Public Folders"))
                            return false;
                        break;
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Finds the parent in the stored collection by emailFolder's entry ID and attaches a node
        /// for child one level below it. NodeIndex and Depth are the parent's plus one, so a parent
        /// at depth 2 gives 3. ParentID is the parent's ID, and the node gets a fresh uppercase
        /// GUID as its own ID. The node is nested in parent.Nodes and also registered in the
        /// collection under that ID, so lookups by ID find it. It returns true whenever it
        /// completes.
        /// </summary>
        public static bool AddChildMapiFolder(
            MAPIFolder emailFolder,
            MAPIFolder child,
            string sessionID)
        {
            OutlookFolderTreeNode parent = null;

            var tree = AppCurrentContext.GetInstance().PluginOptions.FoldersTreeCollection;
            parent = AppCurrentContext.GetInstance().PluginOptions.FoldersTreeCollection.GetFolderByID(emailFolder.EntryID);

            var newOfftNode = new OutlookFolderTreeNode(child.Name);

            newOfftNode.EntryID = child.EntryID;
            newOfftNode.StoreID = child.StoreID;
            newOfftNode.NodeIndex = parent.NodeIndex + 1;
            newOfftNode.SessionID = sessionID;
            newOfftNode.Text = child.Name;
            newOfftNode.Depth = parent.Depth + 1;
            newOfftNode.ParentID = parent.ID;
            newOfftNode.ID = System.Guid.NewGuid().ToString().ToUpper();
            newOfftNode.Name = child.Name;

            parent.Nodes.Add(newOfftNode);
            tree.Add(newOfftNode.ID, newOfftNode);

            return true;
        }
        /// <summary>
        /// Recursively mirrors a folder and every subfolder into OutlookFolderTreeNode objects
        /// without CheckToContinue filtering. Each child gets currentIndex + 1 and its parent's
        /// newly generated ID as ParentID, so every call produces a tree with new IDs.
        /// </summary>
        private static OutlookFolderTreeNode GetOutlookFolderNode(
            MAPIFolder folder,
            int currentIndex,
            string sessionID,
            string parentID)
        {
            var newOfftNode = new OutlookFolderTreeNode(folder.Name);

            newOfftNode.EntryID = folder.EntryID;
            newOfftNode.StoreID = folder.StoreID;
            newOfftNode.NodeIndex = currentIndex;
            newOfftNode.SessionID = sessionID;
            newOfftNode.Text = folder.Name;
            newOfftNode.Depth = currentIndex;
            newOfftNode.ParentID = parentID;
            newOfftNode.ID = System.Guid.NewGuid().ToString().ToUpper();

            foreach (MAPIFolder child in folder.Folders)
            {
                newOfftNode.Nodes.Add(
                    GetOutlookFolderNode(
                    child,
                    currentIndex + 1,
                    sessionID,
                    newOfftNode.ID));
            }

            return newOfftNode;
        }
    }
    #endregion //FolderTreeFactory
}
