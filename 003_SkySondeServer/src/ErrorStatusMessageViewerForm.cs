using System.Drawing;
using System.Windows.Forms;

namespace SkySonde_Server
{
    /// <summary>
    /// Window that shows every status and error message of the error/status log, errors in red.
    /// </summary>
    public partial class ErrorStatusMessageViewerForm : Form
    {
        public ErrorStatusMessageViewerForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// May be called from any thread. Calls from other threads are queued to this form's
        /// thread with BeginInvoke, so the reporting thread never waits on the GUI.
        /// </summary>
        public void AppendStatusOrErrorMessage(string message, bool isError)
        {
            if (InvokeRequired)
            {
                if (!IsHandleCreated)
                    return;
                BeginInvoke(new UsefulDelegates.ReportMessageBoolDelegate(AppendStatusOrErrorMessage), message, isError);
                return;
            }

            richTextBoxMessages.SelectionStart = richTextBoxMessages.TextLength;
            richTextBoxMessages.SelectionLength = 0;
            richTextBoxMessages.SelectionColor = isError ? Color.Red : richTextBoxMessages.ForeColor;
            richTextBoxMessages.AppendText(message);
            richTextBoxMessages.ScrollToCaret();
        }

        /// <summary>
        /// Hide window rather than close it, so it can be shown again
        /// </summary>
        private void ErrorStatusMessageViewerForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                this.Hide();
                e.Cancel = true;
            }
        }
    }
}
