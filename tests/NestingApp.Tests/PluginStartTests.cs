/*
 * Checks what loading the plugin assembly does with settings.xml, how XXX saves settings, and how
 * the menu commands copy, unload and load menu files. The tests change the static SvgNest.Config
 * and MyPlugin.Config2, and KeepsSettings saves these before each test and loads them back
 * afterwards. A Session with an empty script only loads the assembly, which is enough to apply the
 * settings file.
 */
using System.Drawing;
using System.IO;
using DeepNestLib;
using Xunit;
using Application = Gssoft.Gscad.ApplicationServices.Core.Application;

namespace NestingApp.Tests
{
    public class PluginStartTests : KeepsSettings
    {
        [Fact]
        public void Load_applies_the_users_settings_xml()
        {
            // Arguments come in name and value pairs; the colour is given in hex.
            WriteSettings("spacing", "7.5", "rotations", "8", "gsnesting_layer", "Nest_Out", "color", "#00FF00");
            new Session().Run();

            Assert.Equal(7.5, SvgNest.Config.spacing);
            Assert.Equal(8, SvgNest.Config.rotations);
            Assert.Equal("Nest_Out", MyPlugin.Config2.gsnesting_layer);
            Assert.Equal(Color.FromArgb(0, 255, 0).ToArgb(), MyPlugin.Config2.color.ToArgb());
        }

        [Fact]
        public void A_malformed_value_stops_loading_after_the_entries_before_it()
        {
            var layer = MyPlugin.Config2.gsnesting_layer;
            // "many" cannot be parsed as the rotation count. The spacing before it must still be
            // applied, and the layer after it must be left as it was.
            WriteSettings("spacing", "3", "rotations", "many", "gsnesting_layer", "Late");
            var output = new Session().Run();

            Assert.Contains("FormatException", output);
            Assert.Equal(3, SvgNest.Config.spacing);
            Assert.Equal(layer, MyPlugin.Config2.gsnesting_layer);
        }

        [Fact]
        public void XXX_saves_the_settings_that_load_back()
        {
            MyPlugin.Config2.gsnesting_layer = "Saved_Layer";
            SvgNest.Config.rotations = 6;
            SvgNest.Config.simplify = true;
            new Session("XXX").Run();
            // Changing the values after saving proves that LoadSettings reads them from the file
            // and not from memory.
            MyPlugin.Config2.gsnesting_layer = "Other";
            SvgNest.Config.rotations = 1;
            SvgNest.Config.simplify = false;

            new Configs2().LoadSettings();
            Assert.Equal("Saved_Layer", MyPlugin.Config2.gsnesting_layer);
            Assert.Equal(6, SvgNest.Config.rotations);
            Assert.True(SvgNest.Config.simplify);
        }

        [Fact]
        public void GSNESTINGMENU_copies_missing_menus_and_loads_the_one_of_the_language()
        {
            // The English menu already holds user content and the Polish one is missing: the first
            // must be kept, and the second must be copied from the module's ".cuix.0" file.
            Directory.CreateDirectory(MyPlugin.SettingsFolder);
            var en = Path.Combine(MyPlugin.SettingsFolder, "gstarGSNesting.cuix");
            var pol = Path.Combine(MyPlugin.SettingsFolder, "gstarGSNesting pol.cuix");
            File.WriteAllText(en, "the user's own");
            File.Delete(pol);

            var output = new Session("GSNESTINGMENU").Run();
            Assert.Equal("the user's own", File.ReadAllText(en));
            Assert.Equal(File.ReadAllBytes(Path.Combine(MyPlugin._modulepath, "gstarGSNesting pol.cuix.0")), File.ReadAllBytes(pol));
            Assert.Equal(0, System.Convert.ToInt32(Application.GetSystemVariable("CMDECHO")));
            Assert.Contains("(command \"_.MENUUNLOAD\" \"GSNesting\")", output);
            Assert.Contains("(command \"_.MENULOAD\" \"" + en + "\")", output);

            // Setting the language to pl-PL must switch MENULOAD to the Polish file.
            MyPlugin.Config2.ilang = "pl-PL";
            output = new Session("GSNESTINGMENU").Run();
            Assert.Contains("(command \"_.MENULOAD\" \"" + pol + "\")", output);
        }

        [Fact]
        public void MNU0_sends_the_menu_unload()
        {
            var output = new Session("MNU0").Run();
            Assert.Contains("Command queued: (command \"_.MENUUNLOAD\" \"GSNesting\")", output);
        }
    }
}
