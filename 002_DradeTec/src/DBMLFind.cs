/*
 * Declares a static search entry point that takes the environment automation object and a search
 * string.
 */
using EnvDTE;
using EnvDTE80;

namespace DradeTec
{
    internal class DBMLFind
    {
        public static void FindEntity(DTE2 appObject, string searchString)
        { 
        }
    }
}
