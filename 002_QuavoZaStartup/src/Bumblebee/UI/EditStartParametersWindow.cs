/*
 * Shows a dialog with one editor for each property of a start-parameters object that
 * CommandLineParser returns with its attribute, except a property named "Help", and writes the
 * edits back only when OK is pressed. FillEditors calls GetControls for each property, and it
 * builds a checkbox, a combo box, or a label with a text box, stacking them down the panel through
 * a shared top position. Each writable editor keeps in its Tag an Action that copies its value
 * into the property. CommitAndClose runs those Actions, and WasCanceled becomes false only if all
 * of them succeed, so callers read it after the window closes.
 */
using QuavoZa.Startup.Bumblebee.CommandLineStuff;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace QuavoZa.Startup.Bumblebee.UI
{
    public class EditStartParametersWindow : BaseForm
    {
        /// <summary>
        /// The object being edited; the Tag Actions write into this instance through reflection.
        /// </summary>
        private object _startParameters;
        private IContainer components;
        private Panel panelParameters;
        private LauncherButton buttonCancel;
        private Label lblCaption;
        private LauncherButton buttonOK;
        private Label lblversion;

        /// <summary>
        /// Runs only InitializeComponent, so _startParameters stays null and no editors are built.
        /// </summary>
        public EditStartParametersWindow()
        {
            InitializeComponent();
        }

        public EditStartParametersWindow(object startParameters)
        {
            InitializeComponent();
            _startParameters = startParameters;
            // The same translated text is used for both the title bar and the header label.
            var cap = StartupTranslator.GetText("{<Edit>} start parameters¤");
            this.Text = cap;
            LabelHelper.SetTextAndStyle(lblCaption, cap, LabelHelper.LabelStyleEnum.Header1);
            LabelHelper.SetTextAndStyle(lblversion, Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                LabelHelper.LabelStyleEnum.Text);
            buttonCancel.Caption = StartupTranslator.GetText("{<Cancel>}¤").ToUpper();
            buttonCancel.TextAlignment = HorizontalAlignment.Center;
            buttonCancel.Click += (s, e) => Close();
            buttonOK.Caption = StartupTranslator.GetText("{<OK>}¤").ToUpper();
            buttonOK.TextAlignment = HorizontalAlignment.Center;
            buttonOK.Click += (s, e) => CommitAndClose();
            this.AcceptButton = buttonOK;
            // Clicking the header rebuilds every editor from the current property values, which
            // discards edits not yet committed.
            lblCaption.Click += (s, e) => FillEditors();
            FillEditors();
            // Set last, so closing by Cancel or by the window frame counts as canceled; only a
            // successful CommitAndClose clears it.
            WasCanceled = true;
        }

        public bool WasCanceled { get; private set; }

        /// <summary>
        /// i is the running top position in pixels, starting at 1 and passed by ref so each
        /// GetControls call moves it down; ordering by attribute description puts editors in
        /// alphabetical order of their labels.
        /// </summary>
        private void FillEditors()
        {
            var i = 1;
            List<Control> addedControls = new List<Control>();
            foreach (var item in CommandLineParser.GetPropertiesWithAttribute(_startParameters)
                .Where((x) => x.Key.Name != "Help")
                .OrderBy((x) => x.Value.Description).ToArray())
            {
                addedControls.AddRange(GetControls(_startParameters, item.Key, item.Value, 0, panelParameters.Width - 100, ref i));
            }
            // The old controls are captured before Clear and disposed only after the new ones are
            // in place, because Clear removes controls without disposing them.
            var removedControls = panelParameters.Controls.Cast<Control>().ToArray();
            panelParameters.Controls.Clear();
            panelParameters.Controls.AddRange(addedControls.ToArray());
            foreach (var control in removedControls)
            {
                control.Dispose();
            }
        }

        /// <summary>
        /// Example: with top = 1, a bool property puts a 30 px checkbox at y = 1 and leaves top at
        /// 1 + 30 + 20 = 51; any other type puts an 18 px label at y = 1, the editor at y = 19, and
        /// leaves top at 19 + editor height + 20.
        /// </summary>
        private Control[] GetControls(object instance, PropertyInfo property, CommandLineAttribute attribute, int left,
            int width, ref int top)
        {
            List<Control> controls = new List<Control>();

            if (property.PropertyType == typeof(bool))
            {
                var checkBox = new CheckBox()
                {
                    Text = attribute.Description,
                    Checked = (bool)property.GetValue(instance),
                    Bounds = new Rectangle(left, top, width, 30)
                };
                // Read-only properties are shown disabled and get no Tag, so CommitAndClose skips
                // them.
                if (property.CanWrite)
                {
                    checkBox.Tag =
                        new Action(() => property.SetValue(instance, checkBox.Checked));
                }
                else
                {
                    checkBox.Enabled = false;
                }
                LabelHelper.SetControlFontAndColor(checkBox);
                top += 30;
                controls.Add(checkBox);
            }
            else
            {
                var descriptionLabel = new System.Windows.Forms.Label()
                {
                    AutoSize = false,
                    Bounds = new Rectangle(left, top, width, 18)
                };
                LabelHelper.SetTextAndStyle(descriptionLabel, attribute.Description, LabelHelper.LabelStyleEnum.Text);
                top += 18;
                controls.Add(descriptionLabel);
                if (property.PropertyType.IsEnum)
                {
                    //Combobox

                    var cmb = new ComboBox() { Location = new Point(left, top), Width = width };
                    top += cmb.Height;
                    cmb.DropDownStyle = ComboBoxStyle.DropDownList;
                    var enumArray = Enum.GetNames(property.PropertyType);
                    cmb.Items.AddRange(enumArray);
                    // The current value's ToString must equal one of the enum's names, because
                    // First throws if no name matches.
                    cmb.SelectedItem = enumArray.First((x) => x == property.GetValue(instance).ToString());
                    if (property.CanWrite)
                    {
                        // Parses the selected name back into the enum type when the dialog
                        // commits.
                        cmb.Tag =
                            new Action(() => property.SetValue(instance, Enum.Parse(property.PropertyType, cmb.Text)));
                    }
                    else
                    {
                        cmb.Enabled = false;
                    }
                    controls.Add(cmb);
                }
                else
                {
                    //Textbox

                    TextBox textBox = new TextBox() { Location = new Point(left, top), Width = width };
                    // A null value is shown as an empty box.
                    textBox.Text = (property.GetValue(instance) ?? String.Empty).ToString();
                    top += textBox.Height;
                    if (property.CanWrite)
                    {
                        if (property.PropertyType == typeof(string))
                        {
                            textBox.Tag =
                            new Action(() => property.SetValue(instance, textBox.Text));
                        }
                        else
                        {
                            // Any other type is parsed as a long and then converted, so "42"
                            // becomes int 42 for an int property; text that is not an integer, or
                            // that is out of range for the target type, throws during commit, and
                            // CommitAndClose handles that exception.
                            textBox.Tag =
                                new Action(() => property.SetValue(instance, Convert.ChangeType(long.Parse(textBox.Text), property.PropertyType)));
                        }
                    }
                    else
                    {
                        textBox.Enabled = false;
                    }
                    controls.Add(textBox);
                }
            }
            // A fixed 20 px gap separates one property's editors from the next.
            top += 20;

            return controls.ToArray();
        }

        private void CommitAndClose()
        {
            // Snapshots every writable attributed property before any write, including Help, so a
            // failed commit can restore all of them.
            var before = CommandLineParser.GetPropertiesWithAttribute(_startParameters).Where(x => x.Key.CanWrite)
                .Select(x => new KeyValuePair<PropertyInfo, object>(x.Key, x.Key.GetValue(_startParameters))).ToArray();
            try
            {
                // Runs the Actions in panel order; labels and disabled editors have no Action and
                // are skipped.
                foreach (Control item in panelParameters.Controls)
                {
                    if (item.Tag is Action)
                    {
                        ((Action)item.Tag)();
                    }
                }
                // Reached only when every Action has run without throwing.
                this.WasCanceled = false;
                this.Close();
            }
            catch (Exception ex)
            {
                // If a write-back fails, the values written before it are put back, the message is
                // shown and the dialog stays open with WasCanceled still true.
                foreach (var value in before)
                {
                    value.Key.SetValue(_startParameters, value.Value);
                }
                MessageBox.Show(this, ex.Message, "QuavoZa", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.panelParameters = new System.Windows.Forms.Panel();
            this.buttonCancel = new QuavoZa.Startup.Bumblebee.UI.LauncherButton();
            this.lblCaption = new System.Windows.Forms.Label();
            this.buttonOK = new QuavoZa.Startup.Bumblebee.UI.LauncherButton();
            this.lblversion = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // panelParameters
            // 
            this.panelParameters.AutoScroll = true;
            this.panelParameters.Location = new System.Drawing.Point(12, 72);
            this.panelParameters.Name = "panelParameters";
            this.panelParameters.Size = new System.Drawing.Size(810, 405);
            this.panelParameters.TabIndex = 0;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Caption = null;
            this.buttonCancel.Checked = false;
            this.buttonCancel.Description = null;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.None;
            this.buttonCancel.Location = new System.Drawing.Point(687, 483);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(135, 33);
            this.buttonCancel.TabIndex = 4;
            this.buttonCancel.TextAlignment = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // lblCaption
            // 
            this.lblCaption.Location = new System.Drawing.Point(12, 33);
            this.lblCaption.Name = "lblCaption";
            this.lblCaption.Size = new System.Drawing.Size(519, 36);
            this.lblCaption.TabIndex = 3;
            // 
            // buttonOK
            // 
            this.buttonOK.Caption = null;
            this.buttonOK.Checked = false;
            this.buttonOK.Description = null;
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.None;
            this.buttonOK.Location = new System.Drawing.Point(546, 483);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(135, 33);
            this.buttonOK.TabIndex = 5;
            this.buttonOK.TextAlignment = System.Windows.Forms.HorizontalAlignment.Left;
            // 
            // lblversion
            // 
            this.lblversion.Location = new System.Drawing.Point(9, 498);
            this.lblversion.Name = "lblversion";
            this.lblversion.Size = new System.Drawing.Size(121, 18);
            this.lblversion.TabIndex = 6;
            this.lblversion.Text = "label2";
            // 
            // EditStartParametersWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(834, 542);
            this.Controls.Add(this.lblversion);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.panelParameters);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.lblCaption);
            this.Name = "EditStartParametersWindow";
            this.Text = "EditStartParametersWindow";
            this.ResumeLayout(false);
        }
    }
}
