/*
 * Checks a login against the account saved by Create_Account. On load it reads the password file,
 * whose first line is the stored hash and whose other lines are the labels. Show inkblots redraws
 * the typed number's inkblots through Create_Account.showPuzzles, with a dropdown of the stored
 * labels under each one. Log in turns the chosen labels into a permutation and passes it, the
 * parsed number and the hash to GOTCHA_Challenge.verifyPassword.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace GOTCHA_Challenge
{
    class Authenticate : Form
    {
        private TextBox passwordBox = new TextBox { Left = 10, Top = 12, Width = 150 };
        private FlowLayoutPanel puzzlePanel = new FlowLayoutPanel { Left = 10, Top = 45, Width = 1100, Height = 520, AutoScroll = true };
        /// <summary>
        /// Starts empty, so until Show inkblots is pressed the login loop has no choices to check.
        /// </summary>
        private ComboBox[] labelChoices = new ComboBox[0];
        private string hash;
        private string[] labels;
        /// <summary>
        /// Set by showPuzzles from the typed text; it is 0 when the text is not a number.
        /// </summary>
        private int pwd;

        public Authenticate()
        {
            Text = "Authenticate";
            ClientSize = new Size(1120, 610);
            var showButton = new Button { Text = "Show inkblots", Left = 170, Top = 10, Width = 120 };
            var loginButton = new Button { Text = "Log in", Left = 10, Top = 575, Width = 120 };
            showButton.Click += (sender, e) => labelChoices = Create_Account.showPuzzles(passwordBox.Text, puzzlePanel, out pwd, newChoice);
            loginButton.Click += (sender, e) => logIn();
            Controls.AddRange(new Control[] { passwordBox, showButton, puzzlePanel, loginButton });
            Load += (sender, e) => readAccount();
        }

        private void readAccount()
        {
            if (!File.Exists(Create_Account.PasswordFile))
            {
                MessageBox.Show("No account has been created.");
                Close();
                return;
            }
            // The labels keep their file order, which the permutation built in logIn indexes into.
            var lines = File.ReadAllText(Create_Account.PasswordFile).Split('\n');
            hash = lines[0];
            labels = new string[lines.Length - 1];
            Array.Copy(lines, 1, labels, 0, labels.Length);
        }

        private ComboBox newChoice()
        {
            var choice = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            choice.Items.AddRange(labels);
            return choice;
        }

        private void logIn()
        {
            // permutation[k] is the image index given stored label k. For example, stored labels
            // [cat, bat] with image 0 set to bat and image 1 set to cat give [1, 0]. A label that
            // no image picked stays -1, and if two images pick the same label the later image
            // wins.
            var permutation = Enumerable.Repeat(-1, labels.Length).ToArray();
            for (int j = 0; j < labelChoices.Length; j++)
            {
                if (labelChoices[j].SelectedIndex < 0)
                {
                    MessageBox.Show("Pick a label for every inkblot.");
                    return;
                }
                permutation[labelChoices[j].SelectedIndex] = j;
            }
            MessageBox.Show(GOTCHA_Challenge.verifyPassword(pwd, permutation, hash) ? "Authenticated." : "Not authenticated.");
        }
    }
}
