/*
 * A Windows Forms dialog that loads limited user accounts through the user service and splits them
 * into not-yet-activated and activated arrays, each shown in its own list view. Activating a
 * pending user runs the password dialog and, when it reports a change, moves that user between the
 * arrays locally without reloading. The password and language buttons act on the row selected in
 * the activated list, and a language change is sent to the service before the row is redrawn.
 * Every redraw goes through setItemsToList, which rebuilds the rows, applies the search filter and
 * restores the previous selection by username.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using QuavoZa.Communication;
using QuavoZa.Communication.Bumblebee;
using QuavoZa.Communication.Bumblebee.Async;
using QuavoZa.Communication.Bumblebee.ServiceRelay;
using QuavoZa.Communication.Bumblebee.Wide;
using QuavoZa.Startup.Bumblebee.UI.Pages;

namespace QuavoZa.Startup.Bumblebee.UI
{
    public class EditLimitedUsers : BaseForm
    {
        private IWideUserService        _userService;
        private StartupParameters       _parameters;
        private IOtherActionsCallback   _otherActions;

        private Timer tmrFilter;

        private IContainer          components = null;
        private LauncherListView    listToActivate;
        private LauncherListView    listAllUsers;
        private Label               lblAccountsToActivate;
        private Label               lblList;
        private TextBox             txtsearch;
        private PictureBox          pictureBox1;
        private LauncherButton      cmdCancel;
        private LauncherButton      cmdActivate;
        private LauncherButton      cmdSetPassword;
        private LauncherButton      cmdLanguage;
        private ColumnHeader        columnUser;
        private ColumnHeader        columnSystemAccess;
        private ColumnHeader        columnUserToActivate;
        private ColumnHeader        columnLanguage;
        private ProgressLine        progressLine;

        /// <summary>
        /// Both start empty so a redraw before the first load shows nothing; later updates replace
        /// the arrays instead of editing them in place.
        /// </summary>
        private LimitedUser []  notActivated    = new LimitedUser [0];
        private LimitedUser []  activated       = new LimitedUser [0];

        /// <summary>
        /// Leaves the service, parameters and callback null and attaches no handlers, so only the
        /// layout is usable.
        /// </summary>
        public  EditLimitedUsers()
        {
            InitializeComponent();
        }

        public EditLimitedUsers(IWideUserService userService, StartupParameters parameters, IOtherActionsCallback otherActions)
        {
            InitializeComponent();
            // Pressing Escape now triggers the close button's click.
            this.CancelButton = this.cmdCancel;

            _userService    = userService;
            _parameters     = parameters;
            _otherActions   = otherActions;

            this.progressLine.ForeColor = UIConstants.QuavoZaColor;

            LabelHelper.SetTextAndStyle(this.lblAccountsToActivate, "{User accounts} that needs to be activated¤", LabelHelper.LabelStyleEnum.Header2);
            LabelHelper.SetTextAndStyle(this.lblList, "{Limited users}¤", LabelHelper.LabelStyleEnum.Header2);

            LabelHelper.SetControlFontAndColor(this.listAllUsers);
            LabelHelper.SetControlFontAndColor(this.listToActivate);

            this.cmdActivate.Caption    = StartupTranslator.GetText("Activate¤").ToUpper();
            this.cmdCancel.Caption      = StartupTranslator.GetText("{<Close>}¤").ToUpper();
            this.cmdLanguage.Caption    = StartupTranslator.GetText("Language¤").ToUpper();
            this.cmdSetPassword.Caption = StartupTranslator.GetText("Set {<password>}¤").ToUpper();

            this.reloadLists();

            this.cmdActivate.Click += (s, e) =>
                {
                    // MultiSelect is off in both lists, so index 0 is the only possible selection.
                    if (this.listToActivate.SelectedItems.Count == 0)
                    {
                        otherActions.Message(new WideResponseMessage { Text = StartupTranslator.GetText("No {<record>} {selected}.¤") });
                        return;
                    }

                    LimitedUser user = this.listToActivate.SelectedItems[0].Tag as LimitedUser;

                    using var form = new ChangePassword(false, parameters, user.Username, userService, otherActions);
                    form.ShowDialog(this);
                    if (form.WasChanged)
                    {
                        //  Om det gick bra förändrar vi listorna kumulativt
                        user.IsActivated    = true;
                        // IsActivated is set first so this Where drops the user; e.g. pending [a,
                        // b] with b activated becomes [a], and b is appended to the activated
                        // array.
                        this.notActivated   = this.notActivated.Where(x => !x.IsActivated).ToArray();
                        this.activated      = this.activated.Concat(new LimitedUser [] { user }).ToArray();
                        this.updateActivationList();
                        this.updateActivatedList();
                    }
                };

            this.cmdCancel.Click += (s, e) =>
                {
                    this.Close();
                };

            this.cmdSetPassword.Click += (s, e) =>
            {
                if (this.listAllUsers.SelectedItems.Count == 0)
                {
                    otherActions.Message(new WideResponseMessage { Text = StartupTranslator.GetText("No {<record>} {selected}.¤") });
                    return;
                }

                // The password dialog changes nothing shown in the row, so the list is not redrawn
                // afterwards.
                LimitedUser user = this.listAllUsers.SelectedItems[0].Tag as LimitedUser;

                using var form = new ChangePassword(false, parameters, user.Username, userService, otherActions);
                form.ShowDialog(this);
            };

            this.cmdLanguage.Click += (s, e) =>
            {
                if (this.listAllUsers.SelectedItems.Count == 0)
                {
                    otherActions.Message(new WideResponseMessage { Text = StartupTranslator.GetText("No {<record>} {selected}.¤") });
                    return;
                }

                LimitedUser user = this.listAllUsers.SelectedItems[0].Tag as LimitedUser;

                using var form = new SetUserLanguage(otherActions.LanguageService, new LanguageEnum [] { user.Language }, user.Language, StartupTranslator.GetText("This is where you set the {<user's>} client language.¤"));
                form.ShowDialog(this);

                // Cancelling (no value) or keeping the same language sends nothing; on failure the
                // service message is shown and the row keeps its old language.
                if (form.NewSelected.HasValue && form.NewSelected != user.Language)
                {
                    var res = userService.SetLanguage(user.Username, form.NewSelected.Value, parameters.Language);
                    if (res.Success)
                    {
                        user.Language   = form.NewSelected.Value;
                        this.updateActivatedList();
                    }
                    else
                        otherActions.Message(res.Result);
                }
            };

            // The timer delays the search: each keystroke stops and restarts it, so the activated
            // list is filtered once typing pauses for 500 ms.
            this.tmrFilter          = new Timer();
            this.tmrFilter.Interval = 500;
            this.tmrFilter.Tick     += (s, e) => this.updateActivatedList();

            this.txtsearch.TextChanged += (s, e) =>
                {
                    this.tmrFilter.Stop();
                    this.tmrFilter.Start();
                };
        }

        private void reloadLists()
        {
            // The AppStarting cursor and the running progress line mark the pending load until one
            // of the callbacks below resets them.
            this.Cursor = Cursors.AppStarting;
            this.progressLine.Start();

            MainThreadCallbackBackgroundAction<TryResult<IEnumerable<LimitedUser>>>.Execute(
                () => _userService.GetLimitedUsers(_parameters.Language),
                (list) =>
                    {
                        this.progressLine.Stop();
                        // On success the result is split by IsActivated; e.g. [a(false), b(true),
                        // c(false)] gives notActivated [a, c] and activated [b].
                        if (list.Success)
                        {
                            this.notActivated   = list.Result.Where(x => !x.IsActivated).ToArray();
                            this.activated      = list.Result.Where(x => x.IsActivated).ToArray();
                        }
                        else
                        {
                            this.Cursor = Cursors.Default;
                            _otherActions.Message(new WideResponseMessage { Text = StartupTranslator.GetText("The list of {limited users} could not be loaded.¤") });
                            // On failure both arrays are emptied so the lists show no stale rows.
                            this.notActivated   = new LimitedUser [0];
                            this.activated      = new LimitedUser [0];
                        }

                        this.updateActivatedList();
                        this.updateActivationList();
                    },
                (ex) =>
                    {
                        // The exception's full text, stack trace included, goes to the message
                        // callback.
                        _otherActions.Message(new WideResponseMessage { Text = ex.ToString() });
                    },
                () =>
                    {
                        this.Cursor = Cursors.Default;
                        this.progressLine.Stop();
                    });
        }

        private void updateActivationList()
        {
            // The pending list is never filtered; only the activated list uses the search box.
            this.setItemsToList(this.listToActivate, this.notActivated, string.Empty);
        }

        private void updateActivatedList()
        {
            // Stopping the timer here keeps a queued tick from redoing the same filter after a
            // direct redraw.
            this.tmrFilter.Stop();
            this.setItemsToList(this.listAllUsers, this.activated, this.txtsearch.Text.Trim());
        }

        private void setItemsToList(ListView listView, LimitedUser [] items, string filter)
        {
            // The selected row's Name (the username) is remembered so the same user can be
            // reselected after the rows are rebuilt.
            string selected = null;
            if (listView.SelectedItems.Count > 0)
            {
                selected = listView.SelectedItems[0].Name;
            }
            var listItems = items.Select(x => this.getListViewItem(x)).ToArray();
            if (!string.IsNullOrWhiteSpace(filter))
            {
                // The filter is lowercased and split on spaces, and each token must appear in the
                // joined text of the user, access and language columns; e.g. "an st" keeps user
                // "anna" with access "Sales, Stock", while "an xy" drops it.
                var splitt = filter.ToLower().Split(new char [] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                // SubItems[1] and [2] exist because getListViewItem adds exactly two sub-items
                // after the username.
                listItems = listItems.Where(x => splitt.All(z => (x.Text + " " + x.SubItems[1].Text + " " + x.SubItems[2].Text).ToLower().Contains(z))).ToArray();
            }

            listView.Items.Clear();
            listView.Items.AddRange(listItems);

            // The old selection comes back only if that user survived the filter; otherwise
            // nothing is selected.
            if (!string.IsNullOrWhiteSpace(selected))
            {
                var matching = listItems.Where(x => x.Name == selected);
                if (matching.Any())
                {
                    matching.First().Selected = true;
                    matching.First().EnsureVisible();
                }
            }
        }

        private ListViewItem getListViewItem(LimitedUser user)
        {
            // Name is the key for restoring the selection, and Tag carries the LimitedUser that
            // the button handlers read back.
            ListViewItem item = new ListViewItem { Name = user.Username, Text = user.Username, Tag = user };

            // The column shows all access entries joined with ", ".
            item.SubItems.Add(string.Join(", ", user.SystemAccess.ToArray()));
            item.SubItems.Add(LanguageConverter.GetMoreFriendlyName(user.Language));

            return item;
        }

        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so this branch does nothing here and
            // the controls are disposed through the base Form.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout only; the captions and label texts set here are replaced with translated
        /// text by the parameterized constructor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(EditLimitedUsers));
            this.cmdLanguage            = new LauncherButton();
            this.cmdSetPassword         = new LauncherButton();
            this.cmdActivate            = new LauncherButton();
            this.cmdCancel              = new LauncherButton();
            this.txtsearch              = new TextBox();
            this.pictureBox1            = new PictureBox();
            this.lblList                = new Label();
            this.lblAccountsToActivate  = new Label();
            this.listAllUsers           = new LauncherListView();
            this.columnUser          = new ColumnHeader();
            this.columnSystemAccess          = new ColumnHeader();
            this.columnLanguage          = new ColumnHeader();
            this.listToActivate         = new LauncherListView();
            this.columnUserToActivate          = new ColumnHeader();
            this.progressLine          = new ProgressLine();
            ((ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // cmdLanguage
            // 
            this.cmdLanguage.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.cmdLanguage.Caption = "LANGUAGE";
            this.cmdLanguage.Checked = false;
            this.cmdLanguage.Description = null;
            this.cmdLanguage.DialogResult = DialogResult.None;
            this.cmdLanguage.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.cmdLanguage.Location = new Point(658, 297);
            this.cmdLanguage.Name = "cmdLanguage";
            this.cmdLanguage.Size = new Size(164, 38);
            this.cmdLanguage.TabIndex = 53;
            this.cmdLanguage.TextAlignment = HorizontalAlignment.Center;
            // 
            // cmdSetPassword
            // 
            this.cmdSetPassword.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.cmdSetPassword.Caption = "SET PASSWORD";
            this.cmdSetPassword.Checked = false;
            this.cmdSetPassword.Description = null;
            this.cmdSetPassword.DialogResult = DialogResult.None;
            this.cmdSetPassword.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.cmdSetPassword.Location = new Point(658, 253);
            this.cmdSetPassword.Name = "cmdSetPassword";
            this.cmdSetPassword.Size = new Size(164, 38);
            this.cmdSetPassword.TabIndex = 52;
            this.cmdSetPassword.TextAlignment = HorizontalAlignment.Center;
            // 
            // cmdActivate
            // 
            this.cmdActivate.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.cmdActivate.Caption = "ACTIVATE";
            this.cmdActivate.Checked = false;
            this.cmdActivate.Description = null;
            this.cmdActivate.DialogResult = DialogResult.None;
            this.cmdActivate.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.cmdActivate.Location = new Point(658, 58);
            this.cmdActivate.Name = "cmdActivate";
            this.cmdActivate.Size = new Size(164, 38);
            this.cmdActivate.TabIndex = 51;
            this.cmdActivate.TextAlignment = HorizontalAlignment.Center;
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.cmdCancel.Caption = "CLOSE";
            this.cmdCancel.Checked = false;
            this.cmdCancel.Description = null;
            this.cmdCancel.DialogResult = DialogResult.None;
            this.cmdCancel.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.cmdCancel.Location = new Point(658, 492);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new Size(164, 38);
            this.cmdCancel.TabIndex = 50;
            this.cmdCancel.TextAlignment = HorizontalAlignment.Center;
            // 
            // txtsearch
            // 
            this.txtsearch.Location = new Point(460, 224);
            this.txtsearch.Name = "txtsearch";
            this.txtsearch.Size = new Size(192, 23);
            this.txtsearch.TabIndex = 48;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new Point(439, 226);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(24, 22);
            this.pictureBox1.TabIndex = 49;
            this.pictureBox1.TabStop = false;
            // 
            // lblList
            // 
            this.lblList.Location = new Point(58, 228);
            this.lblList.Name = "lblList";
            this.lblList.Size = new Size(362, 29);
            this.lblList.TabIndex = 3;
            this.lblList.Text = "label1";
            // 
            // lblAccountsToActivate
            // 
            this.lblAccountsToActivate.Location = new Point(58, 33);
            this.lblAccountsToActivate.Name = "lblAccountsToActivate";
            this.lblAccountsToActivate.Size = new Size(469, 29);
            this.lblAccountsToActivate.TabIndex = 2;
            this.lblAccountsToActivate.Text = "label1";
            // 
            // listAllUsers
            // 
            this.listAllUsers.Columns.AddRange(new ColumnHeader [] { this.columnUser, this.columnSystemAccess, this.columnLanguage });
            this.listAllUsers.FullRowSelect = true;
            this.listAllUsers.HideSelection = false;
            this.listAllUsers.Location = new Point(61, 253);
            this.listAllUsers.MultiSelect = false;
            this.listAllUsers.Name = "listAllUsers";
            this.listAllUsers.Size = new Size(591, 208);
            this.listAllUsers.TabIndex = 1;
            this.listAllUsers.UseCompatibleStateImageBehavior = false;
            this.listAllUsers.View = View.Details;
            // 
            // columnUser
            // 
            this.columnUser.Text = "User";
            this.columnUser.Width = 200;
            // 
            // columnSystemAccess
            // 
            this.columnSystemAccess.Text = "System access";
            this.columnSystemAccess.Width = 200;
            // 
            // columnLanguage
            // 
            this.columnLanguage.Text = "Language";
            this.columnLanguage.Width = 150;
            // 
            // listToActivate
            // 
            this.listToActivate.Columns.AddRange(new ColumnHeader [] { this.columnUserToActivate });
            this.listToActivate.FullRowSelect = true;
            this.listToActivate.HideSelection = false;
            this.listToActivate.Location = new Point(61, 58);
            this.listToActivate.MultiSelect = false;
            this.listToActivate.Name = "listToActivate";
            this.listToActivate.Size = new Size(591, 117);
            this.listToActivate.TabIndex = 0;
            this.listToActivate.UseCompatibleStateImageBehavior = false;
            this.listToActivate.View = View.Details;
            // 
            // columnUserToActivate
            // 
            this.columnUserToActivate.Text = "User";
            this.columnUserToActivate.Width = 500;
            // 
            // progressLine
            // 
            this.progressLine.Location = new Point(-1, 467);
            this.progressLine.Name = "progressLine";
            this.progressLine.Size = new Size(838, 19);
            this.progressLine.TabIndex = 54;
            // 
            // EditLimitedUsers
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.ClientSize = new Size(834, 542);
            this.Controls.Add(this.progressLine);
            this.Controls.Add(this.cmdLanguage);
            this.Controls.Add(this.cmdSetPassword);
            this.Controls.Add(this.cmdActivate);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.txtsearch);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.listAllUsers);
            this.Controls.Add(this.listToActivate);
            this.Controls.Add(this.lblList);
            this.Controls.Add(this.lblAccountsToActivate);
            this.Name = "EditLimitedUsers";
            this.Text = "EditLimitedUsers";
            ((ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
