/*
 * Shows a small fixed dialog with the product name and version taken from Application when it is
 * built; OK, or Enter through AcceptButton, closes it.
 */
#region Namespaces

using System;
using System.ComponentModel;
using System.Windows.Forms;

#endregion

namespace AlraVio
{

    /// <summary>
    /// About box showing the program's name and version.
    /// </summary>
    public class AboutBox1 : Form
    {

        /// <summary>
        /// ComponentModel container with buil in cleaning tools.
        /// </summary>
        IContainer components = null;


        #region Constructor & Disposing

        /// <summary>
        /// Constructor for the About box.
        /// </summary>
        public AboutBox1()
        {
            // InitializeComponent must run first: it creates the labels, so setting their Text
            // before it would throw a NullReferenceException.
            this.InitializeComponent();
            this.labelProductName.Text = Application.ProductName;
            this.labelVersion.Text = String.Format("Version {0}", Application.ProductVersion);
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

        /// <summary>
        /// Places the two labels and the button at fixed pixel positions in a 284 by 99 client
        /// area; SuspendLayout and ResumeLayout batch the layout work while controls are added.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.labelProductName = new System.Windows.Forms.Label();
            this.labelVersion = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelProductName
            // 
            this.labelProductName.Location = new System.Drawing.Point(12, 12);
            this.labelProductName.Name = "labelProductName";
            this.labelProductName.Size = new System.Drawing.Size(260, 20);
            // 
            // labelVersion
            // 
            this.labelVersion.Location = new System.Drawing.Point(12, 36);
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.Size = new System.Drawing.Size(260, 20);
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(197, 64);
            this.okButton.Name = "okButton";
            this.okButton.Text = "&OK";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // AboutBox1
            // 
            this.AcceptButton = this.okButton;
            this.ClientSize = new System.Drawing.Size(284, 99);
            this.Controls.Add(this.labelProductName);
            this.Controls.Add(this.labelVersion);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutBox1";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Om VALVABEX Filagent";
            this.ResumeLayout(false);
        }

        #endregion

        #region Event-handling

        private void okButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        #endregion

        private Label labelProductName;
        private Label labelVersion;
        private Button okButton;
    }
}
