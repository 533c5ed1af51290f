/*
 * Sets a form's font to the first of Segoe UI 8.25, Tahoma 8.25 or MS Sans Serif 8 that the system
 * provides, and leaves it unchanged when none is available.
 */
using System.Windows.Forms;
using System.Drawing;


namespace IxroTro
{
    class UIFont
    {
        internal static void SetUIFont(Form form)
        {
            Font newFont = null;

            if (!TryGetFont("Segoe UI", 8.25f, out newFont))
                if (!TryGetFont("Tahoma", 8.25f, out newFont))
                    if (!TryGetFont("MS Sans Serif", 8f, out newFont))
                        newFont = null;

            if (newFont != null)
            {
                Font oldFont = form.Font;
                form.Font = newFont;
            }
        }

        private static bool TryGetFont(string fontName, float fontSize, out Font newFont)
        {
            // GDI+ substitutes another family when the requested one is missing, so comparing the
            // created font's Name and Size with the request shows whether it exists.
            newFont = new Font(fontName, fontSize);

            if ((newFont.Name == fontName) && (newFont.Size == fontSize))
                return true;
            else
            {
                newFont = null;
                return false;
            }
        }
    }
}
