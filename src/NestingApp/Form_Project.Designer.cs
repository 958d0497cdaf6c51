namespace NestingApp
{
    partial class Form_Project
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
            this.table = new System.Windows.Forms.TableLayoutPanel();
            this.labelSheets = new System.Windows.Forms.Label();
            this.labelParts = new System.Windows.Forms.Label();
            this.listSheets = new System.Windows.Forms.ListBox();
            this.listParts = new System.Windows.Forms.ListBox();
            this.flowButtons = new System.Windows.Forms.FlowLayoutPanel();
            this.buttonAddSheet = new System.Windows.Forms.Button();
            this.buttonAddParts = new System.Windows.Forms.Button();
            this.buttonAddPart = new System.Windows.Forms.Button();
            this.buttonAddFiles = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            this.table.SuspendLayout();
            this.flowButtons.SuspendLayout();
            this.SuspendLayout();
            // table
            this.table.ColumnCount = 2;
            this.table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.table.Controls.Add(this.labelSheets, 0, 0);
            this.table.Controls.Add(this.labelParts, 1, 0);
            this.table.Controls.Add(this.listSheets, 0, 1);
            this.table.Controls.Add(this.listParts, 1, 1);
            this.table.Dock = System.Windows.Forms.DockStyle.Fill;
            this.table.Name = "table";
            this.table.Padding = new System.Windows.Forms.Padding(6);
            this.table.RowCount = 2;
            this.table.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.table.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            // labelSheets
            this.labelSheets.AutoSize = true;
            this.labelSheets.Name = "labelSheets";
            this.labelSheets.Text = "Sheets";
            // labelParts
            this.labelParts.AutoSize = true;
            this.labelParts.Name = "labelParts";
            this.labelParts.Text = "Parts";
            // listSheets
            this.listSheets.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listSheets.HorizontalScrollbar = true;
            this.listSheets.IntegralHeight = false;
            this.listSheets.Name = "listSheets";
            // listParts
            this.listParts.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listParts.HorizontalScrollbar = true;
            this.listParts.IntegralHeight = false;
            this.listParts.Name = "listParts";
            // flowButtons
            this.flowButtons.AutoSize = true;
            this.flowButtons.Controls.Add(this.buttonAddSheet);
            this.flowButtons.Controls.Add(this.buttonAddParts);
            this.flowButtons.Controls.Add(this.buttonAddPart);
            this.flowButtons.Controls.Add(this.buttonAddFiles);
            this.flowButtons.Controls.Add(this.buttonClose);
            this.flowButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.flowButtons.Name = "flowButtons";
            this.flowButtons.Padding = new System.Windows.Forms.Padding(4);
            // buttonAddSheet
            this.buttonAddSheet.Name = "buttonAddSheet";
            this.buttonAddSheet.Size = new System.Drawing.Size(90, 27);
            this.buttonAddSheet.Text = "Add sheet";
            this.buttonAddSheet.Click += new System.EventHandler(this.buttonAddSheet_Click);
            // buttonAddParts
            this.buttonAddParts.Name = "buttonAddParts";
            this.buttonAddParts.Size = new System.Drawing.Size(90, 27);
            this.buttonAddParts.Text = "Add parts";
            this.buttonAddParts.Click += new System.EventHandler(this.buttonAddParts_Click);
            // buttonAddPart
            this.buttonAddPart.Name = "buttonAddPart";
            this.buttonAddPart.Size = new System.Drawing.Size(160, 27);
            this.buttonAddPart.Text = "Add part from entities";
            this.buttonAddPart.Click += new System.EventHandler(this.buttonAddPart_Click);
            // buttonAddFiles
            this.buttonAddFiles.Name = "buttonAddFiles";
            this.buttonAddFiles.Size = new System.Drawing.Size(150, 27);
            this.buttonAddFiles.Text = "Add parts from files";
            this.buttonAddFiles.Click += new System.EventHandler(this.buttonAddFiles_Click);
            // buttonClose
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(80, 27);
            this.buttonClose.Text = "Close";
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // Form_Project
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonClose;
            this.ClientSize = new System.Drawing.Size(620, 400);
            this.Controls.Add(this.table);
            this.Controls.Add(this.flowButtons);
            this.MinimumSize = new System.Drawing.Size(420, 250);
            this.Name = "Form_Project";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Nesting project";
            this.table.ResumeLayout(false);
            this.table.PerformLayout();
            this.flowButtons.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TableLayoutPanel table;
        private System.Windows.Forms.Label labelSheets;
        private System.Windows.Forms.Label labelParts;
        private System.Windows.Forms.ListBox listSheets;
        private System.Windows.Forms.ListBox listParts;
        private System.Windows.Forms.FlowLayoutPanel flowButtons;
        private System.Windows.Forms.Button buttonAddSheet;
        private System.Windows.Forms.Button buttonAddParts;
        private System.Windows.Forms.Button buttonAddPart;
        private System.Windows.Forms.Button buttonAddFiles;
        private System.Windows.Forms.Button buttonClose;
    }
}
