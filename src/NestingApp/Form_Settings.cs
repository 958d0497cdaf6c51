/*
 * Builds a two-column table of labelled editors at run time, one row per setting, each seeded from
 * the current static value in DxfParser, Background, SvgNest.Config or MyPlugin.Config2. The
 * constructor calls small helpers that each append one row through Row, so rows appear in the
 * order of the calls. The created controls are kept in fields and read back only in
 * buttonOK_Click, which writes each value to the same static it was read from and then saves.
 * Closing the form without OK writes nothing back, because only buttonOK_Click assigns the
 * statics.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DeepNestLib;

namespace NestingApp
{
    /// <summary>
    /// Edits the settings that Configs2 saves; OK applies and saves them.
    /// </summary>
    public partial class Form_Settings : Form
    {
        private NumericUpDown closingThreshold, removeThreshold, scale, clipperScale, mutationRate, populationSize,
            spacing, sheetSpacing, rotations, curveTolerance, timeRatio;
        private CheckBox internalMode, exploreConcave, useHoles, mergeLines, clipByHull, clipByRects, copyOriginals;
        private ComboBox placementType, ilang;
        private TextBox gsnesting_layer;
        private Button color, colorD;

        public Form_Settings()
        {
            InitializeComponent();
            // Rows are added with layout suspended so the table is not laid out again after each
            // control; the ResumeLayout at the end of the constructor must stay paired with this
            // call.
            table.SuspendLayout();
            closingThreshold = Num("closingThreshold", "Closing threshold", DxfParser.ClosingThreshold, 4);
            removeThreshold = Num("removeThreshold", "Remove threshold", DxfParser.RemoveThreshold, 4);
            // The box named internalMode is bound straight to Background.UseExternalDll, so
            // checked means true.
            internalMode = Check("internalMode", "Use external DLL", Background.UseExternalDll);
            // The enum values are boxed into the item list so SelectedItem can match the current
            // placementType by value, and buttonOK_Click can read it back with a type pattern.
            placementType = Combo("placementType", "Placement type",
                Enum.GetValues(typeof(PlacementTypeEnum)).Cast<object>().ToArray(), SvgNest.Config.placementType);
            scale = Num("scale", "Scale", SvgNest.Config.scale, 2);
            clipperScale = Num("clipperScale", "Clipper scale", SvgNest.Config.clipperScale, 0);
            exploreConcave = Check("exploreConcave", "Explore concave", SvgNest.Config.exploreConcave);
            mutationRate = Num("mutationRate", "Mutation rate", SvgNest.Config.mutationRate, 0);
            // Population size and rotations take a minimum of 1 instead of 0, so the dialog cannot
            // store zero for them; a stored 0 is shown and saved back as 1.
            populationSize = Num("populationSize", "Population size", SvgNest.Config.populationSize, 0, 1);
            spacing = Num("spacing", "Spacing", SvgNest.Config.spacing, 3);
            sheetSpacing = Num("sheetSpacing", "Sheet spacing", SvgNest.Config.sheetSpacing, 3);
            rotations = Num("rotations", "Rotations", SvgNest.Config.rotations, 0, 1);
            curveTolerance = Num("curveTolerance", "Curve tolerance", SvgNest.Config.curveTolerance, 4);
            useHoles = Check("useHoles", "Use holes", SvgNest.Config.useHoles);
            timeRatio = Num("timeRatio", "Time ratio", SvgNest.Config.timeRatio, 3);
            mergeLines = Check("mergeLines", "Merge lines", SvgNest.Config.mergeLines);
            clipByHull = Check("clipByHull", "Clip by hull", SvgNest.Config.clipByHull);
            clipByRects = Check("clipByRects", "Clip by rectangles", SvgNest.Config.clipByRects);
            copyOriginals = Check("copyOriginals", "Copy original entities", MyPlugin.Config2.copyOriginals);
            gsnesting_layer = Row("gsnesting_layer", "Result layer", new TextBox { Text = MyPlugin.Config2.gsnesting_layer });
            color = ColorButton("color", "Sheet colour", MyPlugin.Config2.color);
            colorD = ColorButton("colorD", "Part colour", MyPlugin.Config2.colorD);
            ilang = Combo("ilang", "Language", new object[] { "en", "pl-PL" }, MyPlugin.Config2.ilang);
            // An empty last row takes the spare height, so the rows above keep their size.
            table.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            table.RowCount++;
            table.ResumeLayout();
        }

        /// <summary>
        /// Uses the table's current RowCount as the new row's index and then raises it, so each
        /// call lands below the last: the label goes in column 0 and the control in column 1. The
        /// control is returned with its own type so the caller can keep it in a typed field.
        /// </summary>
        private T Row<T>(string name, string text, T control) where T : Control
        {
            control.Name = name;
            control.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            table.Controls.Add(new Label { Text = text, AutoSize = true, Anchor = AnchorStyles.Left }, 0, table.RowCount);
            table.Controls.Add(control, 1, table.RowCount);
            table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            table.RowCount++;
            return control;
        }

        private NumericUpDown Num(string name, string text, double value, int decimals, double min = 0)
        {
            // The upper limit of every numeric box is 1e9.
            const double max = 1e9;
            // The value is clamped into [min, 1e9] before it is assigned, because NumericUpDown
            // throws when Value is outside Minimum..Maximum. For example, a stored rotations of 0
            // with min 1 shows as 1, and 2e9 shows as 1e9. Whole-number boxes step by 1 and the
            // others by 0.1.
            return Row(name, text, new NumericUpDown
            {
                DecimalPlaces = decimals,
                Increment = decimals == 0 ? 1m : 0.1m,
                Minimum = (decimal)min,
                Maximum = (decimal)max,
                Value = (decimal)Math.Max(min, Math.Min(max, value))
            });
        }

        private CheckBox Check(string name, string text, bool value)
        {
            return Row(name, text, new CheckBox { Checked = value });
        }

        private ComboBox Combo(string name, string text, object[] items, object value)
        {
            var box = Row(name, text, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
            box.Items.AddRange(items);
            // A value that is not in the list, such as a language code other than the two offered,
            // is appended so it can still be selected. A null value is not added, and the box then
            // starts with nothing selected.
            if (value != null && !box.Items.Contains(value))
                box.Items.Add(value);
            box.SelectedItem = value;
            return box;
        }

        private Button ColorButton(string name, string text, Color value)
        {
            // UseVisualStyleBackColor is turned off so the chosen colour is actually drawn as the
            // button's background; the text shows the same colour in HTML form.
            var button = Row(name, text, new Button { BackColor = value, Text = ColorTranslator.ToHtml(value), UseVisualStyleBackColor = false });
            button.Click += (s, e) =>
            {
                // The dialog opens on the button's current colour. Cancelling leaves the button,
                // and therefore the value read by buttonOK_Click, unchanged.
                colorDialog.Color = button.BackColor;
                if (colorDialog.ShowDialog(this) == DialogResult.OK)
                {
                    button.BackColor = colorDialog.Color;
                    button.Text = ColorTranslator.ToHtml(colorDialog.Color);
                }
            };
            return button;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            DxfParser.ClosingThreshold = (double)closingThreshold.Value;
            DxfParser.RemoveThreshold = (double)removeThreshold.Value;
            Background.UseExternalDll = internalMode.Checked;
            // With nothing selected the pattern fails and the previous placement type is kept.
            if (placementType.SelectedItem is PlacementTypeEnum type)
                SvgNest.Config.placementType = type;
            SvgNest.Config.scale = (double)scale.Value;
            SvgNest.Config.clipperScale = (double)clipperScale.Value;
            SvgNest.Config.exploreConcave = exploreConcave.Checked;
            // The integer settings come from boxes with no decimal places, so the cast to int
            // loses nothing.
            SvgNest.Config.mutationRate = (int)mutationRate.Value;
            SvgNest.Config.populationSize = (int)populationSize.Value;
            SvgNest.Config.spacing = (double)spacing.Value;
            SvgNest.Config.sheetSpacing = (double)sheetSpacing.Value;
            SvgNest.Config.rotations = (int)rotations.Value;
            SvgNest.Config.curveTolerance = (double)curveTolerance.Value;
            SvgNest.Config.useHoles = useHoles.Checked;
            SvgNest.Config.timeRatio = (double)timeRatio.Value;
            SvgNest.Config.mergeLines = mergeLines.Checked;
            SvgNest.Config.clipByHull = clipByHull.Checked;
            SvgNest.Config.clipByRects = clipByRects.Checked;
            MyPlugin.Config2.copyOriginals = copyOriginals.Checked;
            MyPlugin.Config2.gsnesting_layer = gsnesting_layer.Text;
            MyPlugin.Config2.color = color.BackColor;
            MyPlugin.Config2.colorD = colorD.BackColor;
            // For a drop-down list, Text is the selected item's text, or empty when nothing is
            // selected.
            MyPlugin.Config2.ilang = ilang.Text;
            // Saving comes after every assignment above.
            MyPlugin.Config2.SaveSettings();
            // Setting DialogResult closes a modal form and reports OK to the caller.
            DialogResult = DialogResult.OK;
        }
    }
}
