/*
 * Fills the designer-built dialog with the product name and the executing assembly's version, and
 * closes it on OK.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace SkySonde_Server
{
    /// <summary>
    /// Shows the program's title and assembly version.
    /// </summary>
    public partial class AboutBox : Form
    {
        public AboutBox()
        {
            InitializeComponent();
            labelProductName.Text = Application.ProductName;
            labelVersion.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
