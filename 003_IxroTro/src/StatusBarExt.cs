/*
 * Adds a SetProgress extension to the Visual Studio status bar that caps the completed amount at
 * the total and ignores any exception the bar raises.
 */
using System;
using EnvDTE;

namespace IxroTro
{
    static class StatusBarExt
    {
        public static void SetProgress(this StatusBar sb, bool inProgress, string label, int amountCompleted, int total)
        {
            if (amountCompleted > total)
            {
                amountCompleted = total;
            }
            try
            {
                sb.Progress(inProgress, label, amountCompleted, total);
            }
            catch
            { }
        }
    }
}
