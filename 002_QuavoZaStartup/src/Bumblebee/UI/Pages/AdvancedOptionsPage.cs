using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using QuavoZa.Communication;
using QuavoZa.Communication.Bumblebee.Wide;

namespace QuavoZa.Startup.Bumblebee.UI.Pages
{
    /// <summary>
    /// Advanced start: the user picks language and culture and, for the system to start, the
    /// system user to impersonate and the permission. A user who administers limited users gets
    /// the way into EditLimitedUsers from here.
    /// </summary>
    public class AdvancedOptionsPage : BasePage, ILauncherPage
    {
        private StartupParameters _parameters;
        private IOtherActionsCallback _otherActions;
        private Action _commit;

        public AdvancedOptionsPage()
        {
            InitializeComponent();
        }

        public void Init(StartupParameters parameters, Action commit, Action cancel, IOtherActionsCallback otherActions)
        {
            _parameters = parameters;
            _otherActions = otherActions;
            _commit = commit;

            LabelHelper.SetTextAndStyle(lblCaption, "Advanced options¤", LabelHelper.LabelStyleEnum.Header1);
            LabelHelper.SetTextAndStyle(lblSystem, "{System}¤", LabelHelper.LabelStyleEnum.Text);
            LabelHelper.SetTextAndStyle(lblLanguage, "Language¤", LabelHelper.LabelStyleEnum.Text);
            LabelHelper.SetTextAndStyle(lblCulture, "Culture¤", LabelHelper.LabelStyleEnum.Text);
            LabelHelper.SetTextAndStyle(lblSystemUser, "{System user} to impersonate¤", LabelHelper.LabelStyleEnum.Text);
            LabelHelper.SetTextAndStyle(lblPermission, "{Permission}¤", LabelHelper.LabelStyleEnum.Text);
            LabelHelper.SetTextAndStyle(linkLimitedUsers, "{Limited users}¤");
            foreach (var combo in new[] { cboSystem, cboLanguage, cboCulture, cboSystemUser, cboPermission })
            {
                LabelHelper.SetControlFontAndColor(combo);
            }

            cboSystem.DisplayMember = "Text";
            cboSystem.Items.AddRange(parameters.UserAccess.Select(x => x.System).ToArray());
            // A system picked earlier in this start wins over the saved default.
            var systemId = string.IsNullOrWhiteSpace(parameters.SystemId) ? parameters.DefaultSystemId : parameters.SystemId;
            // Falls back to the first system when the id matches none. UserAccess must not be
            // empty, or First throws.
            cboSystem.SelectedItem = parameters.UserAccess.Select(x => x.System).FirstOrDefault(x => x.Key.Equals(systemId, StringComparison.OrdinalIgnoreCase))
                ?? parameters.UserAccess.First().System;

            // The current language is added so that the selection below always finds it. Distinct
            // keeps it from showing twice when it is also supported.
            var languages = parameters.GetLanguageService().GetSupportedLanguagesByVersion().Select(x => x.Value)
                .Concat(new[] { parameters.Language }).Distinct().Select(x => new LanguageWrapper(x)).ToArray();
            cboLanguage.Items.AddRange(languages);
            cboLanguage.SelectedItem = languages.First(x => x.Language == parameters.Language);

            var cultures = CultureInfo.GetCultures(CultureTypes.SpecificCultures).OrderBy(x => x.DisplayName).ToArray();
            cboCulture.DisplayMember = "DisplayName";
            cboCulture.Items.AddRange(cultures);
            // With no culture for the LCID, nothing is selected, and Commit then keeps
            // parameters.CultureID.
            cboCulture.SelectedItem = cultures.FirstOrDefault(x => x.LCID == parameters.CultureID);

            var userInfo = parameters.UserInformation;
            linkLimitedUsers.Visible = userInfo != null && userInfo.AllowBusinessAdministrationInLauncher;
            linkLimitedUsers.Click += (s, e) =>
            {
                using (var form = new EditLimitedUsers(otherActions.WideUserService, parameters, otherActions))
                {
                    form.ShowDialog(this);
                }
            };

            // The handler is attached after the first selection is set, so that selection does not
            // load the lists. The call below loads them once.
            cboSystem.SelectedIndexChanged += (s, e) => LoadSystemChoices();
            LoadSystemChoices();

            buttonProceed.Caption = StartupTranslator.GetText("CONTINUE¤");
            buttonProceed.TextAlignment = HorizontalAlignment.Center;
            buttonProceed.Click += (s, e) => Commit();
        }

        /// <summary>
        /// The system users and permissions that the chosen system offers this user.
        /// </summary>
        private void LoadSystemChoices()
        {
            var system = (SystemInfo)cboSystem.SelectedItem;
            // This matches by reference, which works because the combo holds the same SystemInfo
            // objects as UserAccess.
            var access = _parameters.UserAccess.First(x => x.System == system);
            var userService = _parameters.GetUserService();

            cboSystemUser.Items.Clear();
            cboSystemUser.DisplayMember = "NameInSystem";
            // "(Myself)", with an empty id, is always the first item, so the fallback below always
            // has an item to pick.
            cboSystemUser.Items.Add(new SystemUser { Id = string.Empty, NameInSystem = StartupTranslator.GetText("(Myself)¤") });
            if (access.AllowImpersonate)
            {
                var users = userService.GetUsersSystemImpersonations(system.Key, _parameters.Language);
                // A failed list is reported, but the page goes on with only the fixed entries.
                ShowFailure(users.Success);
                if (users.Success)
                {
                    cboSystemUser.Items.AddRange(users.Result.ToArray());
                }
            }
            cboSystemUser.SelectedItem = cboSystemUser.Items.Cast<SystemUser>().FirstOrDefault(x => x.Id == _parameters.ImpersonateUserID) ?? cboSystemUser.Items[0];
            // Without impersonation rights the combo is disabled and shows only "(Myself)".
            cboSystemUser.Enabled = access.AllowImpersonate;

            cboPermission.Items.Clear();
            cboPermission.DisplayMember = "Text";
            // "Default" is always the first item, and "All" is added last, only for users allowed
            // any permission.
            cboPermission.Items.Add(new SystemPermission(SystemPermission.USER_DEFAULT_PERMISSIONS, StartupTranslator.GetText("Default¤")));
            var permissions = userService.GetUsersSystemPermissions(system.Key, _parameters.Language);
            ShowFailure(permissions.Success);
            if (permissions.Success)
            {
                cboPermission.Items.AddRange(permissions.Result.ToArray());
            }
            if (access.AllowAnyPermission)
            {
                cboPermission.Items.Add(new SystemPermission(SystemPermission.ALL, StartupTranslator.GetText("All¤")));
            }
            // The earlier permission is kept if this system still offers it, else "Default" is
            // picked.
            cboPermission.SelectedItem = cboPermission.Items.Cast<SystemPermission>().FirstOrDefault(x => x.Id == _parameters.PermissionId) ?? cboPermission.Items[0];
        }

        private void ShowFailure(bool success)
        {
            if (!success)
            {
                _otherActions.Message(new WideResponseMessage { Text = StartupTranslator.GetText("The {<list>} could not be {<loaded>}.¤") });
            }
        }

        /// <summary>
        /// The choices go into the start parameters; the page is not shown again for this start.
        /// </summary>
        public void Commit()
        {
            // These casts rely on every combo having a selection. Language always matches, and
            // LoadSystemChoices always selects a user and a permission.
            var settings = new AdvancedOptionsSettings
            {
                Language = ((LanguageWrapper)cboLanguage.SelectedItem).Language,
                CultureId = (cboCulture.SelectedItem as CultureInfo)?.LCID ?? _parameters.CultureID,
                SystemUserId = ((SystemUser)cboSystemUser.SelectedItem).Id,
                PermissionId = ((SystemPermission)cboPermission.SelectedItem).Id
            };

            _parameters.SystemId = ((SystemInfo)cboSystem.SelectedItem).Key;
            _parameters.Language = settings.Language;
            _parameters.CultureID = settings.CultureId;
            _parameters.ImpersonateUserID = settings.SystemUserId;
            _parameters.PermissionId = settings.PermissionId;
            // Cleared so that this page is skipped for the rest of this start.
            _parameters.ShowAdvancedOptions = false;
            _commit();
        }

        public LauncherPageFormatEnum PageFormat
        {
            get { return LauncherPageFormatEnum.WithLogotype; }
        }

        #region Designer

        private Label lblCaption;
        private Label lblSystem;
        private Label lblLanguage;
        private Label lblCulture;
        private Label lblSystemUser;
        private Label lblPermission;
        private ComboBox cboSystem;
        private ComboBox cboLanguage;
        private ComboBox cboCulture;
        private ComboBox cboSystemUser;
        private ComboBox cboPermission;
        private LinkLabel linkLimitedUsers;
        private LauncherButton buttonProceed;

        private void InitializeComponent()
        {
            this.lblCaption = new Label();
            this.lblSystem = new Label();
            this.lblLanguage = new Label();
            this.lblCulture = new Label();
            this.lblSystemUser = new Label();
            this.lblPermission = new Label();
            this.cboSystem = new ComboBox();
            this.cboLanguage = new ComboBox();
            this.cboCulture = new ComboBox();
            this.cboSystemUser = new ComboBox();
            this.cboPermission = new ComboBox();
            this.linkLimitedUsers = new LinkLabel();
            this.buttonProceed = new LauncherButton();
            this.SuspendLayout();
            this.lblCaption.Location = new System.Drawing.Point(130, 20);
            this.lblCaption.Size = new System.Drawing.Size(600, 40);
            var rows = new[] { lblSystem, lblLanguage, lblCulture, lblSystemUser, lblPermission };
            var combos = new[] { cboSystem, cboLanguage, cboCulture, cboSystemUser, cboPermission };
            for (int i = 0; i < rows.Length; i++)
            {
                rows[i].Location = new System.Drawing.Point(130, 80 + i * 50);
                rows[i].Size = new System.Drawing.Size(200, 20);
                combos[i].DropDownStyle = ComboBoxStyle.DropDownList;
                combos[i].Location = new System.Drawing.Point(340, 77 + i * 50);
                combos[i].Size = new System.Drawing.Size(330, 23);
                combos[i].TabIndex = i;
            }
            this.linkLimitedUsers.Location = new System.Drawing.Point(130, 340);
            this.linkLimitedUsers.Size = new System.Drawing.Size(300, 20);
            this.linkLimitedUsers.TabIndex = 6;
            this.buttonProceed.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonProceed.Location = new System.Drawing.Point(591, 443);
            this.buttonProceed.Size = new System.Drawing.Size(135, 38);
            this.buttonProceed.TabIndex = 7;
            this.Controls.Add(this.lblCaption);
            this.Controls.AddRange(rows);
            this.Controls.AddRange(combos);
            this.Controls.Add(this.linkLimitedUsers);
            this.Controls.Add(this.buttonProceed);
            this.Name = "AdvancedOptionsPage";
            this.Size = new System.Drawing.Size(744, 500);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
