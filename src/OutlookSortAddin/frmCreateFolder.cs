/*
 * Shows a dialog that creates a new Outlook folder under a parent folder passed to the
 * constructor. The constructor stores that parent and adds its path to the location label, and
 * Shown puts the caret in the name box. OK adds a subfolder with the typed name to the parent,
 * keeps it in newFolder and asks FolderTreeFactory to add it to the folder tree for the current
 * session, then closes with OK.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO.Compression;
using System.Net.Mail;
using System.Net.Mime;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Infralution.Licensing;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using OutlookSortAddin;
using Timer=System.Windows.Forms.Timer;

namespace OutlookSortAddin
{
	public class frmCreateFolder : Form
	{
		private IContainer components;
		private TextBox folderName;
		private Label lblDefaultFoder;
		private GroupBox grpMain;
		private GroupBox groupBox1;
		private Button btnCancel;
		private Button btnOK;
		private Label locationText;
		private AppError error;
		/// <summary>
		/// newFolderLocation is set by the constructor; newFolder is only assigned when Folders.Add
		/// succeeds.
		/// </summary>
		public MAPIFolder newFolderLocation;
		public MAPIFolder newFolder;
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		//InitializeComponent created by Form Editor
		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			folderName = new TextBox();
			lblDefaultFoder = new Label();
			grpMain = new GroupBox();
			locationText = new Label();
			groupBox1 = new GroupBox();
			btnCancel = new Button();
			btnOK = new Button();
			grpMain.SuspendLayout();
			SuspendLayout();
			//folderName
			folderName.BackColor = SystemColors.Window;
			folderName.Location = new Point(107, 56);
			folderName.Name = "folderName";
			folderName.Size = new Size(254, 20);
			folderName.TabIndex = 5;
			folderName.TextChanged += folderName_TextChanged;
            // lblDefaultFoder
            lblDefaultFoder.Location = new Point(12, 53);
			lblDefaultFoder.Name = "lblDefaultFoder";
			lblDefaultFoder.Size = new Size(80, 23);
			lblDefaultFoder.TabIndex = 4;
			lblDefaultFoder.Text = "Folder Name";
			lblDefaultFoder.TextAlign = ContentAlignment.MiddleLeft;
			lblDefaultFoder.Click += lblDefaultFoder_Click;
			//grpMain
			grpMain.BackColor = SystemColors.GradientInactiveCaption;
			grpMain.Controls.Add(locationText);
			grpMain.Controls.Add(groupBox1);
			grpMain.Controls.Add(folderName);
			grpMain.Controls.Add(lblDefaultFoder);
			grpMain.Controls.Add(btnCancel);
			grpMain.Controls.Add(btnOK);
			grpMain.Dock = DockStyle.Fill;
			grpMain.Location = new Point(0, 0);
			grpMain.Name = "grpMain";
			grpMain.Size = new Size(386, 150);
			grpMain.TabIndex = 12;
			grpMain.TabStop = false;
			grpMain.Enter += grpMain_Enter;
			//locationText
			locationText.AutoSize = true;
			locationText.Location = new Point(12, 16);
			locationText.Name = "locationText";
			locationText.Size = new Size(100, 13);
			locationText.TabIndex = 14;
			locationText.Text = "Create folder under ";
			locationText.Click += locationText_Click;
			//groupBox1
			groupBox1.Location = new Point(0, 91);
			groupBox1.Name = "groupBox1";
			groupBox1.Size = new Size(440, 2);
			groupBox1.TabIndex = 13;
			groupBox1.TabStop = false;
			groupBox1.Text = "groupBox1";
			//btnCancel
			btnCancel.BackColor = SystemColors.ButtonFace;
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Location = new Point(260, 110);
			btnCancel.Name = "btnCancel";
			btnCancel.Size = new Size(81, 26);
			btnCancel.TabIndex = 3;
			btnCancel.Text = "Cancel";
			btnCancel.UseVisualStyleBackColor = false;
			btnCancel.Click += btnCancel_Click;
			//btnOK
			btnOK.BackColor = SystemColors.ButtonFace;
			btnOK.Location = new Point(159, 110);
			btnOK.Name = "btnOK";
			btnOK.Size = new Size(84, 26);
			btnOK.TabIndex = 2;
			btnOK.Text = "OK";
			btnOK.UseVisualStyleBackColor = false;
			btnOK.Click += btnOK_Click;
			//frmCreateFolder
			AcceptButton = btnOK;
			AutoScaleDimensions = new SizeF(6.0f, 13.0f);
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = btnCancel;
			ClientSize = new Size(386, 150);
			Controls.Add(grpMain);
			MaximizeBox = false;
			Name = "frmCreateFolder";
			StartPosition = FormStartPosition.CenterParent;
			Text = "Create New Folder";
			Load += frmCreateFolder_Load;
			Shown += frmCreateFolder_Shown;
			grpMain.ResumeLayout(false);
			grpMain.PerformLayout();
			ResumeLayout(false);
		}
		#endregion

		public frmCreateFolder(MAPIFolder location)
			: base()
		{
			InitializeComponent();
			// Runs after InitializeComponent because it writes to locationText, which must already
			// exist.
			initializeForm(location);
			locationText.TextChanged += evntHldTextChanged;
		}
		private void frmCreateFolder_Shown(object sender, EventArgs e)
		{
			this.Activate();
			// The caret goes in the folder name box.
			this.ActiveControl = folderName;
		}
		private void lblDefaultFoder_Click(Object sender, EventArgs e)
		{

		}

		private void grpMain_Enter(Object sender, EventArgs e)
		{

		}

		private bool initializeForm(MAPIFolder location)
		{
			// Adds the parent's path to the designer text, giving "Create folder under " followed
			// by the path.
			locationText.Text = locationText.Text + location.FolderPath;
			newFolderLocation = location;
			return true;
		}

		private void btnOK_Click(Object sender, EventArgs e)
		{
			try
			{
				// An empty name does nothing, and the dialog stays open with no message because
				// btnOK sets no DialogResult of its own.
				if (!(string.IsNullOrEmpty(folderName.Text)))
				{
					newFolder = newFolderLocation.Folders.Add(folderName.Text, Type.Missing);
					try
					{
						// A failure here is ignored, so a folder already created in Outlook still
						// closes the dialog with OK.
						FolderTreeFactory.AddChildMapiFolder(newFolderLocation, newFolder, AppCurrentContext.GetInstance().PluginOptions.sessionID);
					}
					catch
					{

					}
					DialogResult = DialogResult.OK;
					this.Close();
				}
			}
			catch (System.Exception)
			{
				// Reached when Folders.Add throws, for example on a name already in use, so
				// newFolder is not assigned.
				this.DialogResult = DialogResult.No;
				error = new AppError("Could not add folder, check if folder already exists.");
				error.HandleError();
			}
		}
		private void folderName_TextChanged(Object sender, EventArgs e)
		{

		}

		private void btnCancel_Click(Object sender, EventArgs e)
		{
			try
			{
				DialogResult = DialogResult.Cancel;
				Dispose();
			}
			catch (System.Exception ex)
			{
				error = new AppError("Could not handle cancel Click!", ex);
				error.HandleError();
			}
		}
		private void evntHldTextChanged(Object sender, EventArgs e)
		{

		}

		private void locationText_Click(Object sender, EventArgs e)
		{

		}

		private void frmCreateFolder_Load(Object sender, EventArgs e)
		{

		}
	}

}
