/*
 * Lists the context's sheets and parts in two list boxes and reports the chosen action through
 * ReturnValue1 when a button closes the form. addSheets and addParts only append entries beyond
 * those already listed, so they can be called again after items are added to the context without
 * duplicating rows; the constructor fills both lists from the start.
 */
using System;
using System.Windows.Forms;

namespace NestingApp
{
    /// <summary>
    /// Lists the project's sheets and parts. ReturnValue1: 1 = add a sheet, 2 = add parts,
    /// 3 = add one part from entities, 4 = add parts from files, 0 = close.
    /// </summary>
    public partial class Form_Project : Form
    {
        public int ReturnValue1;
        private NestingContext2 context;

        public Form_Project(ref NestingContext2 context)
        {
            InitializeComponent();
            this.context = context;
            addSheets(0);
            addParts(0);
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // Reset on every showing so a close by the title-bar button reports 0.
            if (Visible)
                ReturnValue1 = 0;
        }

        public void addSheets(int from)
        {
            // Starting at the larger of from and the current count means that with 3 rows listed
            // and from = 0, the loop begins at index 3. Unnamed sheets are labelled by 1-based
            // position, and sizes show up to two decimals.
            for (int i = Math.Max(from, listSheets.Items.Count); i < context.sh_items.Count; i++)
            {
                var s = context.sh_items[i].item;
                listSheets.Items.Add(string.Format("{0}: {1:0.##} x {2:0.##}",
                    string.IsNullOrEmpty(s.Name) ? "Sheet " + (i + 1) : s.Name, s.Width, s.Height));
            }
        }

        public void addParts(int from)
        {
            for (int i = Math.Max(from, listParts.Items.Count); i < context.part_items.Count; i++)
            {
                var p = context.part_items[i];
                listParts.Items.Add(string.Format("{0}: {1:0.##} x {2:0.##}, qty {3}",
                    string.IsNullOrEmpty(p.item.Name) ? "Part " + (i + 1) : p.item.Name,
                    p.item.WidthCalculated, p.item.HeightCalculated, p.qnt));
            }
        }

        private void Finish(int value)
        {
            ReturnValue1 = value;
            Close();
        }

        private void buttonAddSheet_Click(object sender, EventArgs e) => Finish(1);

        private void buttonAddParts_Click(object sender, EventArgs e) => Finish(2);

        private void buttonAddPart_Click(object sender, EventArgs e) => Finish(3);

        private void buttonAddFiles_Click(object sender, EventArgs e) => Finish(4);

        private void buttonClose_Click(object sender, EventArgs e) => Finish(0);
    }
}
