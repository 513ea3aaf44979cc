/*
 * Builds a form with a caption, the given prompt text and a drop-down list of languages, with the
 * current language preselected. OK stores the chosen language in NewSelected and closes the form.
 * Close, Escape or the window's own close button leave NewSelected null. The caller reads
 * NewSelected once the form has closed.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using QuavoZa.Communication;
using QuavoZa.Communication.Bumblebee.Wide;

namespace QuavoZa.Startup.Bumblebee.UI
{
    /// <summary>
    /// Lets the user pick one language: those the language service supports and the ones given.
    /// NewSelected holds the choice once it is confirmed, and stays empty when the window is
    /// closed.
    /// </summary>
    public class SetUserLanguage : BaseForm
    {
        public SetUserLanguage(IWideLanguageService languageService, LanguageEnum[] languages, LanguageEnum current, string text)
        {
            InitializeComponent();
            LabelHelper.SetTextAndStyle(lblCaption, "Language¤", LabelHelper.LabelStyleEnum.Header1);
            LabelHelper.SetControlFontAndColor(lblText);
            lblText.Text = text;
            LabelHelper.SetControlFontAndColor(cboLanguage);

            // Merges the values of the service's version map with the languages passed in, drops
            // duplicates, wraps each one and sorts by display text. For example, service {English,
            // Swedish} plus given {Swedish, German} gives three entries.
            var all = languageService.GetSupportedLanguagesByVersion().Select(x => x.Value).Concat(languages).Distinct()
                .Select(x => new LanguageWrapper(x)).OrderBy(x => x.ToString()).ToArray();
            cboLanguage.Items.AddRange(all);
            // If current is not in the list, FirstOrDefault gives null and nothing is preselected.
            cboLanguage.SelectedItem = all.FirstOrDefault(x => x.Language == current);

            cmdOk.Caption = StartupTranslator.GetText("OK¤");
            cmdOk.TextAlignment = HorizontalAlignment.Center;
            cmdCancel.Caption = StartupTranslator.GetText("{<Close>}¤").ToUpper();
            cmdCancel.TextAlignment = HorizontalAlignment.Center;
            AcceptButton = cmdOk;
            CancelButton = cmdCancel;
            cmdOk.Click += (s, e) =>
            {
                // The as-cast with ?. gives null when nothing is selected, so pressing OK without
                // a choice has the same effect as closing.
                NewSelected = (cboLanguage.SelectedItem as LanguageWrapper)?.Language;
                Close();
            };
            cmdCancel.Click += (s, e) => Close();
        }

        public LanguageEnum? NewSelected { get; private set; }

        private Label lblCaption;
        private Label lblText;
        private ComboBox cboLanguage;
        private LauncherButton cmdOk;
        private LauncherButton cmdCancel;

        private void InitializeComponent()
        {
            this.lblCaption = new Label();
            this.lblText = new Label();
            this.cboLanguage = new ComboBox();
            this.cmdOk = new LauncherButton();
            this.cmdCancel = new LauncherButton();
            this.SuspendLayout();
            this.lblCaption.Location = new Point(40, 20);
            this.lblCaption.Size = new Size(400, 40);
            this.lblText.Location = new Point(40, 62);
            this.lblText.Size = new Size(400, 40);
            this.cboLanguage.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboLanguage.Location = new Point(40, 110);
            this.cboLanguage.Size = new Size(300, 23);
            this.cboLanguage.TabIndex = 0;
            this.cmdOk.Location = new Point(165, 170);
            this.cmdOk.Size = new Size(135, 38);
            this.cmdOk.TabIndex = 1;
            this.cmdCancel.Location = new Point(310, 170);
            this.cmdCancel.Size = new Size(135, 38);
            this.cmdCancel.TabIndex = 2;
            this.ClientSize = new Size(480, 230);
            this.Controls.AddRange(new Control[] { lblCaption, lblText, cboLanguage, cmdOk, cmdCancel });
            this.Name = "SetUserLanguage";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
