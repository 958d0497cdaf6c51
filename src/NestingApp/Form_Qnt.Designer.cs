namespace NestingApp
{
    partial class Form_Qnt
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
            this.labelDetail = new System.Windows.Forms.Label();
            this.labelQnt = new System.Windows.Forms.Label();
            this.numericQnt = new System.Windows.Forms.NumericUpDown();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numericQnt)).BeginInit();
            this.SuspendLayout();
            // labelDetail
            this.labelDetail.AutoEllipsis = true;
            this.labelDetail.Location = new System.Drawing.Point(12, 12);
            this.labelDetail.Name = "labelDetail";
            this.labelDetail.Size = new System.Drawing.Size(256, 18);
            this.labelDetail.Text = "Part";
            // labelQnt
            this.labelQnt.AutoSize = true;
            this.labelQnt.Location = new System.Drawing.Point(12, 44);
            this.labelQnt.Name = "labelQnt";
            this.labelQnt.Text = "Quantity:";
            // numericQnt
            this.numericQnt.Location = new System.Drawing.Point(90, 41);
            this.numericQnt.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            this.numericQnt.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericQnt.Name = "numericQnt";
            this.numericQnt.Size = new System.Drawing.Size(100, 20);
            this.numericQnt.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // buttonOK
            this.buttonOK.Location = new System.Drawing.Point(112, 78);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 25);
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // buttonCancel
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(193, 78);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 25);
            this.buttonCancel.Text = "Cancel";
            // Form_Qnt
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(280, 115);
            this.Controls.Add(this.labelDetail);
            this.Controls.Add(this.labelQnt);
            this.Controls.Add(this.numericQnt);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form_Qnt";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Quantity";
            ((System.ComponentModel.ISupportInitialize)(this.numericQnt)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label labelDetail;
        private System.Windows.Forms.Label labelQnt;
        private System.Windows.Forms.NumericUpDown numericQnt;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
    }
}
