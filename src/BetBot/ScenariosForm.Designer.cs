namespace BetBot
{
    partial class ScenariosForm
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
            this.b_applyScenarios = new System.Windows.Forms.Button();
            this.extrascenarios_grid = new System.Windows.Forms.DataGridView();
            this.ifav = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.GreaterLesser = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.odds = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.delete = new System.Windows.Forms.DataGridViewButtonColumn();
            ((System.ComponentModel.ISupportInitialize)(this.extrascenarios_grid)).BeginInit();
            this.SuspendLayout();
            // 
            // b_applyScenarios
            // 
            this.b_applyScenarios.Location = new System.Drawing.Point(145, 301);
            this.b_applyScenarios.Name = "b_applyScenarios";
            this.b_applyScenarios.Size = new System.Drawing.Size(75, 23);
            this.b_applyScenarios.TabIndex = 0;
            this.b_applyScenarios.Text = "Apply";
            this.b_applyScenarios.UseVisualStyleBackColor = true;
            this.b_applyScenarios.Click += new System.EventHandler(this.b_applyScenarios_Click);
            // 
            // extrascenarios_grid
            // 
            this.extrascenarios_grid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.extrascenarios_grid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ifav,
            this.GreaterLesser,
            this.odds,
            this.delete});
            this.extrascenarios_grid.Location = new System.Drawing.Point(12, 12);
            this.extrascenarios_grid.Name = "extrascenarios_grid";
            this.extrascenarios_grid.Size = new System.Drawing.Size(383, 283);
            this.extrascenarios_grid.TabIndex = 1;
            this.extrascenarios_grid.RowPostPaint += new System.Windows.Forms.DataGridViewRowPostPaintEventHandler(this.extrascenarios_grid_RowPostPaint);
            this.extrascenarios_grid.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.extrascenarios_grid_RowsAdded);
            this.extrascenarios_grid.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.extrascenarios_grid_CellEndEdit);
            this.extrascenarios_grid.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.extrascenarios_grid_RowsRemoved);
            this.extrascenarios_grid.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.extrascenarios_grid_CellContentClick);
            // 
            // ifav
            // 
            this.ifav.HeaderText = "Favourite";
            this.ifav.Name = "ifav";
            // 
            // GreaterLesser
            // 
            this.GreaterLesser.HeaderText = "Greater/Lesser";
            this.GreaterLesser.Items.AddRange(new object[] {
            ">=",
            "<="});
            this.GreaterLesser.Name = "GreaterLesser";
            this.GreaterLesser.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // odds
            // 
            this.odds.HeaderText = "Odds";
            this.odds.Name = "odds";
            // 
            // delete
            // 
            this.delete.HeaderText = "";
            this.delete.Name = "delete";
            this.delete.Width = 40;
            // 
            // ScenariosForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(406, 330);
            this.Controls.Add(this.extrascenarios_grid);
            this.Controls.Add(this.b_applyScenarios);
            this.Name = "ScenariosForm";
            this.Text = "ScenariosForm";
            this.Load += new System.EventHandler(this.ScenariosForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.extrascenarios_grid)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button b_applyScenarios;
        private System.Windows.Forms.DataGridView extrascenarios_grid;
        private System.Windows.Forms.DataGridViewComboBoxColumn ifav;
        private System.Windows.Forms.DataGridViewComboBoxColumn GreaterLesser;
        private System.Windows.Forms.DataGridViewComboBoxColumn odds;
        private System.Windows.Forms.DataGridViewButtonColumn delete;
    }
}
