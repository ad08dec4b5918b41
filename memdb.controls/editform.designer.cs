using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace memdb.controls
{
    partial class editform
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(editform));
            this.aButtonPanel = new System.Windows.Forms.Panel();
            this.aExtraPanel = new System.Windows.Forms.Panel();
            this.aWhiteImageCollection = new System.Windows.Forms.ImageList(this.components);
            this.aRedImageCollection = new System.Windows.Forms.ImageList(this.components);
            this.aControlPanel = new System.Windows.Forms.Panel();
            this.aSearchPanel = new System.Windows.Forms.Panel();
            this.aFooterPanel = new System.Windows.Forms.Panel();
            this.aButtonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // aButtonPanel
            // 
            this.aButtonPanel.Controls.Add(this.aExtraPanel);
            this.aButtonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.aButtonPanel.Location = new System.Drawing.Point(0, 259);
            this.aButtonPanel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.aButtonPanel.Name = "aButtonPanel";
            this.aButtonPanel.Size = new System.Drawing.Size(571, 70);
            this.aButtonPanel.TabIndex = 0;
            // 
            // aExtraPanel
            // 
            this.aExtraPanel.Location = new System.Drawing.Point(398, 5);
            this.aExtraPanel.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.aExtraPanel.Name = "aExtraPanel";
            this.aExtraPanel.Size = new System.Drawing.Size(152, 51);
            this.aExtraPanel.TabIndex = 0;
            this.aExtraPanel.Visible = false;
            // 
            // aWhiteImageCollection
            // 
            this.aWhiteImageCollection.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("aWhiteImageCollection.ImageStream")));
            this.aWhiteImageCollection.TransparentColor = System.Drawing.Color.White;
            this.aWhiteImageCollection.Images.SetKeyName(0, "cancel");
            this.aWhiteImageCollection.Images.SetKeyName(1, "cycle");
            this.aWhiteImageCollection.Images.SetKeyName(2, "help");
            this.aWhiteImageCollection.Images.SetKeyName(3, "tool");
            this.aWhiteImageCollection.Images.SetKeyName(4, "light");
            // 
            // aRedImageCollection
            // 
            this.aRedImageCollection.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("aRedImageCollection.ImageStream")));
            this.aRedImageCollection.TransparentColor = System.Drawing.Color.Red;
            this.aRedImageCollection.Images.SetKeyName(0, "design");
            this.aRedImageCollection.Images.SetKeyName(1, "master");
            this.aRedImageCollection.Images.SetKeyName(2, "card");
            this.aRedImageCollection.Images.SetKeyName(3, "money");
            this.aRedImageCollection.Images.SetKeyName(4, "setup");
            this.aRedImageCollection.Images.SetKeyName(5, "key");
            this.aRedImageCollection.Images.SetKeyName(6, "save");
            this.aRedImageCollection.Images.SetKeyName(7, "edit");
            this.aRedImageCollection.Images.SetKeyName(8, "print");
            this.aRedImageCollection.Images.SetKeyName(9, "delete");
            this.aRedImageCollection.Images.SetKeyName(10, "add");
            this.aRedImageCollection.Images.SetKeyName(11, "lock");
            // 
            // aControlPanel
            // 
            this.aControlPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.aControlPanel.Location = new System.Drawing.Point(0, 0);
            this.aControlPanel.Margin = new System.Windows.Forms.Padding(2);
            this.aControlPanel.Name = "aControlPanel";
            this.aControlPanel.Size = new System.Drawing.Size(571, 184);
            this.aControlPanel.TabIndex = 1;
            // 
            // aSearchPanel
            // 
            this.aSearchPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.aSearchPanel.Location = new System.Drawing.Point(0, 184);
            this.aSearchPanel.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.aSearchPanel.Name = "aSearchPanel";
            this.aSearchPanel.Size = new System.Drawing.Size(571, 75);
            this.aSearchPanel.TabIndex = 0;
            // 
            // aFooterPanel
            // 
            this.aFooterPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.aFooterPanel.Location = new System.Drawing.Point(0, 329);
            this.aFooterPanel.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.aFooterPanel.Name = "aFooterPanel";
            this.aFooterPanel.Size = new System.Drawing.Size(571, 75);
            this.aFooterPanel.TabIndex = 2;
            this.aFooterPanel.Visible = false;
            // 
            // editform
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(571, 404);
            this.Controls.Add(this.aControlPanel);
            this.Controls.Add(this.aSearchPanel);
            this.Controls.Add(this.aButtonPanel);
            this.Controls.Add(this.aFooterPanel);
            this.Font = new System.Drawing.Font("Microsoft JhengHei UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Name = "editform";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "editform";
            this.Shown += new System.EventHandler(this.editform_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.editform_KeyDown);
            this.aButtonPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private Panel aButtonPanel;
        private ImageList aWhiteImageCollection;
        private ImageList aRedImageCollection;
        private Panel aControlPanel;
        private Panel aExtraPanel;
        private Panel aSearchPanel;
        private Panel aFooterPanel;
    }
}
