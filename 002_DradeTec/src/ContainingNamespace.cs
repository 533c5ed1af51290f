/*
 * Wraps one CodeDOM namespace, which the constructor adds to the compile unit straight away.
 * AddClass returns an OptionalRequiredInterfaceClass builder for each new class name, and that
 * builder places its types in the namespace later.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;

namespace DradeTec
{
    internal class ContainingNamespace
    {
        private CodeNamespace _codeNamespace;
        private List<string> _classNames;

        public ContainingNamespace(string namespaceName, CodeCompileUnit codeUnit)
        {
            _codeNamespace = new CodeNamespace(namespaceName);
            codeUnit.Namespaces.Add(_codeNamespace);
        }

        public OptionalRequiredInterfaceClass AddClass(string className, string inheritType)
        {
            if (_classNames == null)
            {
                _classNames = new List<string>();
            }
            if (!_classNames.Contains(className))
            {
                var optRequiredClass = new OptionalRequiredInterfaceClass(className, _codeNamespace, inheritType);
                _classNames.Add(className);
                return optRequiredClass;
            }
            // A name already added here yields null, so callers must check the result; names are
            // compared case-sensitively.
            return null;
        }

    }
}
