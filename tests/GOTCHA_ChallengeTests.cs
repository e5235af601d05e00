/*
 * Checks the GOTCHA_Challenge core without the forms: that puzzles are sized by the arguments and
 * reproducible from the password, and that a stored label order verifies only with the right
 * password and order.
 */
using System;
using System.Drawing;
using System.Linq;
using Xunit;

namespace GOTCHA_Challenge
{
    public class GOTCHA_ChallengeTests
    {
        private static Color[] pixels(Bitmap image)
        {
            // Reads the pixels row by row; with width 60, i = 61 reads pixel (1, 1).
            return Enumerable.Range(0, image.Width * image.Height).Select(i => image.GetPixel(i % image.Width, i / image.Width)).ToArray();
        }

        [Fact]
        public void puzzlesAreSizedAndSeededByThePassword()
        {
            var images = GOTCHA_Challenge.generatePuzzles(1234, 60, 40, 3);
            Assert.Equal(3, images.Length);
            Assert.All(images, image => Assert.Equal(new Size(60, 40), image.Size));
            Assert.Equal(pixels(images[2]), pixels(GOTCHA_Challenge.generatePuzzles(1234, 60, 40, 3)[2]));
            Assert.NotEqual(pixels(images[2]), pixels(GOTCHA_Challenge.generatePuzzles(1235, 60, 40, 3)[2]));
        }

        [Fact]
        public void storedLabelOrderVerifiesOnlyWithItsPassword()
        {
            var labels = new[] { "bat", "cat", "dog", "owl" };
            var lines = GOTCHA_Challenge.storePassword(1234, labels).Split('\n');
            Assert.StartsWith("$2", lines[0]);
            Assert.Equal(labels.OrderBy(l => l), lines.Skip(1).OrderBy(l => l));

            // This is the same shape Authenticate.logIn builds: for each stored label, the image
            // it belongs to, here its index in the original list.
            var permutation = lines.Skip(1).Select(label => Array.IndexOf(labels, label)).ToArray();
            Assert.True(GOTCHA_Challenge.verifyPassword(1234, permutation, lines[0]));
            Assert.False(GOTCHA_Challenge.verifyPassword(1235, permutation, lines[0]));
            // Swapping two entries keeps a valid permutation but gives the wrong order.
            var swapped = (int[])permutation.Clone();
            swapped[0] = permutation[1];
            swapped[1] = permutation[0];
            Assert.False(GOTCHA_Challenge.verifyPassword(1234, swapped, lines[0]));
        }
    }
}
