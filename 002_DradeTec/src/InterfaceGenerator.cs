/*
 * Collects generated types into one CodeDOM compile unit and writes it out as C# or Visual Basic
 * source. Namespaces returns one ContainingNamespace per name, creating and registering it on the
 * first request, and classes are added through it. Each Generate method writes whatever the unit
 * holds at that moment, so it should be called once all the classes are complete.
 */
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;

namespace DradeTec
{
    internal class InterfaceGenerator
    {
        private CodeCompileUnit _codeUnit;
        private Dictionary<string, ContainingNamespace> _namespaces;

        public InterfaceGenerator()
        {
            _codeUnit = new CodeCompileUnit();
            _namespaces = new Dictionary<string, ContainingNamespace>();
        }

        public ContainingNamespace Namespaces(string namespaceName)
        {
            // A null name is stored under the empty string, so null and "" share one namespace.
            if (string.IsNullOrEmpty(namespaceName))
            {
                namespaceName = string.Empty;
            }
            if (_namespaces.ContainsKey(namespaceName))
            {
                return _namespaces[namespaceName];
            }

            var cNameSpace = new ContainingNamespace(namespaceName, _codeUnit);
            _namespaces.Add(namespaceName, cNameSpace);
            return cNameSpace;
        }

        public void GenerateCSCode(string filename)
        {
            var provider = new Microsoft.CSharp.CSharpCodeProvider();

            // The StreamWriter overwrites any existing file at filename.
            using (StreamWriter sw = new StreamWriter(filename))
            {
                provider.GenerateCodeFromCompileUnit(_codeUnit, sw,
                    new CodeGeneratorOptions() { BlankLinesBetweenMembers = false, BracingStyle = "C" });
                sw.Flush();
                sw.Close();
            }
        }

        public void GenerateVBCode(string filename)
        {
            var provider = new Microsoft.VisualBasic.VBCodeProvider();

            using (StreamWriter sw = new StreamWriter(filename))
            {
                provider.GenerateCodeFromCompileUnit(_codeUnit, sw,
                    new CodeGeneratorOptions() { BlankLinesBetweenMembers = false, BracingStyle = "C" });
                sw.Flush();
                sw.Close();
            }
        }
    }
}
