using System.Drawing;
using System.Windows.Forms;

namespace Base
{
    public enum EMessageSeverity
    {
        kError
    }

    /// <summary>
    /// The buttons of a user message.
    /// </summary>
    public enum EDUMOptions
    {
        edumCOk
    }

    /// <summary>
    /// The panel in which a selected block shows its parameters.
    /// </summary>
    public interface IParameterizedBlockUIHost
    {
        Control HostPanel { get; }

        /// <summary>
        /// Marks the open test as changed and not yet saved.
        /// </summary>
        void SetDirty();
    }

    /// <summary>
    /// Output to the user: message boxes and drawing the eye to a control.
    /// </summary>
    public class Sysout
    {
        private static Sysout sInstance = new Sysout();

        public static Sysout Get()
        {
            return sInstance;
        }

        /// <summary>
        /// Flashes the control's background a few times and puts the focus on it.
        /// </summary>
        public static void FlashControl(Control inControl)
        {
            Color normal = inControl.BackColor;
            int flashes = 6;
            Timer timer = new Timer();
            timer.Interval = 150;
            timer.Tick += delegate
            {
                flashes--;
                inControl.BackColor = (flashes % 2 == 1) ? Color.LightCoral : normal;
                if (flashes == 0)
                {
                    timer.Dispose();
                }
            };
            inControl.BackColor = Color.LightCoral;
            inControl.Focus();
            timer.Start();
        }

        public DialogResult DisplayUserMessage(EMessageSeverity inSeverity, string inMessage)
        {
            return DisplayUserMessage(inSeverity, EDUMOptions.edumCOk, inMessage, "EW4App");
        }

        public DialogResult DisplayUserMessage(EMessageSeverity inSeverity, EDUMOptions inOptions, string inMessage, string inCaption)
        {
            MessageBoxIcon icon = (inSeverity == EMessageSeverity.kError) ? MessageBoxIcon.Error : MessageBoxIcon.Information;
            MessageBoxButtons buttons = (inOptions == EDUMOptions.edumCOk) ? MessageBoxButtons.OK : MessageBoxButtons.OKCancel;
            return MessageBox.Show(inMessage, inCaption, buttons, icon);
        }
    }
}
