using System.Drawing;
using System.IO;
using System.Reflection;
using Gssoft.Gscad.Runtime;
using NestingApp;

/// <summary>
/// The class the CAD creates when it loads NestingApp.dll. Initialize applies the user's
/// settings.xml.
/// </summary>
public class MyPlugin : IExtensionApplication
{
    /// <summary>
    /// The folder of NestingApp.dll, where the menu files ship.
    /// </summary>
    public static string _modulepath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

    /// <summary>
    /// The user's settings folder, where GSNESTINGMENU copies the menu files.
    /// </summary>
    public static string SettingsFolder = new Configs2().SettingsFolder;

    public void Initialize()
    {
        new Configs2().LoadSettings();
    }

    public void Terminate()
    {
        // The plug-in holds nothing that must be released when the CAD unloads it.
    }

    /// <summary>
    /// The plug-in's own settings. Their defaults are the instance fields of Configs2.
    /// </summary>
    public static class Config2
    {
        private static readonly Configs2 defaults = new Configs2();

        public static bool copyOriginals = defaults.copyOriginals;
        public static string gsnesting_layer = defaults.gsnesting_layer;
        public static Color color = defaults.color;
        public static Color colorD = defaults.colorD;
        public static string ilang = defaults.ilang;

        public static void SaveSettings()
        {
            new Configs2().SaveSettings();
        }
    }
}
