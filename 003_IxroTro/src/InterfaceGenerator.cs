/*
 * Collects generated interface classes into a single CodeDOM compile unit, grouped by namespace,
 * and writes that unit out as C# or VB.NET source. Callers first obtain a namespace through
 * Namespaces, then add and complete classes in it, and finally call GenerateCSCode or
 * GenerateVBCode. All namespaces share one compile unit, so a single write emits every namespace
 * together.
 */
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using Microsoft.CSharp;

namespace IxroTro
{
    class InterfaceGenerator
    {
        /// <summary>
        /// Every ContainingNamespace created here adds its CodeNamespace to this unit.
        /// </summary>
        private CodeCompileUnit _codeUnit;
        /// <summary>
        /// Keyed by namespace name, so each name maps to exactly one CodeNamespace in the unit.
        /// </summary>
        private Dictionary<string, ContainingNamespace> _namespaces;

        public InterfaceGenerator()
        {
            _codeUnit = new CodeCompileUnit();
            _namespaces = new Dictionary<string, ContainingNamespace>();
        }

        /// <summary>
        /// Create an instance, or retrieve an existing namespace
        /// </summary>
        public ContainingNamespace Namespaces(string namespaceName)
        {
            // Null and empty names both become the empty key, so they share one namespace entry.
            if (string.IsNullOrEmpty(namespaceName))
            {
                namespaceName = string.Empty;
            }
            // Returning the existing entry matters because constructing a ContainingNamespace
            // registers a new CodeNamespace in the compile unit. A second construction for the
            // same name would emit that namespace twice.
            if (_namespaces.ContainsKey(namespaceName))
            {
                return _namespaces[namespaceName];
            }
            else
            {
                ContainingNamespace newNamespace = new ContainingNamespace(namespaceName, _codeUnit);
                _namespaces.Add(namespaceName, newNamespace);
                return newNamespace;
            }
        }

        /// <summary>
        /// Write the interface source code to a C# source file
        /// </summary>
        public void GenerateCSCode(string filename)
        {
            // The StreamWriter replaces any existing file at filename. The "C" bracing style puts
            // each opening brace on its own line.
            CSharpCodeProvider provider = new CSharpCodeProvider();
            using (System.IO.StreamWriter stream = new System.IO.StreamWriter(filename))
            {
                provider.GenerateCodeFromCompileUnit
                (
                    _codeUnit,
                    stream,
                    new CodeGeneratorOptions() { BlankLinesBetweenMembers = false, BracingStyle = "C" }
                );
                stream.Flush();
                stream.Close();
            }
        }

        /// <summary>
        /// Write the interface source code to a VB.Net source file
        /// </summary>
        public void GenerateVBCode(string filename)
        {
            // Renders the same compile unit through the Visual Basic provider, with the same
            // generator options as GenerateCSCode.
            Microsoft.VisualBasic.VBCodeProvider provider = new Microsoft.VisualBasic.VBCodeProvider();
            using (System.IO.StreamWriter stream = new System.IO.StreamWriter(filename))
            {
                provider.GenerateCodeFromCompileUnit
                (
                    _codeUnit,
                    stream,
                    new CodeGeneratorOptions() { BlankLinesBetweenMembers = false, BracingStyle = "C" }
                );
                stream.Flush();
                stream.Close();
            }
        }
    }
}
