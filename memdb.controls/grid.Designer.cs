namespace memdb.controls
{
    partial class grid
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
            this.aMainGrid = new System.Windows.Forms.DataGridView();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.aMainGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // aMainGrid
            // 
            this.aMainGrid.AllowUserToAddRows = false;
            this.aMainGrid.AllowUserToDeleteRows = false;
            this.aMainGrid.AllowUserToResizeRows = false;
            this.aMainGrid.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.aMainGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.aMainGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2});
            this.aMainGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.aMainGrid.Location = new System.Drawing.Point(0, 0);
            this.aMainGrid.Margin = new System.Windows.Forms.Padding(4);
            this.aMainGrid.MultiSelect = false;
            this.aMainGrid.Name = "aMainGrid";
            this.aMainGrid.ReadOnly = true;
            this.aMainGrid.RowHeadersVisible = false;
            this.aMainGrid.RowTemplate.Height = 24;
            this.aMainGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.aMainGrid.Size = new System.Drawing.Size(456, 244);
            this.aMainGrid.TabIndex = 0;
            this.aMainGrid.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.aMainGrid_CellDoubleClick);
            this.aMainGrid.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.aMainGrid_CellPainting);
            this.aMainGrid.SelectionChanged += new System.EventHandler(this.aMainGrid_SelectionChanged);
            this.aMainGrid.KeyDown += new System.Windows.Forms.KeyEventHandler(this.aMainGrid_KeyDown);
            // 
            // Column1
            // 
            this.Column1.HeaderText = "Column1";
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            // 
            // Column2
            // 
            this.Column2.HeaderText = "Column2";
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            // 
            // grid
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.aMainGrid);
            this.Font = new System.Drawing.Font("新細明體", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "grid";
            this.Size = new System.Drawing.Size(456, 244);
            ((System.ComponentModel.ISupportInitialize)(this.aMainGrid)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.DataGridView aMainGrid;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
    }
}
