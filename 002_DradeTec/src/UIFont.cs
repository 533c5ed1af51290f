/*
 * Gives a form the first of three font choices that the system actually has at the requested size,
 * and leaves the form's font unchanged when none does. Each candidate is created and kept only if
 * its name and size come back as asked.
 */
using System.Windows.Forms;
using System.Drawing;

namespace DradeTec
{
    internal class UIFont
    {
        internal static void SetUIFont(Form form)
        {
            Font fontXP = null;
            if (!TryGetFont("Segoe UI", 8.25f, out fontXP) &&
                !TryGetFont("Tahoma", 8.25f, out fontXP) &&
                !TryGetFont("MS Sans Serif", 8f, out fontXP))
            {
                fontXP = null;
            }
            if (null != fontXP)
            {
                Font oldFont = form.Font;
                form.Font = fontXP;
            }
        }

        private static bool TryGetFont(string fontName, float fontSize, out Font newFont)
        {
            newFont = new Font(fontName, fontSize);
            if (newFont.Name == fontName && newFont.Size == fontSize)
            {
                return true;
            }
            newFont = null;
            return false;
        }
    }
}
