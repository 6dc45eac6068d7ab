/*
 * Shows a borderless white window, centred on the screen, with the program name and a starting
 * message. The one instance lives in a static field, so the static show and close methods act on
 * the same window. ShowSplashScreen pumps pending messages once so the window paints before
 * startup work goes on. CloseForm clears the field, so a later call does nothing.
 */
using System.Drawing;
using System.Windows.Forms;

namespace EW4App
{
    /// <summary>
    /// The window shown while the program starts.
    /// </summary>
    public class SplashScreen : Form
    {
        private static SplashScreen sForm;

        private SplashScreen()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            Size = new Size(360, 160);
            BackColor = Color.White;
            Label label = new Label();
            label.Dock = DockStyle.Fill;
            label.TextAlign = ContentAlignment.MiddleCenter;
            label.Font = new Font(FontFamily.GenericSansSerif, 14F);
            label.Text = "EW4App\nstarting...";
            Controls.Add(label);
        }

        public static void ShowSplashScreen()
        {
            sForm = new SplashScreen();
            sForm.Show();
            Application.DoEvents();
        }

        /// <summary>
        /// Closes the splash screen; does nothing when it is closed already.
        /// </summary>
        public static void CloseForm()
        {
            if (sForm != null)
            {
                sForm.Close();
                sForm = null;
            }
        }
    }
}
