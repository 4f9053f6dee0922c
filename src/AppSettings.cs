#region Namespaces

using System;
using System.ComponentModel;
using System.Windows.Forms;
using AlraVio.Properties;

#endregion

namespace AlraVio
{

    /// <summary>
    /// Settings form: every setting of the program in a property grid, saved with "Gem".
    /// </summary>
    public class AppSettings : Form
    {

        /// <summary>
        /// ComponentModel container with buil in cleaning tools.
        /// </summary>
        IContainer components = null;


        #region Constructor & Disposing

        /// <summary>
        /// Constructor for the settings form.
        /// </summary>
        public AppSettings()
        {
            this.InitializeComponent();
            this.propertyGrid1.SelectedObject = Settings.Default;
        }

        /// <summary>
        /// Releases the resources used by the Form.
        /// </summary>
        /// <param name="disposing"><value>True</value> to release both managed and unmanaged resources; o
        /// therwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region InitializeComponent

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.propertyGrid1 = new System.Windows.Forms.PropertyGrid();
            this.gemButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // propertyGrid1
            // 
            this.propertyGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGrid1.Name = "propertyGrid1";
            // 
            // gemButton
            // 
            this.gemButton.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.gemButton.Name = "gemButton";
            this.gemButton.Text = "&Gem";
            this.gemButton.Click += new System.EventHandler(this.gemButton_Click);
            // 
            // AppSettings
            // 
            this.AcceptButton = this.gemButton;
            this.ClientSize = new System.Drawing.Size(420, 520);
            this.Controls.Add(this.propertyGrid1);
            this.Controls.Add(this.gemButton);
            this.Name = "AppSettings";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Opsætning";
            this.ResumeLayout(false);
        }

        #endregion

        #region Event-handling

        /// <summary>
        /// Saves the settings and closes the form.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gemButton_Click(object sender, EventArgs e)
        {
            Settings.Default.Save();
            this.Close();
        }

        #endregion

        private PropertyGrid propertyGrid1;
        private Button gemButton;
    }
}
