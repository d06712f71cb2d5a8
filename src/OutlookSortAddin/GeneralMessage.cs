/*
 * Shows one message with an icon, up to two answer buttons and optional details, set up by
 * InitializeForm after construction and before it is shown. The caller reads the answer from
 * OkPressed or DialogResult, and the cause of a failed setup from Error. The Details button shows
 * or hides the detail box and resizes the window to fit it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace OutlookSortAddin
{
	/// <summary>
	/// The add-in's message and error dialog, set up from an AppGeneralCustomMessage.
	/// </summary>
	public class GeneralMessage : Form
	{
		private IContainer components;
		private GroupBox grpMain;
		private PictureBox picIcon;
		private Label lblMessage;
		private TextBox txtDetails;
		private Button btnYes;
		private Button btnNo;
		private Button btnDetails;
		private AppError error;
		/// <summary>
		/// Set only by the Yes or OK button. Closing the window any other way, including Escape
		/// through CancelButton, leaves it false.
		/// </summary>
		private bool okPressed;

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
			this.picIcon = new System.Windows.Forms.PictureBox();
			this.lblMessage = new System.Windows.Forms.Label();
			this.txtDetails = new System.Windows.Forms.TextBox();
			this.btnYes = new System.Windows.Forms.Button();
			this.btnNo = new System.Windows.Forms.Button();
			this.btnDetails = new System.Windows.Forms.Button();
			this.grpMain.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picIcon)).BeginInit();
			this.SuspendLayout();
			// 
			// grpMain
			// 
			this.grpMain.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
			this.grpMain.Controls.Add(this.picIcon);
			this.grpMain.Controls.Add(this.lblMessage);
			this.grpMain.Controls.Add(this.txtDetails);
			this.grpMain.Controls.Add(this.btnYes);
			this.grpMain.Controls.Add(this.btnNo);
			this.grpMain.Controls.Add(this.btnDetails);
			this.grpMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grpMain.Location = new System.Drawing.Point(0, 0);
			this.grpMain.Name = "grpMain";
			this.grpMain.Size = new System.Drawing.Size(386, 150);
			this.grpMain.TabIndex = 0;
			this.grpMain.TabStop = false;
			// 
			// picIcon
			// 
			this.picIcon.Location = new System.Drawing.Point(12, 20);
			this.picIcon.Name = "picIcon";
			this.picIcon.Size = new System.Drawing.Size(32, 32);
			this.picIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picIcon.TabIndex = 5;
			this.picIcon.TabStop = false;
			// 
			// lblMessage
			// 
			this.lblMessage.Location = new System.Drawing.Point(56, 20);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(318, 70);
			this.lblMessage.TabIndex = 4;
			// 
			// txtDetails
			// 
			this.txtDetails.BackColor = System.Drawing.SystemColors.Window;
			this.txtDetails.Location = new System.Drawing.Point(12, 150);
			this.txtDetails.Multiline = true;
			this.txtDetails.Name = "txtDetails";
			this.txtDetails.ReadOnly = true;
			this.txtDetails.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txtDetails.Size = new System.Drawing.Size(362, 130);
			this.txtDetails.TabIndex = 3;
			this.txtDetails.Visible = false;
			// 
			// btnYes
			// 
			this.btnYes.BackColor = System.Drawing.SystemColors.ButtonFace;
			this.btnYes.Location = new System.Drawing.Point(110, 110);
			this.btnYes.Name = "btnYes";
			this.btnYes.Size = new System.Drawing.Size(84, 26);
			this.btnYes.TabIndex = 0;
			this.btnYes.UseVisualStyleBackColor = false;
			this.btnYes.Click += new System.EventHandler(this.btnYes_Click);
			// 
			// btnNo
			// 
			this.btnNo.BackColor = System.Drawing.SystemColors.ButtonFace;
			this.btnNo.Location = new System.Drawing.Point(200, 110);
			this.btnNo.Name = "btnNo";
			this.btnNo.Size = new System.Drawing.Size(84, 26);
			this.btnNo.TabIndex = 1;
			this.btnNo.UseVisualStyleBackColor = false;
			this.btnNo.Click += new System.EventHandler(this.btnNo_Click);
			// 
			// btnDetails
			// 
			this.btnDetails.BackColor = System.Drawing.SystemColors.ButtonFace;
			this.btnDetails.Location = new System.Drawing.Point(290, 110);
			this.btnDetails.Name = "btnDetails";
			this.btnDetails.Size = new System.Drawing.Size(84, 26);
			this.btnDetails.TabIndex = 2;
			this.btnDetails.UseVisualStyleBackColor = false;
			this.btnDetails.Click += new System.EventHandler(this.btnDetails_Click);
			// 
			// GeneralMessage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(386, 150);
			this.Controls.Add(this.grpMain);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "GeneralMessage";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.grpMain.ResumeLayout(false);
			this.grpMain.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.picIcon)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		public GeneralMessage()
		{
			InitializeComponent();
			error = new AppError();
		}

		/// <summary>
		/// Sets up the title, text, icon and buttons. Returns false, with the cause in Error, when
		/// it cannot.
		/// </summary>
		public bool InitializeForm(AppGeneralCustomMessage msg)
		{
			try
			{
				this.Text = String.IsNullOrEmpty(msg.Title) ? AppDefs.CUSTOM_MESSAGE_DEFAULT_TITLE : msg.Title;
				this.lblMessage.Text = msg.Message;

				// Indexed by the AppDefs.CUSTOM_MESSAGE_ICON_* values; another index shows none.
				Icon[] icons = { SystemIcons.Error, SystemIcons.Warning, SystemIcons.Information, SystemIcons.Question, SystemIcons.Information, SystemIcons.Shield };
				// Any index outside 0 to 5, such as -1, leaves the picture box empty instead of
				// throwing.
				if (msg.IconIndex >= 0 && msg.IconIndex < icons.Length)
					this.picIcon.Image = icons[msg.IconIndex].ToBitmap();

				this.btnYes.Text = msg.OkCancelButtons ? AppDefs.CUSTOM_MESSAGE_BUTTON_OK : AppDefs.CUSTOM_MESSAGE_BUTTON_YES;
				this.btnNo.Text = msg.OkCancelButtons ? AppDefs.CUSTOM_MESSAGE_BUTTON_CANCEL : AppDefs.CUSTOM_MESSAGE_BUTTON_NO;
				this.btnYes.Visible = msg.ButtonYesPresent;
				this.btnNo.Visible = msg.ButtonNoPresent;
				// When Yes is not the default, Enter and Escape both press No.
				this.AcceptButton = msg.ButtonYesDefault ? this.btnYes : this.btnNo;
				this.CancelButton = this.btnNo;

				this.btnDetails.Text = AppDefs.CUSTOM_MESSAGE_BUTTON_DETAILS;
				this.btnDetails.Visible = !String.IsNullOrEmpty(msg.Details);
				this.txtDetails.Text = msg.Details;
			}
			catch (Exception ex)
			{
				error = new AppError("Could not initialize message window!", ex);
				return false;
			}
			return true;
		}

		private void btnYes_Click(object sender, EventArgs e)
		{
			okPressed = true;
			DialogResult = DialogResult.OK;
			this.Close();
		}

		private void btnNo_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			this.Close();
		}

		/// <summary>
		/// Shows or hides the details below the buttons.
		/// </summary>
		private void btnDetails_Click(object sender, EventArgs e)
		{
			this.txtDetails.Visible = !this.txtDetails.Visible;
			// The detail box starts at y 150 and is 130 high, so 292 leaves a 12-pixel margin
			// below it (150 + 130 + 12). At 150 the window ends just above the box.
			this.ClientSize = new Size(this.ClientSize.Width, this.txtDetails.Visible ? 292 : 150);
		}

		public AppError Error
		{
			get { return error; }
		}

		public bool OkPressed
		{
			get { return okPressed; }
		}
	}
}
