/*
 * Keeps the nesting and DXF-import settings in an XML file under the user's application-data
 * folder and copies them between that file and static configuration holders. The constructor fixes
 * the folder and file paths. LoadSettings reads each setting element and writes its value into
 * DxfParser, Background, SvgNest.Config or MyPlugin.Config2. SaveSettings reads the same places
 * back into a new file. Both methods use the same name strings, so a setting added to one must be
 * added to the other to survive a save and reload.
 */
using DeepNestLib;
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Xml.Linq;

namespace NestingApp
{
    /// <summary>
    /// The fields hold plug-in options with their built-in defaults. LoadSettings and SaveSettings
    /// read and write these options through MyPlugin.Config2 rather than through this.
    /// </summary>
    public class Configs2
    {
        /// <summary>
        /// SaveSettings creates this folder if it does not exist.
        /// </summary>
        public string SettingsFolder;
        private string settingsFile;
        public string gsnesting_layer = "GSNesting_Details";
        /// <summary>
        /// Both colors are stored in the file in ColorTranslator's HTML form.
        /// </summary>
        public Color color = Color.LightCoral;
        public Color colorD = Color.LightYellow;
        public bool copyOriginals = true;
        public string ilang = "en";

        public Configs2()
        {
            // Both paths are fixed here per user. A later change to the public SettingsFolder does
            // not move settingsFile, which was computed once from the original folder.
            SettingsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GSNesting");
            settingsFile = Path.Combine(SettingsFolder, "settings.xml");
        }

        public void LoadSettings()
        {
            // With no file yet, every value keeps its current default, and the first SaveSettings
            // creates the file.
            if (!File.Exists(settingsFile))
            {
                return;
            }

            var doc = XDocument.Load(settingsFile);
            // Descendants finds setting elements at any depth, so the root element's name is never
            // checked. Every setting element must carry both a name and a value attribute.
            var settings = doc.Descendants("setting");

            foreach (var setting in settings)
            {
                var name = setting.Attribute("name").Value;
                var value = setting.Attribute("value").Value;

                // Names are matched exactly and case-sensitively, and unknown names are skipped.
                // If a name appears twice, the later element wins, because each case simply
                // assigns.
                switch (name)
                {
                    case "closingThreshold":
                        // SaveSettings writes decimals with ToString() in the current culture, so
                        // they may carry a comma. Replacing it lets the invariant parse accept
                        // either form, e.g. "0,05" becomes "0.05" and parses to 0.05.
                        DxfParser.ClosingThreshold = double.Parse(value.Replace(",", "."), CultureInfo.InvariantCulture);
                        break;

                    case "removeThreshold":
                        DxfParser.RemoveThreshold = double.Parse(value.Replace(",", "."), CultureInfo.InvariantCulture);
                        break;

                    case "internalMode":
                        // bool.Parse accepts "True" or "False" in any case, which matches what
                        // ToString() writes. Any other text throws, which ends the load with the
                        // earlier settings already applied.
                        Background.UseExternalDll = bool.Parse(value);
                        break;

                    case "PlacementTypeEnum":
                        // Only "gravi" and "squ" are recognised. Every other value, including the
                        // "box" that SaveSettings writes, selects BOX.
                        if (value == "gravi")
                            SvgNest.Config.placementType = PlacementTypeEnum.GRAVITY;
                        else if (value == "squ")
                            SvgNest.Config.placementType = PlacementTypeEnum.SQUARE;
                        else
                            SvgNest.Config.placementType = PlacementTypeEnum.BOX;
                        break;

                    case "scale":
                        SvgNest.Config.scale = double.Parse(value.Replace(",", "."), CultureInfo.InvariantCulture);
                        break;

                    case "clipperScale":
                        SvgNest.Config.clipperScale = double.Parse(value.Replace(",", "."), CultureInfo.InvariantCulture);
                        break;

                    case "exploreConcave":
                        SvgNest.Config.exploreConcave = bool.Parse(value);
                        break;

                    case "mutationRate":
                        // Integer settings are parsed with the current culture and get no comma
                        // replacement.
                        SvgNest.Config.mutationRate = int.Parse(value);
                        break;

                    case "populationSize":
                        SvgNest.Config.populationSize = int.Parse(value);
                        break;

                    case "spacing":
                        SvgNest.Config.spacing = float.Parse(value.Replace(",", "."), CultureInfo.InvariantCulture);
                        break;

                    case "sheetSpacing":
                        SvgNest.Config.sheetSpacing = float.Parse(value.Replace(",", "."), CultureInfo.InvariantCulture);
                        break;

                    case "rotations":
                        SvgNest.Config.rotations = int.Parse(value);
                        break;

                    case "curveTolerance":
                        SvgNest.Config.curveTolerance = double.Parse(value.Replace(",", "."), CultureInfo.InvariantCulture);
                        break;

                    case "useHoles":
                        SvgNest.Config.useHoles = bool.Parse(value);
                        break;

                    case "timeRatio":
                        SvgNest.Config.timeRatio = double.Parse(value.Replace(",", "."), CultureInfo.InvariantCulture);
                        break;

                    case "mergeLines":
                        SvgNest.Config.mergeLines = bool.Parse(value);
                        break;

                    case "simplify":
                        SvgNest.Config.simplify = bool.Parse(value);
                        break;

                    case "clipByHull":
                        SvgNest.Config.clipByHull = bool.Parse(value);
                        break;

                    case "clipByRects":
                        SvgNest.Config.clipByRects = bool.Parse(value);
                        break;

                    case "copyOriginals":
                        // These entries go to MyPlugin.Config2's fields, not to the static nesting
                        // configuration.
                        MyPlugin.Config2.copyOriginals = bool.Parse(value);
                        break;
                    case "gsnesting_layer":
                        MyPlugin.Config2.gsnesting_layer = value;
                        break;

                    case "color":
                        // FromHtml accepts both "#RRGGBB" strings and color names, which are the
                        // two forms ToHtml writes.
                        MyPlugin.Config2.color = ColorTranslator.FromHtml(value);
                        break;
                    case "colorD":
                        MyPlugin.Config2.colorD = ColorTranslator.FromHtml(value);
                        break;

                    case "ilang":
                        MyPlugin.Config2.ilang = value;
                        break;
                }
            }
        }

        public void SaveSettings()
        {
            // Every setting is written on every save, in a fixed order. LoadSettings ignores the
            // order because it dispatches on each element's name.
            var doc = new XDocument();
            XElement root = new XElement("root");

            root.Add(new XElement("setting", new XAttribute("name", "closingThreshold"),
                new XAttribute("value", DxfParser.ClosingThreshold.ToString())));

            root.Add(new XElement("setting", new XAttribute("name", "removeThreshold"),
                new XAttribute("value", DxfParser.RemoveThreshold.ToString())));

            root.Add(new XElement("setting", new XAttribute("name", "internalMode"),
                new XAttribute("value", Background.UseExternalDll.ToString())));

            string p;
            // This mirrors the mapping in LoadSettings. An enum value matching none of the three
            // branches is written as an empty value, which loads back as BOX.
            if (SvgNest.Config.placementType == PlacementTypeEnum.GRAVITY) p = "gravi";
            else if (SvgNest.Config.placementType == PlacementTypeEnum.BOX) p = "box";
            else if (SvgNest.Config.placementType == PlacementTypeEnum.SQUARE) p = "squ";
            else p = "";
            root.Add(new XElement("setting", new XAttribute("name", "PlacementTypeEnum"),
                new XAttribute("value", p)));

            root.Add(new XElement("setting", new XAttribute("name", "scale"),
                new XAttribute("value", SvgNest.Config.scale.ToString())));

            root.Add(new XElement("setting", new XAttribute("name", "clipperScale"),
                new XAttribute("value", SvgNest.Config.clipperScale.ToString())));

            root.Add(new XElement("setting", new XAttribute("name", "exploreConcave"),
                new XAttribute("value", SvgNest.Config.exploreConcave.ToString())));

            root.Add(new XElement("setting", new XAttribute("name", "mutationRate"),
                new XAttribute("value", SvgNest.Config.mutationRate.ToString())));

            root.Add(new XElement("setting", new XAttribute("name", "populationSize"),
                new XAttribute("value", SvgNest.Config.populationSize.ToString())));

            root.Add(new XElement("setting", new XAttribute("name", "spacing"),
                new XAttribute("value", SvgNest.Config.spacing.ToString())));

            root.Add(new XElement("setting", new XAttribute("name", "sheetSpacing"),
                new XAttribute("value", SvgNest.Config.sheetSpacing.ToString())));

            root.Add(new XElement("setting", new XAttribute("name", "rotations"),
                new XAttribute("value", SvgNest.Config.rotations.ToString())));

            root.Add(new XElement("setting", new XAttribute("name", "curveTolerance"),
                new XAttribute("value", SvgNest.Config.curveTolerance.ToString())));

            root.Add(new XElement("setting", new XAttribute("name", "useHoles"),
                new XAttribute("value", SvgNest.Config.useHoles.ToString())));

            root.Add(new XElement("setting", new XAttribute("name", "timeRatio"),
                new XAttribute("value", SvgNest.Config.timeRatio.ToString())));

            root.Add(new XElement("setting", new XAttribute("name", "mergeLines"),
                new XAttribute("value", SvgNest.Config.mergeLines.ToString())));

            root.Add(new XElement("setting", new XAttribute("name", "simplify"),
                new XAttribute("value", SvgNest.Config.simplify.ToString())));

            root.Add(new XElement("setting", new XAttribute("name", "clipByHull"),
                new XAttribute("value", SvgNest.Config.clipByHull.ToString())));

            root.Add(new XElement("setting", new XAttribute("name", "clipByRects"),
                new XAttribute("value", SvgNest.Config.clipByRects.ToString())));

            root.Add(new XElement("setting", new XAttribute("name", "copyOriginals"),
                new XAttribute("value", MyPlugin.Config2.copyOriginals.ToString())));

            root.Add(new XElement("setting", new XAttribute("name", "gsnesting_layer"),
                new XAttribute("value", MyPlugin.Config2.gsnesting_layer)));

            // ToHtml writes only the red, green and blue parts or a color name, so a translucent
            // color loads back opaque.
            root.Add(new XElement("setting", new XAttribute("name", "color"),
                new XAttribute("value", ColorTranslator.ToHtml(MyPlugin.Config2.color))));
            root.Add(new XElement("setting", new XAttribute("name", "colorD"),
                new XAttribute("value", ColorTranslator.ToHtml(MyPlugin.Config2.colorD))));

            root.Add(new XElement("setting", new XAttribute("name", "ilang"),
                new XAttribute("value", MyPlugin.Config2.ilang)));

            doc.Add(root);

            // The folder is created only when it is missing. Save then overwrites any existing
            // settings file.
            if (!Directory.Exists(SettingsFolder))
            {
                Directory.CreateDirectory(SettingsFolder);
            }
            doc.Save(settingsFile);
        }
    }
}
