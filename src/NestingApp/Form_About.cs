/*
 * Shows the about box, filling the version label from the executing assembly's version.
 */
using System.Reflection;
using System.Windows.Forms;

namespace NestingApp
{
    public partial class Form_About : Form
    {
        public Form_About()
        {
            InitializeComponent();
            labelVersion.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version;
        }
    }
}
