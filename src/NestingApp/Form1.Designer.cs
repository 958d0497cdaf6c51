namespace NestingApp
{
    partial class Form1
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
            this.panelDraw = new NestingApp.DrawPanel();
            this.flowButtons = new System.Windows.Forms.FlowLayoutPanel();
            this.buttonStart = new System.Windows.Forms.Button();
            this.buttonApply = new System.Windows.Forms.Button();
            this.buttonClearLayer = new System.Windows.Forms.Button();
            this.buttonEraseDrawn = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            this.labelStatus = new System.Windows.Forms.Label();
            this.timerNest = new System.Windows.Forms.Timer(this.components);
            this.flowButtons.SuspendLayout();
            this.SuspendLayout();
            // panelDraw
            this.panelDraw.BackColor = System.Drawing.Color.White;
            this.panelDraw.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelDraw.Name = "panelDraw";
            this.panelDraw.Paint += new System.Windows.Forms.PaintEventHandler(this.panelDraw_Paint);
            // flowButtons
            this.flowButtons.AutoSize = true;
            this.flowButtons.Controls.Add(this.buttonStart);
            this.flowButtons.Controls.Add(this.buttonApply);
            this.flowButtons.Controls.Add(this.buttonClearLayer);
            this.flowButtons.Controls.Add(this.buttonEraseDrawn);
            this.flowButtons.Controls.Add(this.buttonClose);
            this.flowButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.flowButtons.Name = "flowButtons";
            this.flowButtons.Padding = new System.Windows.Forms.Padding(4);
            // buttonStart
            this.buttonStart.Name = "buttonStart";
            this.buttonStart.Size = new System.Drawing.Size(100, 27);
            this.buttonStart.Text = "Start";
            this.buttonStart.Click += new System.EventHandler(this.buttonStart_Click);
            // buttonApply
            this.buttonApply.Name = "buttonApply";
            this.buttonApply.Size = new System.Drawing.Size(100, 27);
            this.buttonApply.Text = "Apply";
            this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
            // buttonClearLayer
            this.buttonClearLayer.Name = "buttonClearLayer";
            this.buttonClearLayer.Size = new System.Drawing.Size(100, 27);
            this.buttonClearLayer.Text = "Clear layer";
            this.buttonClearLayer.Click += new System.EventHandler(this.buttonClearLayer_Click);
            // buttonEraseDrawn
            this.buttonEraseDrawn.Name = "buttonEraseDrawn";
            this.buttonEraseDrawn.Size = new System.Drawing.Size(100, 27);
            this.buttonEraseDrawn.Text = "Erase drawn";
            this.buttonEraseDrawn.Click += new System.EventHandler(this.buttonEraseDrawn_Click);
            // buttonClose
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(100, 27);
            this.buttonClose.Text = "Close";
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // labelStatus
            this.labelStatus.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Padding = new System.Windows.Forms.Padding(6, 0, 0, 0);
            this.labelStatus.Size = new System.Drawing.Size(884, 24);
            this.labelStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // timerNest
            this.timerNest.Interval = 100;
            this.timerNest.Tick += new System.EventHandler(this.timerNest_Tick);
            // Form1
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(884, 561);
            this.Controls.Add(this.panelDraw);
            this.Controls.Add(this.flowButtons);
            this.Controls.Add(this.labelStatus);
            this.MinimumSize = new System.Drawing.Size(560, 300);
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Nesting";
            this.flowButtons.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private NestingApp.DrawPanel panelDraw;
        private System.Windows.Forms.FlowLayoutPanel flowButtons;
        private System.Windows.Forms.Button buttonStart;
        private System.Windows.Forms.Button buttonApply;
        private System.Windows.Forms.Button buttonClearLayer;
        private System.Windows.Forms.Button buttonEraseDrawn;
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.Label labelStatus;
        private System.Windows.Forms.Timer timerNest;
    }
}
