/*
 * Shows a modal window listing command-line options: ShowCommandLineHelp<T> reads the option
 * attributes for T, sorts them by name, lays each one out as aligned text using WrapDescription,
 * and puts the whole text in a read-only text box. The constructor styles the caption and wires
 * the exit button to close the form.
 */
using QuavoZa.Startup.Bumblebee.CommandLineStuff;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace QuavoZa.Startup.Bumblebee.UI
{
    public partial class CommandLineHelp : BaseForm
    {

        public CommandLineHelp()
        {
            InitializeComponent();

            lblCaption.Font = UIConstants.Header1Font;
            lblCaption.Text = "Command line arguments";
            lblCaption.ForeColor = UIConstants.TextColor;

            buttonExit.TextAlignment = HorizontalAlignment.Center;
            buttonExit.Caption = "EXIT";
            buttonExit.Click += (s, e) => Close();

            // Enter and Escape both reach the exit button through PerformClick, which raises Click
            // and so closes the form.
            AcceptButton = buttonExit;
            CancelButton = buttonExit;
                
        }
        /// <summary>
        /// Greedy word wrap: a word joins the current line unless current length + word length + 1
        /// exceeds maxLength (57 + 3 + 1 = 61 &gt; 60 starts a new line). Words are never split,
        /// and the join puts indent spaces before every line after the first.
        /// </summary>
        private static string WrapDescription(string description, int maxLength, int indent)
        {
            var words = description.Split(' ');

            var lines = new List<string>();
            // The first line starts empty, so it begins with a space, and that space counts toward
            // the limit.
            lines.Add(string.Empty);
            foreach (var word in words)
            {
                if (lines[lines.Count - 1].Length + word.Length + 1 > maxLength)
                {
                    lines.Add(word);
                }
                else
                {
                    lines[lines.Count - 1] += " " + word;
                }
            }
            return string.Join(Environment.NewLine + new string(' ', indent), lines.ToArray()); 
        }
        public static void ShowCommandLineHelp<T>(IWin32Window owner)
        {
            using var form = new CommandLineHelp();
            List<string> lines = new List<string>();
            // Options appear in alphabetical order of their long name.
            foreach (var param in CommandLineParser.GetAttributes<T>().OrderBy(x=>x.Name))
            {
                // "  -" (3 characters), the flag padded to 6, " -" (2), the name padded to 30 and
                // a space (1) add up to 42 characters. The description's leading space puts its
                // text at column 43. This matches the indent given for wrapped lines and for
                // "Example usage:", while examples sit at 48.
                lines.Add("  -" + param.Flag.PadRight(6) + " -" + param.Name.PadRight(30, ' ') + " " + WrapDescription(param.Description, 60, 43));
                if (param.Examples.Any())
                    lines.Add(new string(' ',43) + "Example usage:");
                foreach(var x in param.Examples)
                    lines.Add(new string(' ', 48) + x);
                lines.Add(string.Empty);
            }
            form.txtArguments.Text = string.Join(Environment.NewLine, lines.ToArray());
            // The using declaration disposes the form once the modal dialog returns.
            form.ShowDialog(owner);
        }
    }
}
