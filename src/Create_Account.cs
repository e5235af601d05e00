/*
 * Sets up the account. The typed number is the password, and its inkblots are shown through the
 * shared showPuzzles with a free-text box under each one. Create Account then writes what
 * storePassword returns for that number and the typed labels into password.txt, which Authenticate
 * reads later. Show inkblots must be pressed first; until then there are no boxes and Create
 * Account does nothing.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace GOTCHA_Challenge
{
    class Create_Account : Form
    {
        public const string PasswordFile = "password.txt";

        private TextBox passwordBox = new TextBox { Left = 10, Top = 12, Width = 150 };
        private FlowLayoutPanel puzzlePanel = new FlowLayoutPanel { Left = 10, Top = 45, Width = 1100, Height = 520, AutoScroll = true };
        private TextBox[] labelBoxes = new TextBox[0];
        private int pwd;

        public Create_Account()
        {
            Text = "Create Account";
            ClientSize = new Size(1120, 610);
            var showButton = new Button { Text = "Show inkblots", Left = 170, Top = 10, Width = 120 };
            var createButton = new Button { Text = "Create Account", Left = 10, Top = 575, Width = 120 };
            showButton.Click += (sender, e) => labelBoxes = showPuzzles(passwordBox.Text, puzzlePanel, out pwd, () => new TextBox());
            createButton.Click += (sender, e) => createAccount();
            Controls.AddRange(new Control[] { passwordBox, showButton, puzzlePanel, createButton });
        }

        /// <summary>
        /// Show the inkblots of the typed password in the panel, each with an input under it; returns the inputs in image order.
        /// </summary>
        internal static T[] showPuzzles<T>(string password, Control panel, out int pwd, Func<T> newInput) where T : Control
        {
            // Each earlier cell is disposed along with its image before the panel is cleared;
            // Controls[0] is the PictureBox because cells built below always add it first.
            foreach (var cell in panel.Controls.OfType<Control>().ToArray())
            {
                ((PictureBox)cell.Controls[0]).Image.Dispose();
                cell.Dispose();
            }
            panel.Controls.Clear();
            // On a non-number, pwd is 0 and the empty result leaves the caller with no inputs.
            if (!int.TryParse(password, out pwd))
            {
                MessageBox.Show("The password must be a number.");
                return new T[0];
            }

            // ToArray runs the lazy Select at once, so cells are added to the panel in image order
            // and input i sits under image i.
            return GOTCHA_Challenge.generatePuzzles(pwd).Select(image =>
            {
                var input = newInput();
                input.Width = 200;
                var cell = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, Width = 206, Height = 240 };
                cell.Controls.Add(new PictureBox { Image = image, SizeMode = PictureBoxSizeMode.Zoom, Width = 200, Height = 200 });
                cell.Controls.Add(input);
                panel.Controls.Add(cell);
                return input;
            }).ToArray();
        }

        private void createAccount()
        {
            if (labelBoxes.Length == 0)
            {
                return;
            }
            File.WriteAllText(PasswordFile, GOTCHA_Challenge.storePassword(pwd, labelBoxes.Select(box => box.Text).ToArray()));
            Close();
        }
    }
}
