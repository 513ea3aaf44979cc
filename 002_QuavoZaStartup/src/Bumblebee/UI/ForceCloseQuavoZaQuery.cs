/*
 * Modal dialog that says files are in use and offers Retry plus a checkbox to force-close other
 * instances. Its title, labels and checkbox text go through StartupTranslator or LabelHelper. The
 * caller reads WasCanceled after ShowDialog returns.
 */
namespace QuavoZa.Startup.Bumblebee.UI
{
    using System.Windows.Forms;

    public partial class ForceCloseQuavoZaQuery : DialogBase
    {
        /// <summary>
        /// Stays true unless the Retry callback runs, so closing the window any other way counts as
        /// a cancel.
        /// </summary>
        internal bool WasCanceled = true;

        public ForceCloseQuavoZaQuery()
        {
            InitializeComponent();
            Text = StartupTranslator.GetText("{<Files>} in use¤");
            LabelHelper.SetTextAndStyle(lblHeader, "{<Files>} in use¤", LabelHelper.LabelStyleEnum.Header1);
            LabelHelper.SetTextAndStyle(lblText, "In order to start QuavoZa new files must be downloaded and installed. But, the {<files>} cannot be updated while QuavoZa is running. Please make sure all instances of QuavoZa are {<closed>}, or use the option below to force them to {<close>}.¤", LabelHelper.LabelStyleEnum.Text);
            LabelHelper.SetControlFontAndColor(chkKillProcesses);
            chkKillProcesses.Text = StartupTranslator.GetText("Force all QuavoZa instances to {<close>}¤");
            // The callback sets WasCanceled to false even when killing fails, because the result
            // of the kill attempt is not checked.
            Init("{<Retry>}¤", () =>
            {
                if (chkKillProcesses.Checked)
                {
                    // The kills run synchronously inside this callback, so the wait cursor covers
                    // that time.
                    Cursor = System.Windows.Forms.Cursors.WaitCursor;
                    FileInUseHandler.TryKillAllRunningQuavoZaInstancesButThis();
                    Cursor = System.Windows.Forms.Cursors.Default;
                }
                WasCanceled = false;
                Close();
            });
        }
    }
}
