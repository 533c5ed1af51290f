/*
 * Extension methods that set an attribute's value on an EnvDTE code class or code property. Each
 * existing attribute whose FullName matches gets the new value, and a new attribute is added only
 * when none matched.
 */
using EnvDTE;

namespace IxroTro
{
    internal static class EnvDTEExtensions
    {
        public static void SetAttribute(this CodeClass ce, string attributeName, string value)
        {
            bool exists = false;
            foreach (CodeAttribute a in ce.Attributes)
            {
                // The match is an exact, case-sensitive comparison with FullName. The loop does
                // not stop at the first hit, so duplicate attributes all receive the value.
                if (a.FullName == attributeName)
                {
                    a.Value = value;
                    exists = true;
                }
            }

            if (!exists)
                ce.AddAttribute(attributeName, value, null);
        }

        public static void SetAttribute(this CodeProperty cprop, string attributeName, string value)
        {
            bool exists = false;
            foreach (CodeAttribute a in cprop.Attributes)
            {
                // Same rule as the CodeClass overload: every match is updated, and one is added
                // only when nothing matched.
                if (a.FullName == attributeName)
                {
                    a.Value = value;
                    exists = true;
                }
            }

            if (!exists)
                cprop.AddAttribute(attributeName, value, null);
        }

    }
}
