/*
 * Animates and resets the main form's tray icon. All state is static, so every SpinIcon instance
 * shares one WinForms timer and one frame index. The static constructor loads the eleven frame
 * icons and sets up a 100 ms timer, which starts disabled. Each tick shows the next frame,
 * ValvabexSpinStart sets the upload icon, and ValvabexSpinStop turns the timer off and restores
 * the plain icon and text. Every method writes to Program.MyMain.notifyIcon1, so the main form
 * must exist before any of them runs.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Media;
using AlraVio.Properties;

namespace AlraVio
{
    public class SpinIcon
    {
        /// <summary>
        /// Index into ValvabexSpin; the tick keeps it in 1..10, so valvabex01 at index 0 is only
        /// shown by the first frame.
        /// </summary>
        private static int      SpinIcoNo=0;
        private static NotifyIcon MyIcon = null;
        private static Icon[]  ValvabexSpin = null;
        private static Timer   TimeSpin = null;

        /// <summary>
        /// Runs once, before the first SpinIcon is made or its static members are used, so the
        /// frames and timer are shared by all instances.
        /// </summary>
        static SpinIcon()
        {
            TimeSpin = new Timer();
            
            ValvabexSpin =  new Icon[]{
                Resources.valvabex01,
                Resources.valvabex02,
                Resources.valvabex03,
                Resources.valvabex04,
                Resources.valvabex05,
                Resources.valvabex06,
                Resources.valvabex07,
                Resources.valvabex08,
                Resources.valvabex09,
                Resources.valvabex10,
                Resources.valvabex11
            }; //11
            // At 100 ms per tick the ten frames from index 1 to 10 take one second per cycle.
            TimeSpin.Interval = 100;
            TimeSpin.Tick += new EventHandler(TimeSpin_Tick);
            TimeSpin.Enabled = false;
        }

        /// <summary>
        /// Timespin sætter næste ikon i rækken
        /// </summary>
        /// <param name="MyObj"></param>
        /// <param name="MyEventArg"></param>
        public static void TimeSpin_Tick(object MyObj, EventArgs MyEventArg)
        {
            // Wraps the index after 10: 9 goes to 10, then 10 goes back to 1.
            if (SpinIcoNo < 10)
            {
                    SpinIcoNo++;
            }
            else
            {
                SpinIcoNo = 1;
            }
            // A Windows Forms timer ticks on the UI thread, so setting the tray icon here needs no
            // marshalling.
            Program.MyMain.notifyIcon1.Icon = ValvabexSpin[SpinIcoNo];
 
        }


        /// <summary>
        /// Funktion til brug udefra
        /// </summary>
       public void ValvabexSpinStart()
        {
            Program.MyMain.notifyIcon1.Icon = Properties.Resources.valvabexUpload;
        }

        /// <summary>
        /// Stop 
        /// </summary>
        public void ValvabexSpinStop()
        {
            // Stops the frame stepping before the fixed icon is set, so a late tick cannot
            // overwrite it.
            TimeSpin.Enabled = false;
            Program.MyMain.notifyIcon1.BalloonTipIcon = ToolTipIcon.None;
            // Replaces any progress text that FolderSend set through TrayText with the fixed name.
            Program.MyMain.notifyIcon1.Text = "VALVABEX Filagent";
            Program.MyMain.notifyIcon1.Icon = Properties.Resources.valvabex;
        }

    }
}
