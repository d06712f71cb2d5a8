// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook). Outlook is the host and
// cannot run here: this keeps an in-memory mailbox with only the members that the add-in calls,
// plus the few that a host (the tests and the example) needs to build the mailbox and open windows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType { olMailItem = 0, olPostItem = 6 }

    public enum OlExchangeConnectionMode { olNoExchange, olCachedOffline, olDisconnected, olCachedDisconnected, olOffline, olOnline }

    public enum OlUserPropertyType { olYesNo }

    public delegate void ApplicationEvents_11_ItemSendEventHandler(object Item, ref bool Cancel);
    public delegate void InspectorsEvents_NewInspectorEventHandler(Inspector Inspector);
    public delegate void ExplorerEvents_10_CloseEventHandler();
    public delegate void FoldersEvents_FolderAddEventHandler(MAPIFolder Folder);
    public delegate void FoldersEvents_FolderChangeEventHandler(MAPIFolder Folder);
    public delegate void FoldersEvents_FolderRemoveEventHandler();

    public class Application
    {
        private readonly Explorer explorer = new Explorer();

        public Application()
        {
            Session = new NameSpace(this);
            Inspectors = new Inspectors();
            Version = "14.0.0.0";
        }

        public NameSpace Session { get; private set; }
        public Inspectors Inspectors { get; private set; }
        public string Version { get; set; }

        public event ApplicationEvents_11_ItemSendEventHandler ItemSend;

        public Explorer ActiveExplorer()
        {
            // The same explorer comes back even after Close, unlike Outlook's ActiveExplorer,
            // which gives null when no explorer window is open.
            return explorer;
        }

        public Inspector ActiveInspector()
        {
            return Inspectors.Active;
        }

        internal bool RaiseItemSend(MailItem item)
        {
            bool cancel = false;
            if (ItemSend != null)
                ItemSend(item, ref cancel);
            return cancel;
        }
    }

    public class NameSpace
    {
        internal readonly Application Application;

        internal NameSpace(Application application)
        {
            Application = application;
            Folders = new Folders(null, this);
            ExchangeConnectionMode = OlExchangeConnectionMode.olNoExchange;
        }

        /// <summary>The root folder of each store.</summary>
        public Folders Folders { get; private set; }
        public OlExchangeConnectionMode ExchangeConnectionMode { get; set; }

        /// <summary>Finds the folder by its EntryID in any store; throws when there is none.</summary>
        public MAPIFolder GetFolderFromID(string EntryIDFolder, object EntryIDStore)
        {
            foreach (MAPIFolder store in Folders)
            {
                MAPIFolder found = store.Find(EntryIDFolder);
                if (found != null)
                    return found;
            }
            throw new COMException("The operation failed. An object could not be found.");
        }
    }

    public class Folders : IEnumerable
    {
        private readonly List<MAPIFolder> list = new List<MAPIFolder>();
        private readonly MAPIFolder owner;
        private readonly NameSpace session;

        internal Folders(MAPIFolder owner, NameSpace session)
        {
            this.owner = owner;
            this.session = session;
        }

        public event FoldersEvents_FolderAddEventHandler FolderAdd;
        public event FoldersEvents_FolderChangeEventHandler FolderChange;
        public event FoldersEvents_FolderRemoveEventHandler FolderRemove;

        public int Count { get { return list.Count; } }

        /// <summary>
        /// Creates a subfolder; a folder added to the session's Folders is the root of a new store.
        /// Without an OlItemType it holds the parent's item type. A taken name throws, as in Outlook.
        /// </summary>
        public MAPIFolder Add(string Name, object Type)
        {
            foreach (MAPIFolder f in list)
                if (string.Equals(f.Name, Name, StringComparison.OrdinalIgnoreCase))
                    throw new COMException("Cannot create the folder.");
            OlItemType type = Type is OlItemType ? (OlItemType)Type : (owner == null ? OlItemType.olMailItem : owner.DefaultItemType);
            MAPIFolder folder = new MAPIFolder(Name, type, owner, session);
            list.Add(folder);
            if (FolderAdd != null)
                FolderAdd(folder);
            return folder;
        }

        public IEnumerator GetEnumerator()
        {
            return list.ToArray().GetEnumerator();
        }
    }

    public class MAPIFolder
    {
        internal readonly NameSpace Session;
        private readonly MAPIFolder parent;

        internal MAPIFolder(string name, OlItemType type, MAPIFolder parent, NameSpace session)
        {
            Name = name;
            DefaultItemType = type;
            this.parent = parent;
            Session = session;
            EntryID = Guid.NewGuid().ToString("N").ToUpper();
            Folders = new Folders(this, session);
            Items = new Items();
        }

        public string Name { get; private set; }
        public string EntryID { get; private set; }
        public OlItemType DefaultItemType { get; private set; }
        public Folders Folders { get; private set; }
        public Items Items { get; private set; }

        internal MAPIFolder Store { get { return parent == null ? this : parent.Store; } }

        public string StoreID { get { return Store.EntryID; } }

        public string FolderPath { get { return (parent == null ? "\\\\" : parent.FolderPath + "\\") + Name; } }

        internal MAPIFolder Find(string entryID)
        {
            if (EntryID == entryID)
                return this;
            foreach (MAPIFolder child in Folders)
            {
                MAPIFolder found = child.Find(entryID);
                if (found != null)
                    return found;
            }
            return null;
        }
    }

    public class Items : IEnumerable
    {
        internal readonly List<object> List = new List<object>();

        public int Count { get { return List.Count; } }
        public bool IncludeRecurrences { get; set; }

        public object this[int index] { get { return List[index - 1]; } }

        /// <summary>
        /// Evaluates a filter of the form [Property] = 'value' on Subject or SenderName, where ''
        /// stands for a quote; as in Outlook, strings compare without regard to case.
        /// </summary>
        public Items Restrict(string Filter)
        {
            // Only this one shape parses in this stub, with single spaces around the equals sign;
            // Outlook accepts many more properties, operators and forms, which throw here.
            Match m = Regex.Match(Filter, @"^\[(Subject|SenderName)\] = '((?:[^']|'')*)'$");
            if (!m.Success)
                throw new COMException("Cannot parse condition. Error at \"" + Filter + "\".");
            string value = m.Groups[2].Value.Replace("''", "'");
            Items result = new Items();
            foreach (object o in List)
            {
                MailItem mail = o as MailItem;
                if (mail == null)
                    continue;
                string field = m.Groups[1].Value == "Subject" ? mail.Subject : mail.SenderName;
                if (string.Equals(field, value, StringComparison.OrdinalIgnoreCase))
                    result.List.Add(mail);
            }
            return result;
        }

        public IEnumerator GetEnumerator()
        {
            return List.ToArray().GetEnumerator();
        }
    }

    public class MailItem
    {
        /// <summary>Creates the mail in a folder, as Outlook keeps a new mail in Drafts.</summary>
        public MailItem(MAPIFolder folder)
        {
            UserProperties = new UserProperties();
            Parent = folder;
            folder.Items.List.Add(this);
        }

        public string Subject { get; set; }
        public string To { get; set; }
        public string SenderName { get; set; }
        public string ReceivedByName { get; set; }
        public bool Sent { get; private set; }
        public object Parent { get; private set; }
        public MAPIFolder SaveSentMessageFolder { get; set; }
        public UserProperties UserProperties { get; private set; }

        public object Move(MAPIFolder DestFldr)
        {
            ((MAPIFolder)Parent).Items.List.Remove(this);
            DestFldr.Items.List.Add(this);
            Parent = DestFldr;
            return this;
        }

        /// <summary>
        /// Does nothing in this stub; in Outlook, Save writes the item to its store.
        /// </summary>
        public void Save()
        {
        }

        /// <summary>
        /// Raises Application.ItemSend; unless a handler cancels, the mail is sent and its copy is
        /// filed in SaveSentMessageFolder, or else in its store's Sent Items.
        /// </summary>
        public void Send()
        {
            MAPIFolder folder = (MAPIFolder)Parent;
            if (folder.Session.Application.RaiseItemSend(this))
                return;
            Sent = true;
            MAPIFolder target = SaveSentMessageFolder;
            if (target == null)
                foreach (MAPIFolder f in folder.Store.Folders)
                    if (f.Name == "Sent Items")
                        target = f;
            if (target != null)
                Move(target);
        }
    }

    public class UserProperties
    {
        internal readonly List<UserProperty> List = new List<UserProperty>();

        public UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields, object DisplayFormat)
        {
            UserProperty property = new UserProperty(this, Name);
            List.Add(property);
            return property;
        }

        public UserProperty Find(string Name, object Custom)
        {
            return List.Find(p => p.Name == Name);
        }
    }

    public class UserProperty
    {
        private readonly UserProperties owner;

        internal UserProperty(UserProperties owner, string name)
        {
            this.owner = owner;
            Name = name;
        }

        public string Name { get; private set; }
        public object Value { get; set; }

        public void Delete()
        {
            owner.List.Remove(this);
        }
    }

    /// <summary>The items selected in an explorer.</summary>
    public class Selection
    {
        internal readonly List<object> List = new List<object>();

        public int Count { get { return List.Count; } }
        public object this[int index] { get { return List[index - 1]; } }
    }

    public interface ExplorerEvents_10_Event
    {
        event ExplorerEvents_10_CloseEventHandler Close;
    }

    public class Explorer : ExplorerEvents_10_Event
    {
        private ExplorerEvents_10_CloseEventHandler close;

        public Explorer()
        {
            Selection = new Selection();
            CommandBars = new CommandBars();
        }

        public Selection Selection { get; private set; }
        public CommandBars CommandBars { get; private set; }

        event ExplorerEvents_10_CloseEventHandler ExplorerEvents_10_Event.Close
        {
            add { close += value; }
            remove { close -= value; }
        }

        public void AddToSelection(object Item)
        {
            Selection.List.Add(Item);
        }

        public void ClearSelection()
        {
            Selection.List.Clear();
        }

        /// <summary>Closes the window, raising its Close event.</summary>
        public void Close()
        {
            if (close != null)
                close();
        }
    }

    public class Inspector
    {
        internal Inspector(object item)
        {
            CurrentItem = item;
            CommandBars = new CommandBars();
        }

        public object CurrentItem { get; private set; }
        public CommandBars CommandBars { get; private set; }
    }

    public class Inspectors : IEnumerable
    {
        private readonly List<Inspector> list = new List<Inspector>();

        public event InspectorsEvents_NewInspectorEventHandler NewInspector;

        internal Inspector Active { get { return list.Count == 0 ? null : list[list.Count - 1]; } }

        /// <summary>Opens a window on the item; it becomes the active inspector.</summary>
        public Inspector Add(object Item)
        {
            Inspector inspector = new Inspector(Item);
            list.Add(inspector);
            if (NewInspector != null)
                NewInspector(inspector);
            return inspector;
        }

        public IEnumerator GetEnumerator()
        {
            return list.ToArray().GetEnumerator();
        }
    }
}
