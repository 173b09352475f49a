namespace AutomaticUpdateAgent
{
    partial class SelectedInstallFilesUC
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblDesc = new System.Windows.Forms.Label();
            this.tbDescr = new System.Windows.Forms.TextBox();
            this.lblSize1 = new System.Windows.Forms.Label();
            this.treeViewGroups = new StateTreeView();
            this.lblSize = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblDesc
            // 
            this.lblDesc.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblDesc.AutoSize = true;
            this.lblDesc.Location = new System.Drawing.Point(3, 323);
            this.lblDesc.Name = "lblDesc";
            this.lblDesc.Size = new System.Drawing.Size(63, 13);
            this.lblDesc.TabIndex = 1;
            this.lblDesc.Text = "Description:";
            // 
            // tbDescr
            // 
            this.tbDescr.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbDescr.Location = new System.Drawing.Point(3, 339);
            this.tbDescr.Multiline = true;
            this.tbDescr.Name = "tbDescr";
            this.tbDescr.ReadOnly = true;
            this.tbDescr.Size = new System.Drawing.Size(397, 42);
            this.tbDescr.TabIndex = 2;
            // 
            // lblSize1
            // 
            this.lblSize1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSize1.AutoSize = true;
            this.lblSize1.Location = new System.Drawing.Point(260, 323);
            this.lblSize1.Name = "lblSize1";
            this.lblSize1.Size = new System.Drawing.Size(30, 13);
            this.lblSize1.TabIndex = 1;
            this.lblSize1.Text = "Size:";
            // 
            // treeViewGroups
            // 
            this.treeViewGroups.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.treeViewGroups.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
            this.treeViewGroups.ImageIndex = 1;
            this.treeViewGroups.Location = new System.Drawing.Point(3, 3);
            this.treeViewGroups.Name = "treeViewGroups";
            this.treeViewGroups.SelectedImageIndex = 1;
            this.treeViewGroups.Size = new System.Drawing.Size(397, 317);
            this.treeViewGroups.TabIndex = 3;
            this.treeViewGroups.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeViewGroups_NodeMouseClick);
            // 
            // lblSize
            // 
            this.lblSize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSize.AutoSize = true;
            this.lblSize.Location = new System.Drawing.Point(296, 323);
            this.lblSize.Name = "lblSize";
            this.lblSize.Size = new System.Drawing.Size(0, 13);
            this.lblSize.TabIndex = 1;
            this.lblSize.Click += new System.EventHandler(this.label1_Click);
            // 
            // SelectedInstallFilesUC
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.treeViewGroups);
            this.Controls.Add(this.tbDescr);
            this.Controls.Add(this.lblSize);
            this.Controls.Add(this.lblSize1);
            this.Controls.Add(this.lblDesc);
            this.Name = "SelectedInstallFilesUC";
            this.Size = new System.Drawing.Size(403, 396);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lblDesc;
        private System.Windows.Forms.TextBox tbDescr;
        private System.Windows.Forms.Label lblSize1;
        private StateTreeView treeViewGroups;
        private System.Windows.Forms.Label lblSize;
    }
}
