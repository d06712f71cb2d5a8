using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace OutlookSortAddin
{
    /// <summary>
    /// A folder in the folder dialog's tree. ID is the collection key; EntryID and StoreID name
    /// the Outlook folder. The strings start empty, never null.
    /// </summary>
    public class OutlookFolderTreeNode : TreeNode
    {
        public string ID { get; set; }
        public string EntryID { get; set; } = string.Empty;
        public string StoreID { get; set; } = string.Empty;
        public string SessionID { get; set; } = string.Empty;
        public string ParentID { get; set; } = string.Empty;
        public int NodeIndex { get; set; }
        public int Depth { get; set; }
        public NodeState NodeState { get; set; } = NodeState.Collapsed;

        public OutlookFolderTreeNode(string text)
            : base(text)
        {
            ID = Guid.NewGuid().ToString().ToUpper();
        }
    }

    /// <summary>
    /// Every folder node of the dialog, keyed by ID; kept in the registry as XML between starts.
    /// </summary>
    public class OutlookFolderTreeCollection : Dictionary<string, OutlookFolderTreeNode>
    {
        /// <summary>
        /// The node of the Outlook folder with this EntryID, or null.
        /// </summary>
        public OutlookFolderTreeNode GetFolderByID(string entryID)
        {
            foreach (OutlookFolderTreeNode node in Values)
            {
                if (node.EntryID == entryID)
                    return node;
            }
            return null;
        }

        /// <summary>
        /// The first node whose text starts with the typed text, or null; nothing typed matches
        /// nothing.
        /// </summary>
        public OutlookFolderTreeNode GetFolderByName(string text)
        {
            List<OutlookFolderTreeNode> matches = GetMatchingFoldersByName(text);
            return matches.Count > 0 ? matches[0] : null;
        }

        /// <summary>
        /// Every node whose text starts with the typed text, ignoring case, in the collection's
        /// order.
        /// </summary>
        public List<OutlookFolderTreeNode> GetMatchingFoldersByName(string text)
        {
            List<OutlookFolderTreeNode> matches = new List<OutlookFolderTreeNode>();
            if (String.IsNullOrEmpty(text))
                return matches;
            foreach (OutlookFolderTreeNode node in Values)
            {
                if (node.Text.StartsWith(text, StringComparison.CurrentCultureIgnoreCase))
                    matches.Add(node);
            }
            return matches;
        }

        public int GetMaxDepth()
        {
            int maxDepth = 0;
            foreach (OutlookFolderTreeNode node in Values)
            {
                maxDepth = Math.Max(maxDepth, node.Depth);
            }
            return maxDepth;
        }

        /// <summary>
        /// The nodes at this depth, by NodeIndex, so that inserting each at its NodeIndex rebuilds
        /// the saved order.
        /// </summary>
        public List<OutlookFolderTreeNode> GetOutlookTreeNodesSubListByDepth(int depth)
        {
            List<OutlookFolderTreeNode> sublist = new List<OutlookFolderTreeNode>();
            foreach (OutlookFolderTreeNode node in Values)
            {
                if (node.Depth == depth)
                    sublist.Add(node);
            }
            // A stable sort: nodes with equal NodeIndex keep the collection's order.
            return sublist.OrderBy(n => n.NodeIndex).ToList();
        }

        /// <summary>
        /// Drops the nodes that the last walk of Outlook's folders did not stamp with sessionID.
        /// </summary>
        public void RemoveMissingFolders(string sessionID)
        {
            foreach (OutlookFolderTreeNode node in new List<OutlookFolderTreeNode>(Values))
            {
                if (node.SessionID != sessionID)
                    Remove(node.ID);
            }
        }

        public string ToXML()
        {
            StringWriter text = new StringWriter();
            using (XmlWriter writer = XmlWriter.Create(text))
            {
                writer.WriteStartElement("Folders");
                foreach (OutlookFolderTreeNode node in Values)
                {
                    writer.WriteStartElement("Folder");
                    writer.WriteAttributeString("ID", node.ID);
                    writer.WriteAttributeString("ParentID", node.ParentID);
                    writer.WriteAttributeString("EntryID", node.EntryID);
                    writer.WriteAttributeString("StoreID", node.StoreID);
                    writer.WriteAttributeString("SessionID", node.SessionID);
                    writer.WriteAttributeString("Text", node.Text);
                    writer.WriteAttributeString("NodeIndex", node.NodeIndex.ToString());
                    writer.WriteAttributeString("Depth", node.Depth.ToString());
                    writer.WriteAttributeString("NodeState", node.NodeState.ToString());
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            return text.ToString();
        }

        public static OutlookFolderTreeCollection FromXML(string xml)
        {
            OutlookFolderTreeCollection collection = new OutlookFolderTreeCollection();
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            foreach (XmlElement folder in doc.DocumentElement.ChildNodes)
            {
                OutlookFolderTreeNode node = new OutlookFolderTreeNode(folder.GetAttribute("Text"));
                node.ID = folder.GetAttribute("ID");
                node.ParentID = folder.GetAttribute("ParentID");
                node.EntryID = folder.GetAttribute("EntryID");
                node.StoreID = folder.GetAttribute("StoreID");
                node.SessionID = folder.GetAttribute("SessionID");
                node.NodeIndex = Int32.Parse(folder.GetAttribute("NodeIndex"));
                node.Depth = Int32.Parse(folder.GetAttribute("Depth"));
                node.NodeState = (NodeState)Enum.Parse(typeof(NodeState), folder.GetAttribute("NodeState"));
                collection.Add(node.ID, node);
            }
            return collection;
        }
    }
}
