using System.Collections.Generic;

namespace OutlookSortAddin
{
    /// <summary>
    /// What FolderTreeFactory records of one Outlook folder. The strings start empty rather than
    /// null, as the root has no Outlook folder behind it.
    /// </summary>
    public class NodeInfo
    {
        public int NodeIndex { get; set; }
        public int Depth { get; set; }
        public string ID { get; set; } = string.Empty;
        public string EntryID { get; set; } = string.Empty;
        public string StoreID { get; set; } = string.Empty;
        public string SessionID { get; set; } = string.Empty;
        public string Name { get; set; }

        public NodeInfo(string name)
        {
            Name = name;
        }
    }

    /// <summary>
    /// One folder of the tree that FolderTreeFactory builds in the background.
    /// </summary>
    public class Node
    {
        private NodeInfo data;
        private List<Node> children = new List<Node>();

        public Node(NodeInfo data)
        {
            this.data = data;
        }

        public NodeInfo Data
        {
            get { return data; }
        }

        public List<Node> Children
        {
            get { return children; }
        }

        public void AddChildren(Node node)
        {
            children.Add(node);
        }
    }
}
