/*
 * Runs a mandatory update on a background thread in a dialog that shows its progress and closes
 * itself when the update ends. The constructor subscribes to the manager's Progress event and
 * skins the buttons, then loads optional logos, creates the handle and starts the worker that
 * calls UpdateNew. Progress events arrive on the worker thread: updateManager_Progress stores the
 * stage text and byte counts in fields, and UpdatePanel moves to the UI thread to show them. When
 * UpdateNew returns, its result goes into errCode and OnFinishUpdate closes the dialog with OK.
 * Closing earlier asks for confirmation, then aborts the worker and clears the updates folder.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;

namespace AutomaticUpdateAgent
{
	public class MandatoryUpdate : BaseForm
	{
		System.Windows.Forms.Label registrationResultHeader;
		System.Windows.Forms.Label registrationResultLabel;

		System.Windows.Forms.Label installationPanelLabel1;
		System.Windows.Forms.ProgressBar installationProgress;
		System.Windows.Forms.Label currentFileLabel;		

		System.Windows.Forms.Label tagLabel;
		System.Windows.Forms.PictureBox logoPicture;
		System.Windows.Forms.PictureBox smallLogoPictureBox;

		AdvancedButton cancelButton;
		AdvancedButton minimizeButton;
		AdvancedButton closeButton;
		UpdateManager updateManager;
		/// <summary>
		/// Total bytes of the download, set when the download stage starts; the fields up to
		/// currentFile are written on the worker thread and read on the UI thread.
		/// </summary>
		long totalSize;
		Thread updaterThread;
		int fileCurrent;
		/// <summary>
		/// Sum of the bytes of the files already finished; fileCurrent holds the bytes read so far
		/// of the file in progress.
		/// </summary>
		int downloadedSize;
		string currentFile = "";
		/// <summary>
		/// Stays at ERR_INSTALLATION_INTERRUPTED unless UpdateNew returns.
		/// </summary>
		public ErrorCodes errCode = ErrorCodes.ERR_INSTALLATION_INTERRUPTED;
		/// <summary>
		/// Set only when UpdateNew has returned, whatever its result; OnClosing uses it to skip the
		/// confirmation.
		/// </summary>
		public bool updatesDownloaded = false;
		Image logoImage;
		Image smallLogoImage;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public MandatoryUpdate()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		public MandatoryUpdate(UpdateManager manager)
			: this()
		{
			this.updateManager = manager;
			installationPanelLabel1.Text = MakeText(null);
			// Subscribed before the worker starts, so no progress event can come before the
			// handler exists.
			updateManager.Progress += new UpdProgressDelegate(updateManager_Progress);
			
			this.cancelButton.ButtonImage = this.buttonImage1.Image;
			this.cancelButton.ButtonHoverImage = this.buttonImage2.Image;
			this.cancelButton.ButtonPressedImage = this.buttonImage3.Image;
			this.cancelButton.ButtonDisabledImage = this.buttonImage4.Image;
			this.cancelButton.UpdateButtonImage();

			this.closeButton.ButtonImage = this.closeSrcPictureBox.Image;
			this.closeButton.ButtonHoverImage = this.closeHoverSrcPictureBox.Image;
			this.closeButton.ButtonPressedImage = this.closePressedSrcPictureBox.Image;
			this.closeButton.UpdateButtonImage();

			this.minimizeButton.ButtonImage = this.minimizeSrcPictureBox.Image;
			this.minimizeButton.ButtonHoverImage = this.minimizeHoverSrcPictureBox.Image;
			this.minimizeButton.ButtonPressedImage = this.minimizePressedSrcPictureBox.Image;
			this.minimizeButton.UpdateButtonImage();

			// A logo file that is not there is skipped silently, and one that fails to load is
			// logged; either way the picture box keeps its designer image.
			string fileName = Application.StartupPath + "\\";
			try
			{
				if (File.Exists(fileName + "logoImage.png"))
				{
					this.logoImage = Image.FromFile(fileName + "logoImage.png");
				}
			}
			catch
			{
				UpdateManager.Log("Fail to load 'logoImage.png'");
			}

			try
			{
				if (File.Exists(fileName + "smallLogoImage.png"))
				{
					this.smallLogoImage = Image.FromFile(fileName + "smallLogoImage.png");
				}
			}
			catch
			{
				UpdateManager.Log("Fail to load 'smallLogoImage.png'");
			}

			if (this.logoImage != null)
			{
				this.logoPicture.Image = this.logoImage;
			}

			if (this.smallLogoImage != null)
			{
				this.smallLogoPictureBox.Image = this.smallLogoImage;
			}

			// The text header shows only when no logo picture is shown.
			this.tagLabel.Visible = this.logoPicture.Image == null;
			AssignHandlers(new Control[] { this, this.logoPicture });



			// The handle is made before the worker starts, so that an update which ends before
			// ShowDialog is posted to the dialog's thread instead of being reset by ShowDialog.
			this.CreateHandle();

			updaterThread = new Thread(new ThreadStart(this.StartUpdate));
			updaterThread.IsBackground = true;
			updaterThread.Start();

		}

		void updateManager_Progress(UpdateManager sender, Stages stage, params object[] args)
		{
			switch (stage)
			{
				case Stages.STAGE_FOLDER_PREPARATION:
					{
						currentFile = Resources.getResource("prepareFolders");
						break;
					}
				case Stages.STAGE_DOWNLOAD_UPDATELIST:
					currentFile = Resources.getResource("downloadList");
					break;
				case Stages.STAGE_MAKING_DOWNLOADLIST:
					currentFile = Resources.getResource("making download list");
					break;
				case Stages.STAGE_DOWNLOADING_FILES:
					currentFile = Resources.getResource("Start downloading files");

					// args[1] must be a boxed long, because unboxing needs the exact type before
					// the narrowing to int.
					this.totalSize = (int)(long)args[1];
					break;

				// fileCurrent is reset so the finished file is not counted twice. With files of
				// 400 and 600 bytes, downloadedSize is 400 after the first, and 150 bytes into the
				// second the bar reads 550.
				case Stages.STAGE_DOWNLOADED:
					fileCurrent = 0;
					if (args.Length > 3)
						downloadedSize += (int)(long)args[3];
					break;
				// args[0] is the file being downloaded and args[2] the bytes of it read so far.
				case Stages.STAGE_DOWNLOADING:
					currentFile = args[0].ToString();
					fileCurrent = (int)(long)args[2];
					break;
			}
			UpdatePanel();
		}

		private void UpdatePanel()
		{
			if (this.InvokeRequired)
			{
				// BeginInvoke does not block the worker; the queued call reads the fields when it
				// runs, so it shows the latest values.
				this.BeginInvoke(new ThreadStart(this.UpdatePanel));
				return;
			}
			try
			{
				if (currentFileLabel.Text != currentFile)
					currentFileLabel.Text = currentFile;

				// Maximum is set before Value so that the clamp below uses the new maximum; a
				// Value above Maximum would throw.
				if (installationProgress.Maximum != totalSize)
					installationProgress.Maximum = (int)totalSize;

				// The finished files and the current file so far; sizes above the list's total stop
				// at the maximum.
				installationProgress.Value = Math.Min(downloadedSize + fileCurrent, installationProgress.Maximum);

				installationPanelLabel1.Text = MakeText(null);
			}
			catch { }
		}

		void StartUpdate()
		{
			// Blocks this worker thread until the whole update has run.
			errCode = updateManager.UpdateNew(true);
			OnFinishUpdate();
		}

		private void OnFinishUpdate()
		{
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new ThreadStart(this.OnFinishUpdate));
				return;
			}
			// The flag must be set before DialogResult, because setting DialogResult closes the
			// dialog through OnClosing, which would otherwise ask for confirmation.
			this.updatesDownloaded = true;
			this.DialogResult = DialogResult.OK;
		}

		private string MakeText(string perCent)
		{
			perCent = null;
			// While Maximum is 0 the percentage is left out; with Value 250 of 1000 the text ends
			// in " [25%]".
			if (installationProgress.Maximum > 0)
				perCent = Math.Round((((double)installationProgress.Value / installationProgress.Maximum) * 100), 0) + "%";
			return " " + updateManager.AppDataFolderOnly + "- Updating" + (perCent != null ? " [" + perCent + "]" : "");
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);
			// Before the update finishes, a close asks the user; answering No cancels the close.
			if (!updatesDownloaded && !Stop())
			{
				e.Cancel = true;
				return;
			}
		}

        /// <summary>
        /// After the user confirms, aborts the worker, waits up to two seconds for it to end, then
        /// clears the updates folder and allows the close.
        /// </summary>
        private bool Stop()
		{
			if (MessageBox.Show("Interrupt downloading updates?", "Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
				return false;
			if (updaterThread != null)
			{
				try
				{
					updaterThread.Suspend();
					updaterThread.Resume();
				}
				catch { }
				updaterThread.Abort();
				updaterThread.Join(2000);
				updaterThread = null;
			}
			updateManager.ClearUpdatesFolder();
			return true;
		}

		private void cancelButton_Click(object sender, System.EventArgs e)
		{
			// Setting DialogResult closes the modal dialog through OnClosing, where the
			// confirmation and the stop of the worker take place.
			this.DialogResult = DialogResult.Cancel;
		}

		private void closeButton_Click(object sender, System.EventArgs e)
		{
			this.cancelButton_Click(sender, e);
		}

		private void minimizeButton_Click(object sender, System.EventArgs e)
		{
			this.WindowState = FormWindowState.Minimized;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			// base.Dispose first releases the picture boxes, then the logo images they showed are
			// disposed.
			base.Dispose(disposing);
			// The logos loaded from files are released with the dialog.
			if (disposing && logoImage != null)
				logoImage.Dispose();
			if (disposing && smallLogoImage != null)
				smallLogoImage.Dispose();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MandatoryUpdate));
			this.currentFileLabel = new System.Windows.Forms.Label();
			this.installationPanelLabel1 = new System.Windows.Forms.Label();
			this.installationProgress = new System.Windows.Forms.ProgressBar();
			this.registrationResultHeader = new System.Windows.Forms.Label();
			this.registrationResultLabel = new System.Windows.Forms.Label();
			this.tagLabel = new System.Windows.Forms.Label();
			this.logoPicture = new System.Windows.Forms.PictureBox();
			this.smallLogoPictureBox = new System.Windows.Forms.PictureBox();
			this.cancelButton = new AutomaticUpdateAgent.AdvancedButton();
			this.minimizeButton = new AutomaticUpdateAgent.AdvancedButton();
			this.closeButton = new AutomaticUpdateAgent.AdvancedButton();
			((System.ComponentModel.ISupportInitialize)(this.minimizePressedSrcPictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.minimizeHoverSrcPictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.minimizeSrcPictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.closePressedSrcPictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.closeHoverSrcPictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.closeSrcPictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.viewPressedSrcPictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.viewHoverSrcPictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.viewSrcPictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.buttonImage4)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.buttonImage3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.buttonImage2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.buttonImage1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.logoPicture)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.smallLogoPictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// currentFileLabel
			// 
			this.currentFileLabel.AutoSize = true;
			this.currentFileLabel.Location = new System.Drawing.Point(125, 260);
			this.currentFileLabel.Name = "currentFileLabel";
			this.currentFileLabel.Size = new System.Drawing.Size(77, 13);
			this.currentFileLabel.TabIndex = 18;
			this.currentFileLabel.Text = "Total progress:";
			// 
			// installationPanelLabel1
			// 
			this.installationPanelLabel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.installationPanelLabel1.Location = new System.Drawing.Point(123, 225);
			this.installationPanelLabel1.Name = "installationPanelLabel1";
			this.installationPanelLabel1.Size = new System.Drawing.Size(302, 13);
			this.installationPanelLabel1.TabIndex = 17;
			this.installationPanelLabel1.Text = "Total progress:";
			// 
			// installationProgress
			// 
			this.installationProgress.Location = new System.Drawing.Point(128, 279);
			this.installationProgress.Name = "installationProgress";
			this.installationProgress.Size = new System.Drawing.Size(294, 16);
			this.installationProgress.TabIndex = 14;
			// 
			// registrationResultHeader
			// 
			this.registrationResultHeader.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.registrationResultHeader.Location = new System.Drawing.Point(123, 155);
			this.registrationResultHeader.Name = "registrationResultHeader";
			this.registrationResultHeader.Size = new System.Drawing.Size(291, 21);
			this.registrationResultHeader.TabIndex = 10;
			this.registrationResultHeader.Text = "Mandatory Update";
			// 
			// registrationResultLabel
			// 
			this.registrationResultLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.registrationResultLabel.ForeColor = System.Drawing.Color.DimGray;
			this.registrationResultLabel.Location = new System.Drawing.Point(125, 187);
			this.registrationResultLabel.Name = "registrationResultLabel";
			this.registrationResultLabel.Size = new System.Drawing.Size(251, 34);
			this.registrationResultLabel.TabIndex = 11;
			this.registrationResultLabel.Text = "You have to download update to continue working.";
			// 
			// tagLabel
			// 
			this.tagLabel.BackColor = System.Drawing.Color.White;
			this.tagLabel.Font = new System.Drawing.Font("Arial", 21.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.tagLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(100)))), ((int)(((byte)(100)))));
			this.tagLabel.Location = new System.Drawing.Point(14, 38);
			this.tagLabel.Name = "tagLabel";
			this.tagLabel.Size = new System.Drawing.Size(377, 57);
			this.tagLabel.TabIndex = 70;
			this.tagLabel.Text = "Updating...";
			this.tagLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// logoPicture
			// 
			this.logoPicture.BackColor = System.Drawing.Color.White;
			this.logoPicture.Location = new System.Drawing.Point(1, 2);
			this.logoPicture.Name = "logoPicture";
			this.logoPicture.Size = new System.Drawing.Size(430, 150);
			this.logoPicture.TabIndex = 69;
			this.logoPicture.TabStop = false;
			// 
			// smallLogoPictureBox
			// 
			this.smallLogoPictureBox.BackColor = System.Drawing.Color.White;
			this.smallLogoPictureBox.Location = new System.Drawing.Point(10, 153);
			this.smallLogoPictureBox.Name = "smallLogoPictureBox";
			this.smallLogoPictureBox.Size = new System.Drawing.Size(105, 60);
			this.smallLogoPictureBox.TabIndex = 79;
			this.smallLogoPictureBox.TabStop = false;
			// 
			// cancelButton
			// 
			this.cancelButton.BackColor = System.Drawing.Color.Transparent;
			this.cancelButton.Cursor = System.Windows.Forms.Cursors.Hand;
			this.cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cancelButton.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.cancelButton.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(84)))), ((int)(((byte)(84)))));
			this.cancelButton.Location = new System.Drawing.Point(335, 311);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(87, 22);
			this.cancelButton.TabIndex = 80;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// minimizeButton
			// 
			this.minimizeButton.BackColor = System.Drawing.Color.Transparent;
			this.minimizeButton.Cursor = System.Windows.Forms.Cursors.Hand;
			this.minimizeButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.minimizeButton.Image = ((System.Drawing.Image)(resources.GetObject("minimizeButton.Image")));
			this.minimizeButton.Location = new System.Drawing.Point(389, 9);
			this.minimizeButton.Name = "minimizeButton";
			this.minimizeButton.Size = new System.Drawing.Size(16, 13);
			this.minimizeButton.TabIndex = 82;
			this.minimizeButton.Click += new System.EventHandler(this.minimizeButton_Click);
			// 
			// closeButton
			// 
			this.closeButton.BackColor = System.Drawing.Color.Transparent;
			this.closeButton.Cursor = System.Windows.Forms.Cursors.Hand;
			this.closeButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.closeButton.Image = ((System.Drawing.Image)(resources.GetObject("closeButton.Image")));
			this.closeButton.Location = new System.Drawing.Point(409, 9);
			this.closeButton.Name = "closeButton";
			this.closeButton.Size = new System.Drawing.Size(16, 13);
			this.closeButton.TabIndex = 81;
			this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
			// 
			// MandatoryUpdate
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(432, 342);
			this.Controls.Add(this.minimizeButton);
			this.Controls.Add(this.closeButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.smallLogoPictureBox);
			this.Controls.Add(this.tagLabel);
			this.Controls.Add(this.logoPicture);
			this.Controls.Add(this.registrationResultHeader);
			this.Controls.Add(this.registrationResultLabel);
			this.Controls.Add(this.installationProgress);
			this.Controls.Add(this.installationPanelLabel1);
			this.Controls.Add(this.currentFileLabel);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimumSize = new System.Drawing.Size(432, 342);
			this.Name = "MandatoryUpdate";
			this.Text = "Mandatory Update";
			this.Controls.SetChildIndex(this.currentFileLabel, 0);
			this.Controls.SetChildIndex(this.installationPanelLabel1, 0);
			this.Controls.SetChildIndex(this.installationProgress, 0);
			this.Controls.SetChildIndex(this.registrationResultLabel, 0);
			this.Controls.SetChildIndex(this.registrationResultHeader, 0);
			this.Controls.SetChildIndex(this.logoPicture, 0);
			this.Controls.SetChildIndex(this.tagLabel, 0);
			this.Controls.SetChildIndex(this.buttonImage1, 0);
			this.Controls.SetChildIndex(this.buttonImage2, 0);
			this.Controls.SetChildIndex(this.buttonImage3, 0);
			this.Controls.SetChildIndex(this.buttonImage4, 0);
			this.Controls.SetChildIndex(this.viewSrcPictureBox, 0);
			this.Controls.SetChildIndex(this.viewHoverSrcPictureBox, 0);
			this.Controls.SetChildIndex(this.viewPressedSrcPictureBox, 0);
			this.Controls.SetChildIndex(this.closeSrcPictureBox, 0);
			this.Controls.SetChildIndex(this.closeHoverSrcPictureBox, 0);
			this.Controls.SetChildIndex(this.closePressedSrcPictureBox, 0);
			this.Controls.SetChildIndex(this.minimizeSrcPictureBox, 0);
			this.Controls.SetChildIndex(this.minimizeHoverSrcPictureBox, 0);
			this.Controls.SetChildIndex(this.minimizePressedSrcPictureBox, 0);
			this.Controls.SetChildIndex(this.smallLogoPictureBox, 0);
			this.Controls.SetChildIndex(this.cancelButton, 0);
			this.Controls.SetChildIndex(this.closeButton, 0);
			this.Controls.SetChildIndex(this.minimizeButton, 0);
			((System.ComponentModel.ISupportInitialize)(this.minimizePressedSrcPictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.minimizeHoverSrcPictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.minimizeSrcPictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.closePressedSrcPictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.closeHoverSrcPictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.closeSrcPictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.viewPressedSrcPictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.viewHoverSrcPictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.viewSrcPictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.buttonImage4)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.buttonImage3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.buttonImage2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.buttonImage1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.logoPicture)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.smallLogoPictureBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
