/*
 * Shows the cached Outlook folder tree in a dialog and lets the user pick a folder by clicking or
 * by type-ahead search, reorder top-level folders, create a subfolder, and choose one of two
 * filing options. The constructor stamps a new session ID into the shared PluginOptions.
 * InitializeForm then walks the folder hierarchy under that ID, prunes the cache, and rebuilds the
 * view from the shared FoldersTreeCollection, so it must run before the user picks a folder. Load
 * preselects the predicted folder, OK resolves the chosen node back to a MAPIFolder, and
 * FormClosing writes each node's on-screen position into NodeIndex so the next rebuild keeps the
 * order. The quickSearchFocused flag is shared state between the handlers: it is switched off
 * around programmatic text changes so they do not start a new search.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Microsoft.Office.Interop.Outlook;
using OutlookSortAddin.Properties;

namespace OutlookSortAddin
{
	/// <summary>
	/// Summary description for frmSelectFolder.
	/// </summary>
	public class frmSelectFolder : System.Windows.Forms.Form 
	{
		/// <summary>
		/// Last failure as an AppError, replaced by each caught exception and read through Error;
		/// the constructor starts it as an empty AppError.
		/// </summary>
		private AppError error;

		/// <summary>
		/// Stays null unless OK resolves a non-top-level node or setSelectedFolder is called; the
		/// caller reads it through SelectedFolder.
		/// </summary>
		private MAPIFolder selectedFolder = null;

		private MAPIFolder locationFolder; //Current main select folder
		private System.Windows.Forms.Panel pnlMain;
		private System.Windows.Forms.ImageList imgList;
		private System.Windows.Forms.GroupBox grpSelectFolder;
		private System.Windows.Forms.PictureBox picSearch;
		private System.Windows.Forms.TextBox txtQuickSearch;
		private System.Windows.Forms.Button btnMoveDown;
		private System.Windows.Forms.Button btnMoveUp;				
		private System.Windows.Forms.Label lblVersion;
        private System.Windows.Forms.CheckBox chkAllThread;
        /// <summary>
        /// Holds OutlookFolderTreeNode objects owned by the shared FoldersTreeCollection, so the
        /// same node objects are detached and reattached each time the dialog is built.
        /// </summary>
        internal TreeDraw lstEmailFolders;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Button btn_CreateFld;
        private System.Windows.Forms.CheckBox AllEmailFromSender;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Gate for the quick search: TextChanged only searches while this is true, and
		/// HandlePressedKey only redirects typing while it is false. Handlers clear it around their
		/// own Text assignments so those writes do not trigger another search.
		/// </summary>
		bool quickSearchFocused;
		/// <summary>
		/// Set in Shown; until then Enter does not clear the search box, so the text Load puts
		/// there survives the first focus.
		/// </summary>
		bool bLoaded;
		/// <summary>
		/// True only when the last key pressed in the search box was Delete or Backspace;
		/// TextChanged uses it to avoid completing the same folder again while the user deletes.
		/// </summary>
		bool bDelPressed;
		/// <summary>
		/// Position in the list of folders matching the first letter, used when the same letter is
		/// pressed repeatedly; OK resets it to 0.
		/// </summary>
		int cycleCounter;
		bool closeFlag;
        /// <summary>
        /// Predicted folder fetched in Load and released in the finally block of InitializeForm.
        /// </summary>
        private MAPIFolder defaultFolder;

		/// <summary>
		/// Upper-case GUID. TraverseFolderNode stamps it on every node it visits, and it is then
		/// passed to RemoveMissingFolders.
		/// </summary>
		private String sessionID;
		/// <summary>
		/// Permissions from the caller. The exclusion handlers restore Enabled to these values
		/// rather than to true.
		/// </summary>
		private bool allowChkAllThread, allowChkAllFromSender;

		/// <summary>
		/// Disposes the designer container, which owns both image lists, before the base form is
		/// disposed.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSelectFolder));
			this.pnlMain = new System.Windows.Forms.Panel();
			this.grpSelectFolder = new System.Windows.Forms.GroupBox();
			this.AllEmailFromSender = new System.Windows.Forms.CheckBox();
			this.btn_CreateFld = new System.Windows.Forms.Button();
			this.picSearch = new System.Windows.Forms.PictureBox();
			this.txtQuickSearch = new System.Windows.Forms.TextBox();
			this.btnMoveDown = new System.Windows.Forms.Button();
			this.btnMoveUp = new System.Windows.Forms.Button();
			this.lblVersion = new System.Windows.Forms.Label();
			this.chkAllThread = new System.Windows.Forms.CheckBox();
			this.imgList = new System.Windows.Forms.ImageList(this.components);
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.lstEmailFolders = new TreeDraw();
			this.pnlMain.SuspendLayout();
			this.grpSelectFolder.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picSearch)).BeginInit();
			this.SuspendLayout();
			// 
			// pnlMain
			// 
			this.pnlMain.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
			this.pnlMain.Controls.Add(this.grpSelectFolder);
			this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlMain.Location = new System.Drawing.Point(0, 0);
			this.pnlMain.Name = "pnlMain";
			this.pnlMain.Size = new System.Drawing.Size(316, 376);
			this.pnlMain.TabIndex = 0;
			// 
			// grpSelectFolder
			// 
			this.grpSelectFolder.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
			this.grpSelectFolder.Controls.Add(this.AllEmailFromSender);
			this.grpSelectFolder.Controls.Add(this.btn_CreateFld);
			this.grpSelectFolder.Controls.Add(this.picSearch);
			this.grpSelectFolder.Controls.Add(this.txtQuickSearch);
			this.grpSelectFolder.Controls.Add(this.btnMoveDown);
			this.grpSelectFolder.Controls.Add(this.btnMoveUp);
			this.grpSelectFolder.Controls.Add(this.lblVersion);
			this.grpSelectFolder.Controls.Add(this.chkAllThread);
			this.grpSelectFolder.Controls.Add(this.lstEmailFolders);
			this.grpSelectFolder.Controls.Add(this.btnCancel);
			this.grpSelectFolder.Controls.Add(this.btnOK);
			this.grpSelectFolder.Location = new System.Drawing.Point(3, 3);
			this.grpSelectFolder.Name = "grpSelectFolder";
			this.grpSelectFolder.Size = new System.Drawing.Size(310, 371);
			this.grpSelectFolder.TabIndex = 10;
			this.grpSelectFolder.TabStop = false;
			this.grpSelectFolder.Text = "Folder Select";
			// 
			// AllEmailFromSender
			// 
			this.AllEmailFromSender.AutoSize = true;
			this.AllEmailFromSender.Location = new System.Drawing.Point(9, 310);
			this.AllEmailFromSender.Name = "AllEmailFromSender";
			this.AllEmailFromSender.Size = new System.Drawing.Size(216, 17);
			this.AllEmailFromSender.TabIndex = 17;
			this.AllEmailFromSender.Text = "File all emails from sender (current folder)";
			this.AllEmailFromSender.UseVisualStyleBackColor = true;
			this.AllEmailFromSender.CheckedChanged += new System.EventHandler(this.AllEmailFromSender_CheckedChanged);
			// 
			// btn_CreateFld
			// 
			this.btn_CreateFld.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btn_CreateFld.Enabled = false;
			this.btn_CreateFld.Image = global::OutlookSortAddin.Properties.Resources.asterisk_small_yellow;
			this.btn_CreateFld.Location = new System.Drawing.Point(274, 17);
			this.btn_CreateFld.Name = "btn_CreateFld";
			this.btn_CreateFld.Size = new System.Drawing.Size(28, 20);
			this.btn_CreateFld.TabIndex = 16;
			this.btn_CreateFld.UseVisualStyleBackColor = true;
			this.btn_CreateFld.Click += new System.EventHandler(this.CreateFldBtn_Click);
			// 
			// picSearch
			// 
			this.picSearch.Image = global::OutlookSortAddin.Properties.Resources.search_16x16;
			this.picSearch.Location = new System.Drawing.Point(11, 18);
			this.picSearch.Name = "picSearch";
			this.picSearch.Size = new System.Drawing.Size(16, 16);
			this.picSearch.TabIndex = 14;
			this.picSearch.TabStop = false;
			// 
			// txtQuickSearch
			// 
			this.txtQuickSearch.Location = new System.Drawing.Point(30, 17);
			this.txtQuickSearch.Name = "txtQuickSearch";
			this.txtQuickSearch.Size = new System.Drawing.Size(237, 20);
			this.txtQuickSearch.TabIndex = 0;
			this.txtQuickSearch.TextChanged += new System.EventHandler(this.txtQuickSearch_TextChanged);
			this.txtQuickSearch.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtQuickSearch_KeyDown);
			this.txtQuickSearch.Leave += new System.EventHandler(this.txtQuickSearch_Leave);
			this.txtQuickSearch.Enter += new System.EventHandler(this.txtQuickSearch_Enter);
			// 
			// btnMoveDown
			// 
			this.btnMoveDown.BackgroundImage = global::OutlookSortAddin.Properties.Resources.MMX_ARROW_DOWN;
			this.btnMoveDown.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
			this.btnMoveDown.Location = new System.Drawing.Point(270, 149);
			this.btnMoveDown.Name = "btnMoveDown";
			this.btnMoveDown.Size = new System.Drawing.Size(32, 38);
			this.btnMoveDown.TabIndex = 13;
			this.btnMoveDown.UseVisualStyleBackColor = true;
			this.btnMoveDown.Click += new System.EventHandler(this.btnMoveDown_Click);
			// 
			// btnMoveUp
			// 
			this.btnMoveUp.BackgroundImage = global::OutlookSortAddin.Properties.Resources.MMX_ARROW_UP;
			this.btnMoveUp.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
			this.btnMoveUp.Location = new System.Drawing.Point(270, 104);
			this.btnMoveUp.Name = "btnMoveUp";
			this.btnMoveUp.Size = new System.Drawing.Size(32, 39);
			this.btnMoveUp.TabIndex = 12;
			this.btnMoveUp.UseVisualStyleBackColor = true;
			this.btnMoveUp.Click += new System.EventHandler(this.btnMoveUp_Click);
			// 
			// lblVersion
			// 
			this.lblVersion.BackColor = System.Drawing.Color.Transparent;
			this.lblVersion.Font = new System.Drawing.Font("Verdana", 6.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblVersion.ForeColor = System.Drawing.SystemColors.AppWorkspace;
			this.lblVersion.Location = new System.Drawing.Point(266, 357);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.Size = new System.Drawing.Size(35, 10);
			this.lblVersion.TabIndex = 11;
			this.lblVersion.Text = "v1.0.1";
			this.lblVersion.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// chkAllThread
			// 
			this.chkAllThread.AutoSize = true;
			this.chkAllThread.Location = new System.Drawing.Point(9, 287);
			this.chkAllThread.Name = "chkAllThread";
			this.chkAllThread.Size = new System.Drawing.Size(150, 17);
			this.chkAllThread.TabIndex = 10;
			this.chkAllThread.Text = "File all emails in this thread";
			this.chkAllThread.UseVisualStyleBackColor = true;
			this.chkAllThread.CheckedChanged += new System.EventHandler(this.chkAllThread_CheckedChanged);
			// 
			// imgList
			// 
			this.imgList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgList.ImageStream")));
			this.imgList.TransparentColor = System.Drawing.Color.Transparent;
			this.imgList.Images.SetKeyName(0, "CRISTAL MAIL.png");
			// 
			// btnCancel
			// 
			this.btnCancel.BackColor = System.Drawing.SystemColors.ButtonFace;
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(186, 332);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(81, 26);
			this.btnCancel.TabIndex = 1;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = false;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnOK
			// 
			this.btnOK.BackColor = System.Drawing.SystemColors.ButtonFace;
			this.btnOK.Location = new System.Drawing.Point(30, 332);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(84, 26);
			this.btnOK.TabIndex = 0;
			this.btnOK.Text = "OK";
			this.btnOK.UseVisualStyleBackColor = false;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// imageList1
			// 
			this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// lstEmailFolders
			// 
			this.lstEmailFolders.BackColor = System.Drawing.SystemColors.Window;
			this.lstEmailFolders.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
			this.lstEmailFolders.HideSelection = false;
			this.lstEmailFolders.ImageKey = "CRISTAL MAIL.png";
			this.lstEmailFolders.Location = new System.Drawing.Point(9, 39);
			this.lstEmailFolders.Name = "lstEmailFolders";
			this.lstEmailFolders.SelectedImageKey = "CRISTAL MAIL.png";
			this.lstEmailFolders.Size = new System.Drawing.Size(258, 242);
			this.lstEmailFolders.StateImageList = this.imgList;
			this.lstEmailFolders.TabIndex = 9;
			this.lstEmailFolders.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.lstEmailFolders_AfterCollapse);
			this.lstEmailFolders.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.lstEmailFolders_AfterSelect);
			this.lstEmailFolders.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.lstEmailFolders_KeyPress);
			this.lstEmailFolders.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.lstEmailFolders_AfterExpand);
			// 
			// frmSelectFolder
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(316, 376);
			this.Controls.Add(this.pnlMain);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "frmSelectFolder";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Select Email Folder";
			this.Load += new System.EventHandler(this.frmSelectFolder_Load);
			this.Shown += new System.EventHandler(this.frmSelectFolder_Shown);
			this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.frmSelectFolder_KeyPress);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmSelectFolder_FormClosing);
			this.pnlMain.ResumeLayout(false);
			this.grpSelectFolder.ResumeLayout(false);
			this.grpSelectFolder.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.picSearch)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion
	
		/// <summary>
		/// Times InitializeComponent for the log, then creates this dialog's session ID and
		/// publishes it to PluginOptions so that later traversals and pruning use it.
		/// </summary>
		public frmSelectFolder()
		{
			DateTime start = DateTime.Now;
			
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			DateTime end = DateTime.Now;
			TimeSpan sp = end - start;
			AppCurrentContext.GetInstance().log(DateTime.Now.ToString() + " InitializeForm "+sp.ToString()+" ");

			error = new AppError();
			this.selectedFolder = null;
			this.quickSearchFocused = false;
			this.sessionID = System.Guid.NewGuid().ToString().ToUpper();
            AppCurrentContext.GetInstance().PluginOptions.sessionID = this.sessionID;
		}

		/// <summary>
		/// Sets the selected folder.
		/// </summary>
		public bool setSelectedFolder(MAPIFolder folder)
		{
			// No check is made on the folder, and true is always returned.
			this.selectedFolder = folder;

			return true;
		}

		/// <summary>
		/// Returns true on success. On most failures it returns false and leaves the details in
		/// Error. The "loading" exception is rethrown so the caller can tell the "data not ready"
		/// case apart.
		/// </summary>
		public bool InitializeForm(bool allowChkAllThread, bool allowChkAllFromSender)
		{
			try
			{
				Control activeControl = this.ActiveControl;

				this.lblVersion.Text = Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
                // The chained assignment both stores the permission used later by the exclusion
                // handlers and sets the box's starting Enabled state.
                this.chkAllThread.Enabled = this.allowChkAllThread = allowChkAllThread;
                this.AllEmailFromSender.Enabled = this.allowChkAllFromSender = allowChkAllFromSender;

				this.chkAllThread.Text = "Move all emails in this thread";

                // Without loaded data the cache is not ready, so the dialog is closed and aborted
                // before any tree work begins.
                if (!AppCurrentContext.GetInstance().PluginOptions.IsLoaded)
                {
                    MessageBox.Show("Outlook data loading is not complete ", "Data loading not complete",
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    this.Close();

                    // The message text is the marker that the catch block below checks for.
                    throw new System.Exception("loading");                    
                }

				///Refresh the outlook Folders List
                DateTime start = DateTime.Now;
				// Must come before InitializeTreeView, because it adds, updates and prunes the
				// nodes the view is built from.
				this.RefreshOutlookFolderList();
				DateTime end = DateTime.Now;
				TimeSpan sp = end - start;
				AppCurrentContext.GetInstance().log(DateTime.Now.ToString() + " RefreshOutlookFolderList " + sp.ToString() + " ");

				start = DateTime.Now;
				//Initialize Outlook Folder Treeview
				this.InitializeTreeView();
				end = DateTime.Now;
				sp = end - start;
				AppCurrentContext.GetInstance().log(DateTime.Now.ToString() + " InitializeTreeView " + sp.ToString() + " ");
			}
			catch(System.Exception e)
			{
                // Only the marker exception leaves this method; every other exception becomes a
                // false return.
                if (e.Message.Equals("loading"))
                {
                    throw e;
                }
				error = new AppError("Could not initialize 'Select Email Folder' Window!", e);
				return false;
			}
			finally
			{ 
				// Runs on success and on failure alike, so the COM reference taken in Load is
				// released and the field cleared even when initialization fails.
				if (this.defaultFolder != null) 
				{
					Marshal.ReleaseComObject(this.defaultFolder);
                    this.defaultFolder = null;
				}
			}

			return true;
		}
		/// <summary>
		/// Rebuilds the view from cached nodes one depth at a time, so every parent is already
		/// attached before its children are inserted. Top-level nodes go to their saved NodeIndex,
		/// which keeps the order set with the move buttons. Deeper levels are placed by name. An
		/// index past the end puts the node at the end.
		/// </summary>
		private void InitializeTreeView()
		{
			this.lstEmailFolders.Nodes.Clear();
			// TraverseFolderNode gives its starting node depth 0, so this loop, which begins at 1,
			// never places that node; depth-1 nodes become the top-level entries.
			int maxDepth = AppCurrentContext.GetInstance().PluginOptions.FoldersTreeCollection.GetMaxDepth();

			for (int i = 1; i <= maxDepth; i++)
			{
				List<OutlookFolderTreeNode> sublist = AppCurrentContext.GetInstance().PluginOptions.FoldersTreeCollection.GetOutlookTreeNodesSubListByDepth(i);
				if (i >= 2)
				{
					// Culture-sensitive Text order; depth 1 is left unsorted so its saved
					// NodeIndex order decides.
					sublist.Sort(delegate(OutlookFolderTreeNode n1, OutlookFolderTreeNode n2) { return n1.Text.CompareTo(n2.Text); });
				}

				foreach (OutlookFolderTreeNode node in sublist)
				{
					if (node != null)
					{
						// WinForms refuses to insert a node that still belongs to another tree,
						// and these cached nodes may still sit in a view from an earlier showing.
						node.Remove(); //Remove the tree-node from any old tree
						if (i == 1)
						{
							// Inserting in list order still sorts by NodeIndex when the indexes
							// are distinct. For example, A(2), B(0), C(1): A goes in at min(2,0)=0
							// giving [A]; B goes in at 0 giving [B,A]; C goes in at 1 giving
							// [B,C,A].
							this.lstEmailFolders.Nodes.Insert(Math.Min(node.NodeIndex, this.lstEmailFolders.Nodes.Count), node); //append root nodes to view
						}
						else
						{
							// A node whose ParentID is not a key in the collection is skipped and
							// stays out of the view.
							if (AppCurrentContext.GetInstance().PluginOptions.FoldersTreeCollection.ContainsKey(node.ParentID))
							{
								OutlookFolderTreeNode parentNode = AppCurrentContext.GetInstance().PluginOptions.FoldersTreeCollection[node.ParentID];
                                // For a parent with no children yet, Math.Min with a count of 0
                                // always yields index 0.
                                if (parentNode.FirstNode == null)
                                {
                                    parentNode.Nodes.Insert(Math.Min(node.NodeIndex, parentNode.Nodes.Count), node);
                                }
                                else
                                {
                                    // Each sibling that sorts at or before the new node adds one
                                    // to NodeIndex, and the node goes in before the first sibling
                                    // that sorts after it. Starting from 0 with [Alpha, Gamma],
                                    // "Beta" passes Alpha (index 1) and goes in at 1; "Zeta"
                                    // passes Alpha, reaches the last node Gamma, and goes in at
                                    // min(1+1,2)=2. These increments change the stored NodeIndex
                                    // until FormClosing overwrites it.
                                    foreach (TreeNode childNode in parentNode.Nodes)
                                    {
                                        if (childNode != null)
                                        {
                                            int startsWith = String.Compare(node.Text, childNode.Text);
                                            if (startsWith < 0)
                                            {
                                                parentNode.Nodes.Insert(Math.Min(node.NodeIndex, parentNode.Nodes.Count), node);
                                                break;
                                            }
                                            else if (childNode.Equals(parentNode.LastNode))
                                            {
                                                parentNode.Nodes.Insert(Math.Min(node.NodeIndex + 1, parentNode.Nodes.Count), node);
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            parentNode.Nodes.Insert(Math.Min(node.NodeIndex, parentNode.Nodes.Count), node);
                                            break;
                                        }
                                        node.NodeIndex += 1;
                                    }
                                }
							}
						}
						// NodeState is written by the AfterExpand and AfterCollapse handlers, so
						// an expansion made in an earlier showing is restored.
						if (node.NodeState == NodeState.Expanded)
						{
							node.Expand(); //expand if originally expanded.
						}
					}
				}
			}
		}

		/// <summary>
		/// Brings the shared cache in line with the current folder hierarchy. If the root node is
		/// null, nothing is changed and the view is built from whatever is already cached.
		/// </summary>
		private void RefreshOutlookFolderList()
		{
			//Get the default folder node and don't proceed if it is currently unavailable. This is a work around
			Node rootFolderNode = AppCurrentContext.GetInstance().PluginOptions.FolderRootNode;
			
			if (rootFolderNode != null)
			{
				// The root starts at depth 0 with an empty parent ID.
				this.TraverseFolderNode(rootFolderNode, 0, "", this.sessionID);
				// Must run after the traversal, so that every folder still present already carries
				// this session's ID.
				AppCurrentContext.GetInstance().PluginOptions.FoldersTreeCollection.RemoveMissingFolders(this.sessionID);
				
			}
		}
		/// <summary>
		/// TraverseFolderNode traverses the Outlook folders and creates the tree of nodes
		/// </summary>
		private void TraverseFolderNode(Node rootFolderNode, int currentIndex, String parentID, String sessionID)
		{
			// Every call catches its own exceptions, so a failure skips the rest of that folder's
			// subtree while the caller's loop goes on with the next sibling.
			try
			{
				// Lookup by EntryID decides between creating a cache entry and refreshing an
				// existing one.
				OutlookFolderTreeNode newNode = AppCurrentContext.GetInstance().PluginOptions.FoldersTreeCollection.GetFolderByID(rootFolderNode.Data.EntryID);
				if (newNode == null)
				{
					//create new tree node object and add to foldersTreeCollection
					newNode = new OutlookFolderTreeNode(rootFolderNode.Data.Name);
					// currentIndex is the depth here, so a new folder two levels down starts with
					// NodeIndex 2 until FormClosing records its real position.
					newNode.NodeIndex = currentIndex;
					
					// Keyed by newNode.ID, which this method does not set. Children receive that
					// ID as their ParentID, which InitializeTreeView later matches with
					// ContainsKey.
					AppCurrentContext.GetInstance().PluginOptions.FoldersTreeCollection.Add(newNode.ID, newNode);
					newNode.EntryID = rootFolderNode.Data.EntryID;
					newNode.StoreID = rootFolderNode.Data.StoreID;
					newNode.SessionID = sessionID;
					newNode.Text = rootFolderNode.Data.Name;
					newNode.Depth = currentIndex;
					newNode.ParentID = parentID;
				}
				else
				{
					// An existing node with empty Text keeps its stored fields unchanged, although
					// its children are still visited.
					if (newNode.Text != "")
					{
						//update tree node object's info...
						if (!newNode.StoreID.Equals(rootFolderNode.Data.StoreID)) AppCurrentContext.GetInstance().PluginOptions.FoldersTreeCollection.GetFolderByID(rootFolderNode.Data.EntryID).StoreID = rootFolderNode.Data.StoreID;
						// Refreshing SessionID marks the node as seen in this session, so the
						// pruning step that follows keeps it.
						if (!newNode.SessionID.Equals(sessionID)) AppCurrentContext.GetInstance().PluginOptions.FoldersTreeCollection.GetFolderByID(rootFolderNode.Data.EntryID).SessionID = sessionID;
						if (!newNode.Text.Equals(rootFolderNode.Data.Name)) AppCurrentContext.GetInstance().PluginOptions.FoldersTreeCollection.GetFolderByID(rootFolderNode.Data.EntryID).Text = rootFolderNode.Data.Name;
						if (!newNode.Depth.Equals(currentIndex)) AppCurrentContext.GetInstance().PluginOptions.FoldersTreeCollection.GetFolderByID(rootFolderNode.Data.EntryID).Depth = currentIndex;
						if (!newNode.ParentID.Equals(parentID)) AppCurrentContext.GetInstance().PluginOptions.FoldersTreeCollection.GetFolderByID(rootFolderNode.Data.EntryID).ParentID = parentID;
					}
				} 
				// Children are visited one depth deeper, with this node's ID as their parent.
				foreach (Node childNode in rootFolderNode.Children)
				{
					this.TraverseFolderNode(childNode, currentIndex + 1, newNode.ID, sessionID); //Recursive call
				}
			}
			catch (System.Exception)
			{
			}
		}
		/// <summary>
		/// GetTreeNode
		/// </summary>
		private OutlookFolderTreeNode GetTreeNode(Node item)
		{
			OutlookFolderTreeNode newNode = new OutlookFolderTreeNode(item.Data.Name);
			newNode.ID = item.Data.ID;
			newNode.EntryID = item.Data.EntryID;
			newNode.Depth = item.Data.Depth;
			newNode.StoreID = item.Data.StoreID;
			newNode.SessionID = item.Data.SessionID;
			newNode.Name = item.Data.Name;
			newNode.NodeIndex = item.Data.NodeIndex;
			foreach (Node childItem in item.Children)
			{
				newNode.Nodes.Add(this.GetTreeNode(childItem));
			}
			return newNode;
		}

		#region Properties

		public AppError Error
		{
			get { return error; }
		}
		/// <summary>
		/// Null after Cancel, or when OK was pressed on a top-level node and setSelectedFolder was
		/// never called.
		/// </summary>
		public MAPIFolder SelectedFolder
		{
			get { return this.selectedFolder; }
		}
        /// <summary>
        /// Reads the checkbox live, so it reflects the state at the moment the caller asks.
        /// </summary>
        public bool AllThreads
        {
            get { return this.chkAllThread.Checked; }
        }
        public bool AllFromSender
        {
            get { return this.AllEmailFromSender.Checked; }
        }
		#endregion

		/// <summary>
		/// DialogResult is set before the lookup, so a modal dialog still closes with OK if the
		/// lookup throws; SelectedFolder then keeps its earlier value.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			try
			{
				cycleCounter = 0;
				DialogResult = DialogResult.OK;

				// Top-level nodes (Parent == null) cannot be chosen; only folders beneath them are
				// resolved.
				if (this.lstEmailFolders.SelectedNode != null && this.lstEmailFolders.SelectedNode is OutlookFolderTreeNode && this.lstEmailFolders.SelectedNode.Parent != null)
				{
					// NameSpace.GetFolderFromID needs both the EntryID and the StoreID held on the
					// node.
					this.selectedFolder = AppCurrentContext.GetInstance().OutlookApplication.Session.GetFolderFromID((this.lstEmailFolders.SelectedNode as OutlookFolderTreeNode).EntryID, (this.lstEmailFolders.SelectedNode as OutlookFolderTreeNode).StoreID);
				}
				this.Close();
			}
			catch (System.Exception ex)
			{
				error = new AppError("Selected folder cound not be found", ex);
				error.HandleError();
			}
		}
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			this.Close();
		}
		/// <summary>
		/// Moves the top-level ancestor of the selection up one place and selects that ancestor.
		/// The new order is saved into NodeIndex at closing.
		/// </summary>
		private void btnMoveUp_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (this.lstEmailFolders.SelectedNode != null) 
				{
					TreeNode node = GetRootNode(this.lstEmailFolders.SelectedNode);
					TreeNode parentNode = node.Parent;
					if (node.Index == 0)
					{
						return;
					}

					// Read before Remove: Mono gives a removed node Index 0.
					int index = node.Index;
					node.Remove(); //Remove the tree-node from any old tree

					if (parentNode != null)
					{
						// Example: a node at index 3 is removed and reinserted at 2, so it swaps
						// places with the sibling before it.
						parentNode.Nodes.Insert(index - 1, node);
					}
					else
					{
						this.lstEmailFolders.Nodes.Insert(index - 1, node);
					}

					// Selects the moved ancestor, even when the original selection was one of its
					// descendants.
					this.lstEmailFolders.SelectedNode = node;
				}
			}
			catch (System.Exception ex)
			{
				error = new AppError("Could not move folder up! ", ex);
				error.HandleError();
			}
		}
		/// <summary>
		/// Moves the top-level ancestor of the selection down one place; a node already last is
		/// left where it is.
		/// </summary>
		private void btnMoveDown_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (this.lstEmailFolders.SelectedNode != null) 
				{
					TreeNode node = GetRootNode(this.lstEmailFolders.SelectedNode);
					TreeNode parentNode = node.Parent;

					if (parentNode != null)
					{
						if (node.Index == parentNode.Nodes.Count - 1)
						{
							return;
						}

						int index = node.Index;
						node.Remove(); //Remove the tree-node from any old tree
                        // Example: with four siblings, the node at index 1 is removed, leaving
                        // three, and reinserted at 2, which puts it after its former next sibling.
                        parentNode.Nodes.Insert(index + 1, node);
					}
					else
					{
						if (node.Index == this.lstEmailFolders.Nodes.Count - 1)
						{
							return;
						}

						int index = node.Index;
						node.Remove(); //Remove the tree-node from any old tree
						this.lstEmailFolders.Nodes.Insert(index + 1, node);
					}
					
					this.lstEmailFolders.SelectedNode = node;
				}
			}
			catch (System.Exception ex)
			{
				error = new AppError("Could not move folder down! ", ex);
				error.HandleError();
			}
		}
		
		/// <summary>
		/// Walks Parent links recursively up to the node that has no parent.
		/// </summary>
		private TreeNode GetRootNode(TreeNode node)
		{
			if (node.Parent != null)
			{
				return GetRootNode(node.Parent);
			}
			return node;

		}
		/// <summary>
		/// Records the expanded state on the cached node so that InitializeTreeView restores it the
		/// next time the dialog is built.
		/// </summary>
		private void lstEmailFolders_AfterExpand(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			try
			{
				//update treenode state...
				if (e.Node is OutlookFolderTreeNode)
				{
					(e.Node as OutlookFolderTreeNode).NodeState = NodeState.Expanded;
				}
			}
			catch(System.Exception ex)
			{
				error = new AppError("Could not handle TreeNode Expand!", ex);
				error.HandleError();
			}
		}
		private void lstEmailFolders_AfterCollapse(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			try
			{
				//update treenode state...
				if (e.Node is OutlookFolderTreeNode)
				{
					(e.Node as OutlookFolderTreeNode).NodeState = NodeState.Collapsed;
				}
			}
			catch (System.Exception ex)
			{
				error = new AppError("Could not handle TreeNode Collapse!", ex);
				error.HandleError();
			}
		}
        /// <summary>
        /// Only mouse selections write back to the search box and enable the buttons; selections
        /// made in code, such as those from the quick search, are not echoed.
        /// </summary>
        private void lstEmailFolders_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            try
            {
                if (e.Action == TreeViewAction.ByMouse)
                {
                    this.btn_CreateFld.Enabled = true;
                    this.btnOK.Enabled = true;
                    this.txtQuickSearch.Text = e.Node.Text;
                }
            }
            catch (System.Exception ex)
            {
                error = new AppError("Could not handle TreeNode Selection Changed!", ex);
                error.HandleError();
            }
        }

		/// <summary>
		/// The flag is turned off around Clear so the emptied text starts no search, and turned
		/// back on so that typing searches.
		/// </summary>
		private void txtQuickSearch_Enter(object sender, System.EventArgs e)
		{
			if (bLoaded == false)
				return;
			quickSearchFocused = false;
			this.txtQuickSearch.Clear();
			quickSearchFocused = true;
		}
		private void txtQuickSearch_Leave(object sender, System.EventArgs e)
		{
			quickSearchFocused = false;
		}
		/// <summary>
		/// Type-ahead search. While quickSearchFocused is true, the text is looked up with
		/// GetFolderByName. On a hit, the node is selected and the box is filled with its full
		/// name, with the untyped tail selected. For example, 2 typed characters completed to a
		/// 5-letter name give SelectionStart 2 and SelectionLength 3. Text.Tag remembers the last
		/// completed node.
		/// </summary>
		private void txtQuickSearch_TextChanged(object sender, System.EventArgs e)
		{
            char prefix = ' ';
			try 
			{
				if (quickSearchFocused)
				{
					OutlookFolderTreeNode node = AppCurrentContext.GetInstance().PluginOptions.FoldersTreeCollection.GetFolderByName(this.txtQuickSearch.Text);
					if (node != null)
					{
						// When the lookup returns the node just completed and the key was Delete
						// or Backspace, no completion is done, so the user's deletion stands; the
						// buttons are disabled.
						if (node == (OutlookFolderTreeNode)this.txtQuickSearch.Tag)
						{
							if (bDelPressed)
							{
								this.btn_CreateFld.Enabled = false;
								this.btnOK.Enabled = false;
								return;
							}
						}
						this.btn_CreateFld.Enabled = true;
						this.btnOK.Enabled = true;
						this.lstEmailFolders.SelectedNode = node;
						// Turned off so that writing node.Text below does not run this handler
						// again.
						quickSearchFocused = false;
						int x = this.txtQuickSearch.Text.Length;

						this.txtQuickSearch.Text = node.Text;
						this.txtQuickSearch.SelectionStart = x;
                        this.txtQuickSearch.SelectionLength = this.txtQuickSearch.Text.Length - x;
						quickSearchFocused = true;
						this.txtQuickSearch.Tag = node;
					}
					else
					{
                        //if we are here this is a change to match the text in the box
                        if (this.txtQuickSearch.Text.Length > 1)
                        {
                            //are we adding or deleting, 
                            node = AppCurrentContext.GetInstance().PluginOptions.FoldersTreeCollection.GetFolderByName(this.txtQuickSearch.Text.Remove(this.txtQuickSearch.Text.Length - 1));
                            // When the full text finds nothing, the text minus its last character
                            // is tried, to detect the same letter being typed again.
                            if (node != null)
                            {
                                // For example, with "I" completed and its tail selected, typing i
                                // gives "Ii". If nothing is found for "Ii" but something is found
                                // for "I", the second character equals the lower-cased first, so
                                // the code cycles to the next folder matching the first letter.
                                prefix = this.txtQuickSearch.Text[0];
                                string low = prefix.ToString().ToLower();
                                //check if we are using the same prefix, (i.e. are we cycling the list?)
                                if (low[0] == this.txtQuickSearch.Text[1])
                                {
                                    // Wraps around the match list: with 3 matches, a counter of 2
                                    // becomes 3, and since 3 <= 3 it is reset to 0.
                                    cycleCounter++;
                                    int matchCount = AppCurrentContext.GetInstance().PluginOptions.FoldersTreeCollection.GetMatchingFoldersByName(this.txtQuickSearch.Text[0].ToString()).Count;
                                    if (matchCount <= cycleCounter)
                                    {
                                        cycleCounter = 0;
                                    }
                                    node = AppCurrentContext.GetInstance().PluginOptions.FoldersTreeCollection.GetMatchingFoldersByName(this.txtQuickSearch.Text[0].ToString())[cycleCounter];
                                    if (node != null)
                                    {
                                        this.btn_CreateFld.Enabled = true;
                                        this.btnOK.Enabled = true;
                                        if (node == (OutlookFolderTreeNode)this.txtQuickSearch.Tag)
                                        {
                                            if (bDelPressed)
                                            {
                                                this.btn_CreateFld.Enabled = false;
                                                this.btnOK.Enabled = false;
                                                return;
                                            }
                                        }
                                        this.lstEmailFolders.SelectedNode = node;
                                        quickSearchFocused = false;
                                        // Only the first letter stays unselected, so pressing the
                                        // same letter again replaces the tail and cycles once
                                        // more.
                                        int x = 1;
                                        this.txtQuickSearch.Text = node.Text;
                                        this.txtQuickSearch.SelectionStart = x;
                                        this.txtQuickSearch.SelectionLength = this.txtQuickSearch.Text.Length - x;
                                        quickSearchFocused = true;
                                        this.txtQuickSearch.Tag = node;
                                    }
                                    else
                                    {
                                        // With no match, the selection is cleared and OK and
                                        // create are disabled, so OK cannot submit a folder that
                                        // does not fit the text.
                                        this.btn_CreateFld.Enabled = false;
                                        this.btnOK.Enabled = false;
                                        this.lstEmailFolders.SelectedNode = null;
                                    }
                                }
                                else
                                {
                                    this.btn_CreateFld.Enabled = false;
                                    this.btnOK.Enabled = false;
                                    this.lstEmailFolders.SelectedNode = null;
                                }
                            }

                        }
                        else
                        {
                            // At one character or less with no direct match, there is nothing to
                            // complete.
                            this.btn_CreateFld.Enabled = false;
                            this.btnOK.Enabled = false;
                            this.lstEmailFolders.SelectedNode = null;
                        }
					}
				}
			}
            catch (System.Exception ex)
            {
                error = new AppError("Could not handle typed text! ", ex);
                error.HandleError();
            }

		}
		/// <summary>
		/// From this point, Enter clears the box and typed text searches; Activate brings the
		/// dialog to the front.
		/// </summary>
		private void frmSelectFolder_Shown(object sender, System.EventArgs e)
		{
			bLoaded = true;
			this.quickSearchFocused =true;
			Activate();
		}
		private void frmSelectFolder_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			HandlePressedKey(e);
		}
		/// <summary>
		/// Closing is cancelled when CloseReason is None; the check compares the enum's name as a
		/// string. Either way, every top-level node's subtree has its positions recorded. A node
		/// that is not an OutlookFolderTreeNode would fail the foreach cast and be reported through
		/// AppError.
		/// </summary>
		private void frmSelectFolder_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			try
			{
                /// check if the modal was closed so avoid a reset message, (the right way) ///
                if (e.CloseReason.ToString().Equals("None"))
                {
                    e.Cancel = true; //in case that we are busy
                }
				foreach (OutlookFolderTreeNode node in this.lstEmailFolders.Nodes)
				{
					UpdateTreeNodes(node);
				}
			}
			catch (System.Exception ex)
			{
				error = new AppError("Could not update Tree Nodes!", ex);
				error.HandleError();
			}
		}
		/// <summary>
		/// Copies each node's current Index into NodeIndex, recursing depth-first. For example, a
		/// top-level folder moved from 3 to 2 is saved as 2, which InitializeTreeView then uses.
		/// </summary>
		private void UpdateTreeNodes(OutlookFolderTreeNode treeNode)
		{
			treeNode.NodeIndex = treeNode.Index;
			if (treeNode.Nodes != null)
			{
				foreach(OutlookFolderTreeNode subNode in treeNode.Nodes) 
				{
					UpdateTreeNodes(subNode);
				}
			}
		}

		#region KeyPress Events

		/// <summary>
		/// Typing in the tree uses the same redirection as the form.
		/// </summary>
		private void lstEmailFolders_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			HandlePressedKey(e);
		}

		/// <summary>
		/// When the search is not active, a letter or digit moves focus to the search box and
		/// becomes its text. Focus comes first, so Enter's clearing and flag setting happen before
		/// the character is written, and the assignment then runs the search.
		/// </summary>
		private void HandlePressedKey(System.Windows.Forms.KeyPressEventArgs e)
		{
			if (this.quickSearchFocused == false)
			{
				if (char.IsLetterOrDigit(e.KeyChar))
				{//Handle Alpha-Numeric characters and force it into the quick search textbox.
					this.txtQuickSearch.Focus();
					this.txtQuickSearch.Text = e.KeyChar.ToString();
					this.txtQuickSearch.SelectionStart = this.txtQuickSearch.Text.Length;
				}
			}
		}

		/// <summary>
		/// Recorded on every key, so the flag is true only right after Delete or Backspace.
		/// </summary>
		private void txtQuickSearch_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			bDelPressed = (e.KeyCode == Keys.Delete || e.KeyCode ==  Keys.Back);
		}

        /// <summary>
        /// Opens the create-folder dialog on the selected folder when that folder holds mail items.
        /// After OK, the new folder's node is looked up in the shared collection by EntryID,
        /// selected, and its name is put in the box fully selected.
        /// </summary>
        private void CreateFldBtn_Click(object sender, EventArgs e)
        {
            if (this.lstEmailFolders.SelectedNode != null && this.lstEmailFolders.SelectedNode is OutlookFolderTreeNode)
            {
                this.locationFolder = AppCurrentContext.GetInstance().OutlookApplication.Session.GetFolderFromID((this.lstEmailFolders.SelectedNode as OutlookFolderTreeNode).EntryID, (this.lstEmailFolders.SelectedNode as OutlookFolderTreeNode).StoreID);
            }
            // Only folders whose default item type is mail can receive a new folder through this
            // button.
            if (this.locationFolder.DefaultItemType == OlItemType.olMailItem)
            {
                /************** CREATE NEW FOLDER ******************/
                frmCreateFolder frm = new frmCreateFolder(this.locationFolder);
                frm.Activate();
                if (frm.ShowDialog() == DialogResult.OK)
                {

                    if (frm.newFolder != null)
                    {
                        OutlookFolderTreeNode node = AppCurrentContext.GetInstance().PluginOptions.FoldersTreeCollection.GetFolderByID(frm.newFolder.EntryID);
                        this.quickSearchFocused = true;
                        this.txtQuickSearch.Focus();
                        this.txtQuickSearch.Text = frm.newFolder.Name;
                        this.txtQuickSearch.Text = node.Text;
                        this.txtQuickSearch.SelectionStart = 0;
                        this.txtQuickSearch.SelectionLength = this.txtQuickSearch.Text.Length;
                        this.lstEmailFolders.SelectedNode = node;
                        this.quickSearchFocused = true;
                    }
                }
                // The dialog is disposed whether or not it returned OK.
                frm.Dispose();
            }
        }
		#endregion

		private void pictureBox1_Click(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Preselects the predicted folder when the cache knows it. Its name is put in the box
		/// fully selected, so the first keystroke replaces it. Because bLoaded is still false, the
		/// Enter caused by Focus does not clear this text.
		/// </summary>
		private void frmSelectFolder_Load(object sender, EventArgs e)
		{
			this.defaultFolder = Connect.GetPredictedFolder();
			
			// The thread option always starts unchecked, whatever state was left from the
			// designer.
			this.chkAllThread.Checked = false;
			if (this.defaultFolder != null)
			{
				OutlookFolderTreeNode node = AppCurrentContext.GetInstance().PluginOptions.FoldersTreeCollection.GetFolderByID(this.defaultFolder.EntryID);
				if (node != null)
				{
					this.txtQuickSearch.Focus();
					this.txtQuickSearch.Select();
					this.txtQuickSearch.Text = node.Text;
					this.txtQuickSearch.SelectionStart = 0;
					this.txtQuickSearch.SelectionLength = this.txtQuickSearch.Text.Length;
					this.lstEmailFolders.SelectedNode = node;
					this.quickSearchFocused = true;

					this.btn_CreateFld.Enabled = true;
					this.btnOK.Enabled = true;
				}
			}
		}

        /// <summary>
        /// Makes the two filing options exclusive. Unchecking the other box fires its handler,
        /// which only re-enables this box where the caller allowed it, so the two handlers don't
        /// loop.
        /// </summary>
        private void chkAllThread_CheckedChanged(object sender, EventArgs e)
        {
            if (this.chkAllThread.Checked)
            {
                this.AllEmailFromSender.Checked = false;
                this.AllEmailFromSender.Enabled = false;
            }
            else
            {
                this.AllEmailFromSender.Enabled = this.allowChkAllFromSender;
            }
        }

        /// <summary>
        /// Mirror of chkAllThread_CheckedChanged, with the two boxes' roles swapped.
        /// </summary>
        private void AllEmailFromSender_CheckedChanged(object sender, EventArgs e)
        {
            if (this.AllEmailFromSender.Checked)
            {
                this.chkAllThread.Checked = false;
                this.chkAllThread.Enabled = false;
            }
            else
            {
                this.chkAllThread.Enabled = this.allowChkAllThread;
            }
        }
	}
}
