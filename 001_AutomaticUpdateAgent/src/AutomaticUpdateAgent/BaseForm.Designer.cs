namespace AutomaticUpdateAgent
{
    partial class BaseForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaseForm));
            this.minimizePressedSrcPictureBox = new System.Windows.Forms.PictureBox();
            this.minimizeHoverSrcPictureBox = new System.Windows.Forms.PictureBox();
            this.minimizeSrcPictureBox = new System.Windows.Forms.PictureBox();
            this.closePressedSrcPictureBox = new System.Windows.Forms.PictureBox();
            this.closeHoverSrcPictureBox = new System.Windows.Forms.PictureBox();
            this.closeSrcPictureBox = new System.Windows.Forms.PictureBox();
            this.viewPressedSrcPictureBox = new System.Windows.Forms.PictureBox();
            this.viewHoverSrcPictureBox = new System.Windows.Forms.PictureBox();
            this.viewSrcPictureBox = new System.Windows.Forms.PictureBox();
            this.buttonImage4 = new System.Windows.Forms.PictureBox();
            this.buttonImage3 = new System.Windows.Forms.PictureBox();
            this.buttonImage2 = new System.Windows.Forms.PictureBox();
            this.buttonImage1 = new System.Windows.Forms.PictureBox();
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
            this.SuspendLayout();
            // 
            // minimizePressedSrcPictureBox
            // 
            this.minimizePressedSrcPictureBox.BackColor = System.Drawing.Color.White;
            this.minimizePressedSrcPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("minimizePressedSrcPictureBox.Image")));
            this.minimizePressedSrcPictureBox.Location = new System.Drawing.Point(837, 424);
            this.minimizePressedSrcPictureBox.Name = "minimizePressedSrcPictureBox";
            this.minimizePressedSrcPictureBox.Size = new System.Drawing.Size(19, 18);
            this.minimizePressedSrcPictureBox.TabIndex = 78;
            this.minimizePressedSrcPictureBox.TabStop = false;
            this.minimizePressedSrcPictureBox.Visible = false;
            // 
            // minimizeHoverSrcPictureBox
            // 
            this.minimizeHoverSrcPictureBox.BackColor = System.Drawing.Color.White;
            this.minimizeHoverSrcPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("minimizeHoverSrcPictureBox.Image")));
            this.minimizeHoverSrcPictureBox.Location = new System.Drawing.Point(837, 394);
            this.minimizeHoverSrcPictureBox.Name = "minimizeHoverSrcPictureBox";
            this.minimizeHoverSrcPictureBox.Size = new System.Drawing.Size(19, 18);
            this.minimizeHoverSrcPictureBox.TabIndex = 77;
            this.minimizeHoverSrcPictureBox.TabStop = false;
            this.minimizeHoverSrcPictureBox.Visible = false;
            // 
            // minimizeSrcPictureBox
            // 
            this.minimizeSrcPictureBox.BackColor = System.Drawing.Color.White;
            this.minimizeSrcPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("minimizeSrcPictureBox.Image")));
            this.minimizeSrcPictureBox.Location = new System.Drawing.Point(837, 364);
            this.minimizeSrcPictureBox.Name = "minimizeSrcPictureBox";
            this.minimizeSrcPictureBox.Size = new System.Drawing.Size(19, 18);
            this.minimizeSrcPictureBox.TabIndex = 76;
            this.minimizeSrcPictureBox.TabStop = false;
            this.minimizeSrcPictureBox.Visible = false;
            // 
            // closePressedSrcPictureBox
            // 
            this.closePressedSrcPictureBox.BackColor = System.Drawing.Color.White;
            this.closePressedSrcPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("closePressedSrcPictureBox.Image")));
            this.closePressedSrcPictureBox.Location = new System.Drawing.Point(809, 424);
            this.closePressedSrcPictureBox.Name = "closePressedSrcPictureBox";
            this.closePressedSrcPictureBox.Size = new System.Drawing.Size(19, 18);
            this.closePressedSrcPictureBox.TabIndex = 75;
            this.closePressedSrcPictureBox.TabStop = false;
            this.closePressedSrcPictureBox.Visible = false;
            // 
            // closeHoverSrcPictureBox
            // 
            this.closeHoverSrcPictureBox.BackColor = System.Drawing.Color.White;
            this.closeHoverSrcPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("closeHoverSrcPictureBox.Image")));
            this.closeHoverSrcPictureBox.Location = new System.Drawing.Point(809, 394);
            this.closeHoverSrcPictureBox.Name = "closeHoverSrcPictureBox";
            this.closeHoverSrcPictureBox.Size = new System.Drawing.Size(19, 18);
            this.closeHoverSrcPictureBox.TabIndex = 74;
            this.closeHoverSrcPictureBox.TabStop = false;
            this.closeHoverSrcPictureBox.Visible = false;
            // 
            // closeSrcPictureBox
            // 
            this.closeSrcPictureBox.BackColor = System.Drawing.Color.White;
            this.closeSrcPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("closeSrcPictureBox.Image")));
            this.closeSrcPictureBox.Location = new System.Drawing.Point(809, 364);
            this.closeSrcPictureBox.Name = "closeSrcPictureBox";
            this.closeSrcPictureBox.Size = new System.Drawing.Size(19, 18);
            this.closeSrcPictureBox.TabIndex = 73;
            this.closeSrcPictureBox.TabStop = false;
            this.closeSrcPictureBox.Visible = false;
            // 
            // viewPressedSrcPictureBox
            // 
            this.viewPressedSrcPictureBox.BackColor = System.Drawing.Color.White;
            this.viewPressedSrcPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("viewPressedSrcPictureBox.Image")));
            this.viewPressedSrcPictureBox.Location = new System.Drawing.Point(782, 424);
            this.viewPressedSrcPictureBox.Name = "viewPressedSrcPictureBox";
            this.viewPressedSrcPictureBox.Size = new System.Drawing.Size(19, 18);
            this.viewPressedSrcPictureBox.TabIndex = 72;
            this.viewPressedSrcPictureBox.TabStop = false;
            this.viewPressedSrcPictureBox.Visible = false;
            // 
            // viewHoverSrcPictureBox
            // 
            this.viewHoverSrcPictureBox.BackColor = System.Drawing.Color.White;
            this.viewHoverSrcPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("viewHoverSrcPictureBox.Image")));
            this.viewHoverSrcPictureBox.Location = new System.Drawing.Point(782, 394);
            this.viewHoverSrcPictureBox.Name = "viewHoverSrcPictureBox";
            this.viewHoverSrcPictureBox.Size = new System.Drawing.Size(19, 18);
            this.viewHoverSrcPictureBox.TabIndex = 71;
            this.viewHoverSrcPictureBox.TabStop = false;
            this.viewHoverSrcPictureBox.Visible = false;
            // 
            // viewSrcPictureBox
            // 
            this.viewSrcPictureBox.BackColor = System.Drawing.Color.White;
            this.viewSrcPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("viewSrcPictureBox.Image")));
            this.viewSrcPictureBox.Location = new System.Drawing.Point(782, 364);
            this.viewSrcPictureBox.Name = "viewSrcPictureBox";
            this.viewSrcPictureBox.Size = new System.Drawing.Size(19, 18);
            this.viewSrcPictureBox.TabIndex = 70;
            this.viewSrcPictureBox.TabStop = false;
            this.viewSrcPictureBox.Visible = false;
            // 
            // buttonImage4
            // 
            this.buttonImage4.BackColor = System.Drawing.Color.White;
            this.buttonImage4.Enabled = false;
            this.buttonImage4.Image = ((System.Drawing.Image)(resources.GetObject("buttonImage4.Image")));
            this.buttonImage4.Location = new System.Drawing.Point(666, 454);
            this.buttonImage4.Name = "buttonImage4";
            this.buttonImage4.Size = new System.Drawing.Size(95, 24);
            this.buttonImage4.TabIndex = 69;
            this.buttonImage4.TabStop = false;
            this.buttonImage4.Visible = false;
            // 
            // buttonImage3
            // 
            this.buttonImage3.BackColor = System.Drawing.Color.White;
            this.buttonImage3.Image = ((System.Drawing.Image)(resources.GetObject("buttonImage3.Image")));
            this.buttonImage3.Location = new System.Drawing.Point(666, 424);
            this.buttonImage3.Name = "buttonImage3";
            this.buttonImage3.Size = new System.Drawing.Size(95, 24);
            this.buttonImage3.TabIndex = 68;
            this.buttonImage3.TabStop = false;
            this.buttonImage3.Visible = false;
            // 
            // buttonImage2
            // 
            this.buttonImage2.BackColor = System.Drawing.Color.White;
            this.buttonImage2.Image = ((System.Drawing.Image)(resources.GetObject("buttonImage2.Image")));
            this.buttonImage2.Location = new System.Drawing.Point(666, 394);
            this.buttonImage2.Name = "buttonImage2";
            this.buttonImage2.Size = new System.Drawing.Size(95, 24);
            this.buttonImage2.TabIndex = 67;
            this.buttonImage2.TabStop = false;
            this.buttonImage2.Visible = false;
            // 
            // buttonImage1
            // 
            this.buttonImage1.BackColor = System.Drawing.Color.White;
            this.buttonImage1.Image = ((System.Drawing.Image)(resources.GetObject("buttonImage1.Image")));
            this.buttonImage1.Location = new System.Drawing.Point(666, 364);
            this.buttonImage1.Name = "buttonImage1";
            this.buttonImage1.Size = new System.Drawing.Size(95, 24);
            this.buttonImage1.TabIndex = 66;
            this.buttonImage1.TabStop = false;
            this.buttonImage1.Visible = false;
            // 
            // BaseForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(421, 232);
            this.Controls.Add(this.minimizePressedSrcPictureBox);
            this.Controls.Add(this.minimizeHoverSrcPictureBox);
            this.Controls.Add(this.minimizeSrcPictureBox);
            this.Controls.Add(this.closePressedSrcPictureBox);
            this.Controls.Add(this.closeHoverSrcPictureBox);
            this.Controls.Add(this.closeSrcPictureBox);
            this.Controls.Add(this.viewPressedSrcPictureBox);
            this.Controls.Add(this.viewHoverSrcPictureBox);
            this.Controls.Add(this.viewSrcPictureBox);
            this.Controls.Add(this.buttonImage4);
            this.Controls.Add(this.buttonImage3);
            this.Controls.Add(this.buttonImage2);
            this.Controls.Add(this.buttonImage1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "BaseForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "BaseForm";
            this.TransparencyKey = System.Drawing.Color.FromArgb(((int)(((byte)(253)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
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
            this.ResumeLayout(false);

        }

        #endregion
    }
}
