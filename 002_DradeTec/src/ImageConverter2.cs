/*
 * Converts between System.Drawing images and the COM picture objects that Visual Studio command
 * bar buttons use, and builds two-tone mask bitmaps by replacing chosen colours. It derives from
 * AxHost to reach that class's protected static picture conversion helpers, which its public
 * static methods wrap.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;

namespace DradeTec
{
    class ImageConverter2 : AxHost
    {
        /// <summary>
        /// AxHost's constructor requires a class id string.
        /// </summary>
        public ImageConverter2() : base("59EE46BA-677D-4d20-BF10-8D8067CB8B33") { }

        /// <summary>
        /// Converts an image to an IPicture object for use on Microsoft.VisualStudio.CommandBars.CommandBarButton
        /// .
        /// </summary>
        /// <param name="image">The image to convert.</param>
        /// <returns>An IPicture object.</returns>
        public static stdole.IPictureDisp ImageToIpicture(Image image)
        {
            return (stdole.IPictureDisp)GetIPictureDispFromPicture(image);
        }

        /// <summary>
        /// Converts an IPicture object to an Image object for use with
        /// Windows Forms controls.
        /// </summary>
        /// <param name="picture">The IPicture object to convert.</param>
        /// <returns>An Image object.</returns>
        public static System.Drawing.Image IPictureToImage(stdole.StdPicture picture)
        {
            return GetPictureFromIPicture(picture);
        }

        public static System.Drawing.Image GetMask(System.Drawing.Image image, System.Drawing.Color mask, System.Drawing.Color unmask, params System.Drawing.Color[] toMask)
        {
            if (image == null)
            {
                throw new ArgumentNullException("image");
            }
            if (toMask == null)
            {
                throw new ArgumentNullException("toMask");
            }

            // Copied into a List so that Exists can test each pixel against every listed colour.
            List<Color> colorsToMask = new List<Color>(toMask);

            // Only Color.Empty turns off the unmask pass; any other colour paints every
            // non-matching pixel.
            bool doUnmask = unmask != Color.Empty;

            // Works on a copy, leaving the caller's image unchanged.
            Bitmap img = new Bitmap(image);

            
            for (int row = 0; row < img.Height; row++)
            {
                for (int col = 0; col < img.Width; col++)
                {
                    Color pixel = img.GetPixel(col, row);

                    // Compares A, R, G and B instead of using Color equality, which also compares
                    // name state, so a named colour such as Color.Magenta still matches a pixel
                    // read back as plain ARGB. For example, toMask Magenta with mask Black and
                    // unmask White turns magenta pixels black and all others white.
                    if (colorsToMask.Exists(c => c.R == pixel.R
                        && c.G == pixel.G && c.B == pixel.B && c.A == pixel.A))
                    {
                        img.SetPixel(col, row, mask);
                    }
                    else if (doUnmask)
                    {
                        img.SetPixel(col, row, unmask);
                    }
                }
            }
            return img;
        }

        public static stdole.IPictureDisp GetIPictureDispMask(System.Drawing.Image image, System.Drawing.Color mask, System.Drawing.Color unmask, params System.Drawing.Color[] toMask)
        {
            return ImageToIpicture(GetMask(image, mask, unmask, toMask));
        }
    }
}
