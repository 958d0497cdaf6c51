/*
 * Dialog that edits how many copies of one detail to nest; qnt changes only on OK.
 */
using System;
using System.Windows.Forms;
using DeepNestLib;

namespace NestingApp
{
    /// <summary>
    /// Asks how many copies of a detail to nest.
    /// </summary>
    public partial class Form_Qnt : Form
    {
        public int qnt;

        public Form_Qnt(int qnt, RawDetail detail)
        {
            InitializeComponent();
            this.qnt = qnt;
            // Clamped to the control's 1 to 100000 range, since NumericUpDown throws when Value is
            // set outside it.
            numericQnt.Value = Math.Max(numericQnt.Minimum, Math.Min(numericQnt.Maximum, qnt));
            if (!string.IsNullOrEmpty(detail.Name))
            {
                labelDetail.Text = "Part: " + detail.Name;
            }
            else
            {
                var b = detail.BoundingBox();
                labelDetail.Text = string.Format("Part: {0:0.##} x {1:0.##}", b.Width, b.Height);
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // On cancel, qnt keeps the value passed in.
            qnt = (int)numericQnt.Value;
            DialogResult = DialogResult.OK;
        }
    }
}
