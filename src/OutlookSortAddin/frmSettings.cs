/*
 * Shows the settings copied from AppCurrentContext's PluginOptions and lets the user change the
 * three check boxes and pick a default folder through frmSelectFolder. The chosen folder's EntryID
 * and StoreID wait in fields, so Cancel or closing the window leaves PluginOptions as it was. OK
 * copies everything into PluginOptions, then saves it with
 * AppGeneralOperations.SaveSettingsToRegistry, and the window stays open if the save fails.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;

namespace OutlookSortAddin
{
	/// <summary>
	/// Edits the settings in AppCurrentContext's PluginOptions; OK saves them in the registry.
	/// </summary>
	public class frmSettings : Form
	{
		private IContainer components;
		private GroupBox grpMain;
		private CheckBox chkPromptOnSending;
		private CheckBox chkAutoFile;
		private CheckBox chkDisplayPF;
		private Label lblDefaultFolder;
		private TextBox txtDefaultFolder;
		private Button btnDefaultFolder;
		private Button btnCancel;
		private Button btnOK;
		private AppError error;
		/// <summary>
		/// Pending folder ids. They start as the stored options and change only when the folder
		/// dialog returns OK with a folder selected.
		/// </summary>
		private string defaultFolderEntryID;
		private string defaultFolderStoreID;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.grpMain = new System.Windows.Forms.GroupBox();
			this.chkPromptOnSending = new System.Windows.Forms.CheckBox();
			this.chkAutoFile = new System.Windows.Forms.CheckBox();
			this.chkDisplayPF = new System.Windows.Forms.CheckBox();
			this.lblDefaultFolder = new System.Windows.Forms.Label();
			this.txtDefaultFolder = new System.Windows.Forms.TextBox();
			this.btnDefaultFolder = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.grpMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// grpMain
			// 
			this.grpMain.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
			this.grpMain.Controls.Add(this.chkPromptOnSending);
			this.grpMain.Controls.Add(this.chkAutoFile);
			this.grpMain.Controls.Add(this.chkDisplayPF);
			this.grpMain.Controls.Add(this.lblDefaultFolder);
			this.grpMain.Controls.Add(this.txtDefaultFolder);
			this.grpMain.Controls.Add(this.btnDefaultFolder);
			this.grpMain.Controls.Add(this.btnCancel);
			this.grpMain.Controls.Add(this.btnOK);
			this.grpMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grpMain.Location = new System.Drawing.Point(0, 0);
			this.grpMain.Name = "grpMain";
			this.grpMain.Size = new System.Drawing.Size(386, 197);
			this.grpMain.TabIndex = 0;
			this.grpMain.TabStop = false;
			this.grpMain.Text = "Settings";
			// 
			// chkPromptOnSending
			// 
			this.chkPromptOnSending.AutoSize = true;
			this.chkPromptOnSending.Location = new System.Drawing.Point(12, 22);
			this.chkPromptOnSending.Name = "chkPromptOnSending";
			this.chkPromptOnSending.TabIndex = 0;
			this.chkPromptOnSending.Text = "Ask for a folder when an email is sent";
			// 
			// chkAutoFile
			// 
			this.chkAutoFile.AutoSize = true;
			this.chkAutoFile.Location = new System.Drawing.Point(12, 45);
			this.chkAutoFile.Name = "chkAutoFile";
			this.chkAutoFile.TabIndex = 1;
			this.chkAutoFile.Text = "Leave sent emails to Outlook when not asking";
			// 
			// chkDisplayPF
			// 
			this.chkDisplayPF.AutoSize = true;
			this.chkDisplayPF.Location = new System.Drawing.Point(12, 68);
			this.chkDisplayPF.Name = "chkDisplayPF";
			this.chkDisplayPF.TabIndex = 2;
			this.chkDisplayPF.Text = "Show public folders";
			// 
			// lblDefaultFolder
			// 
			this.lblDefaultFolder.Location = new System.Drawing.Point(12, 97);
			this.lblDefaultFolder.Name = "lblDefaultFolder";
			this.lblDefaultFolder.Size = new System.Drawing.Size(80, 23);
			this.lblDefaultFolder.TabIndex = 3;
			this.lblDefaultFolder.Text = "Default Folder";
			this.lblDefaultFolder.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtDefaultFolder
			// 
			this.txtDefaultFolder.BackColor = System.Drawing.SystemColors.Window;
			this.txtDefaultFolder.Location = new System.Drawing.Point(95, 99);
			this.txtDefaultFolder.Name = "txtDefaultFolder";
			this.txtDefaultFolder.ReadOnly = true;
			this.txtDefaultFolder.Size = new System.Drawing.Size(240, 20);
			this.txtDefaultFolder.TabIndex = 4;
			// 
			// btnDefaultFolder
			// 
			this.btnDefaultFolder.BackColor = System.Drawing.SystemColors.ButtonFace;
			this.btnDefaultFolder.Location = new System.Drawing.Point(341, 97);
			this.btnDefaultFolder.Name = "btnDefaultFolder";
			this.btnDefaultFolder.Size = new System.Drawing.Size(33, 23);
			this.btnDefaultFolder.TabIndex = 5;
			this.btnDefaultFolder.Text = "...";
			this.btnDefaultFolder.UseVisualStyleBackColor = false;
			this.btnDefaultFolder.Click += new System.EventHandler(this.btnDefaultFolder_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.BackColor = System.Drawing.SystemColors.ButtonFace;
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(260, 157);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(81, 26);
			this.btnCancel.TabIndex = 7;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = false;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnOK
			// 
			this.btnOK.BackColor = System.Drawing.SystemColors.ButtonFace;
			this.btnOK.Location = new System.Drawing.Point(159, 157);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(84, 26);
			this.btnOK.TabIndex = 6;
			this.btnOK.Text = "OK";
			this.btnOK.UseVisualStyleBackColor = false;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// frmSettings
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(386, 197);
			this.Controls.Add(this.grpMain);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.Name = "frmSettings";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "TuckAway Settings";
			this.grpMain.ResumeLayout(false);
			this.grpMain.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Shows the settings as AppCurrentContext holds them.
		/// </summary>
		public frmSettings()
		{
			InitializeComponent();
			error = new AppError();

			AppPluginOptions options = AppCurrentContext.GetInstance().PluginOptions;
			this.chkPromptOnSending.Checked = options.PromptOnSending;
			this.chkAutoFile.Checked = options.AutoFile;
			this.chkDisplayPF.Checked = options.DisplayPF;
			this.defaultFolderEntryID = options.DefaultFolderEntryID;
			this.defaultFolderStoreID = options.DefaultFolderStoreID;

			// When no folder comes back, the box stays empty, but the stored ids are still kept
			// and written back on OK.
			MAPIFolder defaultFolder = AppGeneralOperations.GetDefaultFolder();
			if (defaultFolder != null)
				this.txtDefaultFolder.Text = defaultFolder.Name;
		}

		/// <summary>
		/// Picks the default folder in the folder dialog; it is stored only on OK.
		/// </summary>
		private void btnDefaultFolder_Click(object sender, EventArgs e)
		{
			try
			{
				frmSelectFolder formSelectFolder = new frmSelectFolder();
				// If the folder dialog cannot be set up, its error is shown and the pending folder
				// stays unchanged.
				if (!formSelectFolder.InitializeForm(false, false))
				{
					formSelectFolder.Error.HandleError();
					return;
				}

				if (formSelectFolder.ShowDialog() == DialogResult.OK && formSelectFolder.SelectedFolder != null)
				{
					this.defaultFolderEntryID = formSelectFolder.SelectedFolder.EntryID;
					this.defaultFolderStoreID = formSelectFolder.SelectedFolder.StoreID;
					this.txtDefaultFolder.Text = formSelectFolder.SelectedFolder.Name;
				}
			}
			catch (System.Exception ex)
			{
				// "loading": the folder dialog has told that the folders are not loaded yet.
				if (!ex.Message.Equals("loading"))
				{
					error = new AppError("Could not select the default folder!", ex);
					error.HandleError();
				}
			}
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			AppPluginOptions options = AppCurrentContext.GetInstance().PluginOptions;
			options.PromptOnSending = this.chkPromptOnSending.Checked;
			options.AutoFile = this.chkAutoFile.Checked;
			options.DisplayPF = this.chkDisplayPF.Checked;
			// PluginOptions changes here, before the save. If the save then fails, the new values
			// stay in memory while the window remains open.
			options.DefaultFolderEntryID = this.defaultFolderEntryID;
			options.DefaultFolderStoreID = this.defaultFolderStoreID;

			AppGeneralOperations genOps = new AppGeneralOperations();
			if (!genOps.SaveSettingsToRegistry())
			{
				genOps.Error.HandleError();
				// The window stays open, so the user can try OK again or cancel.
				return;
			}
			DialogResult = DialogResult.OK;
			this.Close();
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			this.Close();
		}
	}
}
