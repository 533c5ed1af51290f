/*
 * Sets an attribute on a Visual Studio code-model class or property. Every existing attribute
 * whose FullName equals the given name gets the new value, and a new attribute is added only when
 * none matched.
 */
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Windows.Forms;

using EnvDTE;
using EnvDTE80;
using Extensibility;
using VSLangProj;

namespace DradeTec
{
    internal static class EnvDTEExtensions
    {
        public static void SetAttribute(this CodeClass ce, string attributeName, string value)
        {
            var attrExists = false;

            foreach (CodeAttribute attr in ce.Attributes)
            {
                // This is an exact, case-sensitive comparison with FullName, so the caller must
                // pass the name in that form.
                if (attr.FullName == attributeName)
                {
                    attr.Value = value;
                    attrExists = true;
                }
            }

            if (!attrExists)
            {
                ce.AddAttribute(attributeName, value);
            }
        }

        public static void SetAttribute(this CodeProperty cprop, string attributeName, string value)
        {
            var attrExists = false;

            foreach (CodeAttribute attr in cprop.Attributes)
            {
                if (attr.FullName == attributeName)
                {
                    attr.Value = value;
                    attrExists = true;
                }
            }

            if (!attrExists)
            {
                cprop.AddAttribute(attributeName, value);
            }
        }
    }
}
