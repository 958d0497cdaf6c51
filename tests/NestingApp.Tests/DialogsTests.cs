/*
 * Drives the plug-in's nesting commands through their dialogs and checks the parts, sheets and
 * settings they leave behind. Each function passed to Run gets the next form the session shows, in
 * order. It sets controls found by name through Ui.Find and answers the form with Ui.Click on a
 * named button. The assertions then read the session's nesting context, the static SvgNest and
 * MyPlugin configurations and the settings file.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using DeepNestLib;
using Xunit;

namespace NestingApp.Tests
{
    public class DialogsTests : KeepsSettings
    {
        [Fact]
        public void GSNestingAdd1N_adds_the_quantity_given_and_offers_it_next_time()
        {
            // PLINE C draws the rectangle at handle 6, and both GSNestingAdd1N runs select it. The
            // first dialog is set to 5; the second only reads the quantity it opens with.
            var s = new Session("PLINE C 0,0 200,0 200,100 0,100", "GSNestingAdd1N", "6", "GSNestingAdd1N", "6");
            decimal offered = 0;
            s.Run(f =>
            {
                Ui.Find<NumericUpDown>(f, "numericQnt").Value = 5;
                return Ui.Click("buttonOK")(f);
            }, f =>
            {
                offered = Ui.Find<NumericUpDown>(f, "numericQnt").Value;
                return Ui.Click("buttonOK")(f);
            });

            Assert.Equal(5, offered);
            Assert.Equal(new[] { 5, 5 }, s.Context.part_items.Select(p => p.qnt));
        }

        [Fact]
        public void Cancel_in_the_quantity_dialog_adds_nothing()
        {
            var s = new Session("CIRCLE 0,0 50", "GSNestingAdd1N", "6");
            s.Run(f =>
            {
                // The changed quantity is dropped because the dialog is left through Cancel.
                Ui.Find<NumericUpDown>(f, "numericQnt").Value = 9;
                return Ui.Click("buttonCancel")(f);
            });

            Assert.Empty(s.Context.part_items);
        }

        [Fact]
        public void GSNestingProject_runs_the_picks_of_its_buttons_and_lists_what_they_added()
        {
            // Handle 6 is the 1000 by 500 sheet outline, 7 and 8 are the circles, and 9, A, B and
            // C (read as hex) are the four lines of a 20 by 10 rectangle.
            var s = new Session("PLINE C 0,0 1000,0 1000,500 0,500", "CIRCLE 0,0 10", "CIRCLE 50,0 10",
                "LINE 0,0 20,0", "LINE 20,0 20,10", "LINE 20,10 0,10", "LINE 0,10 0,0",
                "GSNestingProject", "6", "7 8", "9 A B C");
            Func<int, int, string, Func<Form, bool>> then = (sheets, parts, button) => f =>
            {
                Assert.Equal(sheets, Ui.Find<ListBox>(f, "listSheets").Items.Count);
                Assert.Equal(parts, Ui.Find<ListBox>(f, "listParts").Items.Count);
                return Ui.Click(button)(f);
            };
            // The listed counts 0/0, 1/0, 1/2 and 1/3 show three things: Add Sheet adds the one
            // sheet picked, Add Parts makes each picked circle its own part, and Add Part turns
            // the four picked lines into a single part.
            s.Run(then(0, 0, "buttonAddSheet"), then(1, 0, "buttonAddParts"), then(1, 2, "buttonAddPart"),
                then(1, 3, "buttonClose"));

            Assert.Single(s.Context.sh_items);
            Assert.Equal(new[] { 1, 1, 4 }, s.Context.part_items.Select(p => p.objectIds.Count));
        }

        [Fact]
        public void A_pick_cancelled_from_the_project_window_brings_it_back_unchanged()
        {
            // The empty answer cancels the pick started by Add Parts. The later GSNestingAdd with
            // handle 6 adds one part, so a single part item in total shows the cancelled pick
            // added none.
            var s = new Session("CIRCLE 0,0 10", "GSNestingProject", "", "GSNestingAdd", "6");
            s.Run(Ui.Click("buttonAddParts"), f =>
            {
                Assert.Empty(Ui.Find<ListBox>(f, "listParts").Items);
                return Ui.Click("buttonClose")(f);
            });

            Assert.Single(s.Context.part_items);
        }

        [Fact]
        public void GSNestingConfig_OK_applies_and_saves_the_settings()
        {
            var s = new Session("GSNestingConfig");
            s.Run(f =>
            {
                Ui.Find<NumericUpDown>(f, "spacing").Value = 12.5m;
                Ui.Find<NumericUpDown>(f, "rotations").Value = 8;
                Ui.Find<CheckBox>(f, "copyOriginals").Checked = false;
                Ui.Find<TextBox>(f, "gsnesting_layer").Text = "Nest_Out";
                return Ui.Click("buttonOK")(f);
            });

            Assert.Equal(12.5, SvgNest.Config.spacing);
            Assert.False(MyPlugin.Config2.copyOriginals);
            var saved = XDocument.Load(Session.SettingsFile).Descendants("setting")
                .ToDictionary(e => (string)e.Attribute("name"), e => (string)e.Attribute("value"));
            // Commas become points, so the check passes whichever decimal separator the value was
            // saved with.
            Assert.Equal("12.5", saved["spacing"].Replace(",", "."));
            Assert.Equal("8", saved["rotations"]);
            Assert.Equal("False", saved["copyOriginals"]);
            Assert.Equal("Nest_Out", saved["gsnesting_layer"]);
        }

        [Fact]
        public void GSNestingConfig_Cancel_keeps_the_settings()
        {
            // Captured before the session so the test can show the cancelled dialog leaves it as
            // it was.
            var spacing = SvgNest.Config.spacing;
            var s = new Session("GSNestingConfig");
            s.Run(f =>
            {
                Ui.Find<NumericUpDown>(f, "spacing").Value = 99;
                Ui.Find<TextBox>(f, "gsnesting_layer").Text = "Changed";
                return Ui.Click("buttonCancel")(f);
            });

            Assert.Equal(spacing, SvgNest.Config.spacing);
            Assert.NotEqual("Changed", MyPlugin.Config2.gsnesting_layer);
            // Besides the in-memory values, the cancelled dialog must leave no settings file
            // behind.
            Assert.False(File.Exists(Session.SettingsFile));
        }

        [Fact]
        public void GSNestingAbout_shows_the_name_and_version()
        {
            string text = null;
            new Session("GSNestingAbout").Run(f =>
            {
                // Only the form's direct child controls are joined, so the name and the version
                // must each appear on one of those, not on a nested control.
                text = string.Join(" ", f.Controls.OfType<Control>().Select(c => c.Text));
                return Ui.Click("buttonOK")(f);
            });

            Assert.Contains("NestingApp", text);
            Assert.Contains(typeof(MyPlugin).Assembly.GetName().Version.ToString(), text);
        }
    }
}
