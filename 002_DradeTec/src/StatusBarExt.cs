/*
 * Reports progress on the Visual Studio status bar and discards any exception the status bar
 * throws, so a progress update never interrupts the caller.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Diagnostics.CodeAnalysis;

using EnvDTE;
using EnvDTE80;
using VSLangProj;


namespace DradeTec
{
    internal static class StatusBarExt
    {
        public static void SetProgress(this EnvDTE.StatusBar sb, bool inProgress, string label, int amountCompleted, int total)
        {
            try
            {
                sb.Progress(inProgress, label, amountCompleted, total);
            }
            catch { }
        }
    }
}
