/*
 * Runs an account-creation form and then an authentication form, and provides a picture-based
 * password scheme. A numeric password seeds a repeatable generator that draws a set of symmetric
 * inkblot images, so the same password always yields the same images. When storing, the label
 * indices are shuffled with a cryptographic generator, appended to the password digits and hashed
 * with BCrypt, and the labels follow the hash in shuffled order. Verifying rebuilds the same digit
 * string from the password and a given order and checks it against that hash.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Security.Cryptography;

namespace GOTCHA_Challenge
{
    using BCrypt = BCrypt.Net.BCrypt;

    static class GOTCHA_Challenge
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Application.Run blocks until the form closes, so authentication only starts after
            // the account form is closed.
            Application.Run(new Create_Account());
            Application.Run(new Authenticate());
        }

        public static Bitmap[] generatePuzzles(int pwd, int width = 500, int height = 500, int n = 10)
        {
            // Seeding with pwd makes the drawing sequence repeatable: equal pwd, width, height and
            // n give the same bitmaps in the same order.
            var random = new Random(pwd);
            Bitmap[] images = new Bitmap[n];
            for (int i = 0; i < n; i++)
            {
                images[i] = generateInkblot(width, height, random);
            }
            return images;
        }

        /// <summary>
        /// Verify that the user entered the images in the right order. If yes, then return true; else return false.
        /// </summary>
        public static bool verifyPassword(int pwd, int[] permutation, string pwdHashBCrypt)
        {
            string pwd_string = pwd.ToString();
            foreach (var number in permutation)
            {
                // Indices are appended without separators, exactly as storePassword does, e.g. pwd
                // 42 with order {1,0,2} gives "42102".
                pwd_string += number;
            }

            return BCrypt.Verify(pwd_string, pwdHashBCrypt);
        }

        public static string storePassword(int pwd, string[] labels)
        {
            var r = new RNGCryptoServiceProvider();

            string pwd_string = pwd.ToString();

            // generate permutation
            int[] permutation = new int[labels.Length];

            for (int i = 0; i < labels.Length; i++)
                permutation[i] = i;

            // OrderBy takes one random key per element and sorts by it, which shuffles the
            // indices.
            permutation = permutation.OrderBy(x => nextSecureInt(r)).ToArray();
            r.Dispose();

            // generate string that is permuted.
            string annotationString = "";

            for (int i = 0; i < labels.Length; i++)
            {
                pwd_string += permutation[i];

                annotationString += "\n" + labels[permutation[i]];
            }

            // return BCrypt hash + permuted labels as string
            return BCrypt.HashPassword(pwd_string, BCrypt.GenerateSalt(15)) + annotationString;
        }

        private static int nextSecureInt(RandomNumberGenerator rng)
        {
            byte[] bytes = new byte[4];
            rng.GetBytes(bytes);
            // Reads the four random bytes as a signed int, so sort keys span the whole int range,
            // negatives included.
            return BitConverter.ToInt32(bytes, 0);
        }

        private static Bitmap generateInkblot(int width, int height, Random r)
        {
            // the ink blot is an image consisting of the union of a number of randomly generated bullets.
            Bitmap inkblot = new Bitmap(width, height);
            Matrix m = new Matrix();
            Graphics g = Graphics.FromImage(inkblot);
            g.Clear(Color.White);

            int nLines = 40;
            Brush[] brushes = { Brushes.Black, Brushes.Purple, Brushes.Green, Brushes.Red, Brushes.Yellow, Brushes.Pink, Brushes.DeepPink, Brushes.DarkRed, Brushes.LightBlue, Brushes.Blue, Brushes.Orange };

            // write n lines
            for (int i = 0; i < nLines; i++)
            {
                int start1x = r.Next(0, width), start1y = r.Next(0, height);
                int start2x = r.Next(0, width), start2y = r.Next(0, height);

                var brush = brushes[r.Next(0, brushes.Length-1)];

                g.FillEllipse(brush, start1x, start1y, 60, 60);
                // Mirrors across the vertical centre: x becomes width - x - 60, e.g. width 500 and
                // x 100 give 340, which keeps every blot left-right symmetric.
                g.FillEllipse(brush, width - start1x-60, start1y, 60, 60);

                // Only the first 20 of the 40 passes add the tilted ellipses and small dots.
                if (i < nLines / 2)
                {
                    var angle1 = r.Next(-45, 45);

                    m.Reset();
                    brush = brushes[r.Next(0, brushes.Length-1)];
                    m.RotateAt(angle1, new PointF(start1x + 30, start1y + 10 - 15));
                    g.Transform = m;
                    g.FillEllipse(brush, start1x, start1y + 10, 60, 30);

                    m.Reset();
                    // Uses the opposite angle about the mirrored pivot, so the tilted pair stays
                    // symmetric.
                    m.RotateAt(-angle1, new PointF(width - start1x - 30, start1y + 10 - 15));
                    g.Transform = m;
                    g.FillEllipse(brush, width - start1x - 60, start1y + 10, 60, 30);

                    // Clears the rotation so the small dots are drawn upright.
                    g.ResetTransform();
                    brush = brushes[r.Next(0, brushes.Length-1)];
                    g.FillEllipse(brush, start2x, start2y, 20, 20);
                    g.FillEllipse(brush, width - start2x - 20, start2y, 20, 20);

                }
            }
            // Frees the matrix and graphics, while the returned bitmap belongs to the caller.
            m.Dispose();
            g.Dispose();

            return inkblot;
        }
    }
}
