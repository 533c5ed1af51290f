/*
 * Wraps one CodeDOM namespace, which joins the shared compile unit as soon as it is constructed,
 * and creates interface-class builders inside it, handing out each class name once.
 */
using System.CodeDom;
using System.Collections.Generic;

namespace IxroTro
{
    class ContainingNamespace
    {
        private CodeNamespace _codeNamespace;
        private List<string> _classNames;

        public ContainingNamespace(string namespaceName, CodeCompileUnit codeUnit)
        {
            _codeNamespace = new CodeNamespace(namespaceName);
            codeUnit.Namespaces.Add(_codeNamespace);
        }

        /// <summary>
        /// Add a required/optional interface class to the namespace
        /// </summary>
        public OptionalRequiredInterfaceClass AddClass(string className, string inheritType)
        {
            // The name list is created on first use. A repeated className returns null instead of
            // a builder, so callers must check for null.
            if (_classNames == null) { _classNames = new List<string>(); }
            if (!_classNames.Contains(className))
            {
                // The builder only keeps a reference to the namespace. Its types are added later,
                // by ValidateAndComplete.
                OptionalRequiredInterfaceClass newClass = new OptionalRequiredInterfaceClass(className, _codeNamespace, inheritType);
                _classNames.Add(className);
                return newClass;
            }
            return null;
        }
    }
}
