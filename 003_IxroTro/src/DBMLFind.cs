/*
 * Holds a static FindEntity entry point that takes the Visual Studio automation object and a
 * search string.
 */
using EnvDTE80;

namespace IxroTro
{
    class DBMLFind
    {
        public static void FindEntity(DTE2 appObject, string searchString)
        {

        }
    }
}
