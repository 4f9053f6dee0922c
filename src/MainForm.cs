/*
 * Runs the agent as a tray icon behind a form that never shows. The form has zero opacity, is
 * minimized, disabled and kept out of the taskbar, so the NotifyIcon and its context menu are the
 * whole interface. Menu items open the folders and the support target named in Settings, show the
 * about box, edit the settings and restart, or exit. notifyIcon1 is public so other code, such as
 * the image resize step, can raise balloon tips. A balloon text left on the icon is shown again
 * whenever the mouse moves over it, and it is cleared when the menu opens.
 */
#region Namespaces

using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;
using System;
using System.Windows.Forms;
using AlraVio.Properties;

#endregion

namespace AlraVio
{

    /// <summary>
    /// Main form for the AlraVio.
    /// </summary>
    public class MainForm : Form
    {

        /// <summary>
        /// ComponentModel container with buil in cleaning tools.
        /// </summary>
        IContainer components = null;


        #region Constructor & Disposing

        /// <summary>
        /// Constructor for the main form.
        /// </summary>
        public MainForm()
        {
            // Builds the components container that Dispose releases later; the notify icon and the
            // menu are created inside it, so disposing the form also removes the tray icon.
            this.InitializeComponent();
        }

        
        /// <summary>
        /// Releases the resources used by the Form.
        /// </summary>
        /// <param name="disposing"><value>True</value> to release both managed and unmanaged resources; o
        /// therwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components stays null if InitializeComponent never ran, and the finalizer path
            // (disposing false) must not touch other managed objects.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region InitializeComponent

        /// <summary>
        /// The item order in AddRange is the menu order, so "Fejlede Filer" shows third although it
        /// is created last. The restart item is both disabled and hidden, so the settings item is
        /// the only way to reach a restart. Double-clicking the tray icon is wired to the same
        /// handler as the about item.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.menuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ubehandledeFilerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.behandledeFilerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.genstartToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.retOpsætningToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.omVALVABEXFilagentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.afslutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.hjælpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.fejledeFilerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ubehandledeFilerToolStripMenuItem,
            this.behandledeFilerToolStripMenuItem,
            this.fejledeFilerToolStripMenuItem,
            this.genstartToolStripMenuItem,
            this.retOpsætningToolStripMenuItem,
            this.omVALVABEXFilagentToolStripMenuItem,
            this.afslutToolStripMenuItem,
            this.hjælpToolStripMenuItem});
            this.menuStrip1.Name = "contextMenuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(170, 202);
            this.menuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.menuStrip1_Opening);
            // 
            // ubehandledeFilerToolStripMenuItem
            // 
            this.ubehandledeFilerToolStripMenuItem.Name = "ubehandledeFilerToolStripMenuItem";
            this.ubehandledeFilerToolStripMenuItem.Size = new System.Drawing.Size(169, 22);
            this.ubehandledeFilerToolStripMenuItem.Text = "&Ubehandlede Filer";
            this.ubehandledeFilerToolStripMenuItem.Click += new System.EventHandler(this.ubehandledeFilerToolStripMenuItem_Click);
            // 
            // behandledeFilerToolStripMenuItem
            // 
            this.behandledeFilerToolStripMenuItem.Name = "behandledeFilerToolStripMenuItem";
            this.behandledeFilerToolStripMenuItem.Size = new System.Drawing.Size(169, 22);
            this.behandledeFilerToolStripMenuItem.Text = "&Behandlede Filer";
            this.behandledeFilerToolStripMenuItem.Click += new System.EventHandler(this.behandledeFilerToolStripMenuItem_Click);
            // 
            // genstartToolStripMenuItem
            // 
            this.genstartToolStripMenuItem.Enabled = false;
            this.genstartToolStripMenuItem.Name = "genstartToolStripMenuItem";
            this.genstartToolStripMenuItem.Size = new System.Drawing.Size(169, 22);
            this.genstartToolStripMenuItem.Text = "&Genstart";
            this.genstartToolStripMenuItem.Visible = false;
            this.genstartToolStripMenuItem.Click += new System.EventHandler(this.genstartToolStripMenuItem_Click);
            // 
            // retOpsætningToolStripMenuItem
            // 
            this.retOpsætningToolStripMenuItem.Image = global::AlraVio.Properties.Resources.Tool;
            this.retOpsætningToolStripMenuItem.Name = "retOpsætningToolStripMenuItem";
            this.retOpsætningToolStripMenuItem.Size = new System.Drawing.Size(169, 22);
            this.retOpsætningToolStripMenuItem.Text = "Ret Opsætning ";
            this.retOpsætningToolStripMenuItem.Click += new System.EventHandler(this.retOpsætningToolStripMenuItem_Click);
            // 
            // omVALVABEXFilagentToolStripMenuItem
            // 
            this.omVALVABEXFilagentToolStripMenuItem.Image = global::AlraVio.Properties.Resources.valvabex_spin;
            this.omVALVABEXFilagentToolStripMenuItem.Name = "omVALVABEXFilagentToolStripMenuItem";
            this.omVALVABEXFilagentToolStripMenuItem.Size = new System.Drawing.Size(169, 22);
            this.omVALVABEXFilagentToolStripMenuItem.Text = "&Om VALVABEX Filagent";
            this.omVALVABEXFilagentToolStripMenuItem.Click += new System.EventHandler(this.omVALVABEXFilagentToolStripMenuItem_Click);
            // 
            // afslutToolStripMenuItem
            // 
            this.afslutToolStripMenuItem.Name = "afslutToolStripMenuItem";
            this.afslutToolStripMenuItem.Size = new System.Drawing.Size(169, 22);
            this.afslutToolStripMenuItem.Text = "&Afslut";
            this.afslutToolStripMenuItem.Click += new System.EventHandler(this.afslutToolStripMenuItem_Click);
            // 
            // hjælpToolStripMenuItem
            // 
            this.hjælpToolStripMenuItem.Name = "hjælpToolStripMenuItem";
            this.hjælpToolStripMenuItem.Size = new System.Drawing.Size(169, 22);
            this.hjælpToolStripMenuItem.Text = "&Hjælp";
            this.hjælpToolStripMenuItem.Click += new System.EventHandler(this.hjælpToolStripMenuItem_Click);
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.notifyIcon1.BalloonTipTitle = "VALVABEX Filagent";
            this.notifyIcon1.ContextMenuStrip = this.menuStrip1;
            this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
            this.notifyIcon1.Text = "Filagent";
            this.notifyIcon1.Visible = true;
            this.notifyIcon1.DoubleClick += new System.EventHandler(this.omVALVABEXFilagentToolStripMenuItem_Click);
            this.notifyIcon1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseMove);
            // 
            // fejledeFilerToolStripMenuItem
            // 
            this.fejledeFilerToolStripMenuItem.Name = "fejledeFilerToolStripMenuItem";
            this.fejledeFilerToolStripMenuItem.Size = new System.Drawing.Size(169, 22);
            this.fejledeFilerToolStripMenuItem.Text = "Fejlede Filer";
            this.fejledeFilerToolStripMenuItem.Click += new System.EventHandler(this.fejledeFilerToolStripMenuItem_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.ClientSize = new System.Drawing.Size(133, 63);
            this.ControlBox = false;
            this.Cursor = System.Windows.Forms.Cursors.Cross;
            this.Enabled = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MainForm";
            this.Opacity = 0D;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "VALVABEX Filagent";
            this.TransparencyKey = System.Drawing.Color.White;
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.menuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        #region Event-handling


        /// <summary>
        /// Quits the application through winform closing.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void afslutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The only exit offered in the menu. Exit closes and disposes every form, which clears
            // the tray icon; under Mono this disabled form ignores its own Close.
            Application.Exit();
        }

        /// <summary>
        /// Shows the settings for how the application is configured, before exiting AlraVio and restarts
        /// the application. The restart enables the configuration changes to take effect.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void retOpsætningToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Bring up VALVABEX Filagent Settings Form
            AppSettings asettings = new AppSettings();
            // ShowDialog blocks until the settings window closes, and its DialogResult is ignored,
            // so the restart below happens even when the dialog is cancelled.
            asettings.ShowDialog();
            // A form shown with ShowDialog is not disposed when it closes; left to the finalizer,
            // it keeps the old process from ending under Mono after the restart.
            asettings.Dispose();

            // And now restart ...
            Program.RestartApp();
        }

        /// <summary>
        /// Handles the main form load.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainForm_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Open About Box
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void omVALVABEXFilagentToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The about box is non-modal and owned by this form; each click or double-click
            // creates a new one, so several can be open at once.
            AboutBox1 aboutbox1 = new AboutBox1();
            aboutbox1.Show(this);
        }


        /// <summary>
        /// Shows the pending balloon message when the mouse moves over the tray icon.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void notifyIcon1_MouseMove(object sender, MouseEventArgs e)
        {
            // The cast holds because this handler is attached only to notifyIcon1.MouseMove.
            NotifyIcon ni = (NotifyIcon)sender;
            // ShowBalloonTip rejects an empty BalloonTipText, so an empty text means there is no
            // pending message and nothing is shown.
            if (ni.BalloonTipText != "")
            {
                // show balloon tip
                Program.MyMain.notifyIcon1.ShowBalloonTip(0);
            }
        }


        /// <summary>
        /// Clears the balloon message when the context menu opens.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuStrip1_Opening(object sender, CancelEventArgs e)
        {
            // Opening the menu counts as reading the message: once the text is empty, the
            // mouse-move check stops showing it.
            Program.MyMain.notifyIcon1.BalloonTipText = "";
        }

        /// <summary>
        /// Restarts the application.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param> 
        private void genstartToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Restart 
            Program.RestartApp();
        }

        /// <summary>
        /// Opens the specified folders.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void behandledeFilerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Settings are read at click time, and the shell opens the path with its default
            // handler, which opens a folder in the file browser.
            Process.Start(Settings.Default.HandledFiles);
        }

        private void ubehandledeFilerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Process.Start(Settings.Default.UnhandledFiles);
        }

        private void hjælpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Support goes through the same shell call, so it may be a folder, a document or a web
            // address.
            Process.Start(Settings.Default.Support);
        }

        private void fejledeFilerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Process.Start(Settings.Default.ErrorFolder);
        }

        #endregion

        /// <summary>
        /// Icon for context menu.
        /// </summary>
        public NotifyIcon notifyIcon1;

        /// <summary>
        /// Context menu for GUI.
        /// </summary>
        private ContextMenuStrip menuStrip1;
        
        private ToolStripMenuItem retOpsætningToolStripMenuItem;
        private ToolStripMenuItem omVALVABEXFilagentToolStripMenuItem;
        private ToolStripMenuItem afslutToolStripMenuItem;
        private ToolStripMenuItem ubehandledeFilerToolStripMenuItem;
        private ToolStripMenuItem behandledeFilerToolStripMenuItem;
        private ToolStripMenuItem genstartToolStripMenuItem;
        private ToolStripMenuItem hjælpToolStripMenuItem;
        private ToolStripMenuItem fejledeFilerToolStripMenuItem;
    }
}
