/*
 * Builds source code with CodeDom, using a compile unit that holds one namespace. AddClass puts
 * partial classes into that namespace, each containing a nested class named ExtendedProperties.
 * EPClass wraps that nested declaration and adds public constant fields and comments to it.
 * GenerateCSCode or GenerateVBCode then writes the shared tree as C# or VB, so only members added
 * before a call appear in that call's output. CodeLanguage maps a set of language identifier
 * strings to file extensions.
 */
using System;
using System.IO;
using System.CodeDom.Compiler;
using System.CodeDom;
using Microsoft.CSharp;
using Microsoft.VisualBasic;


namespace DradeTec
{
    class ExtendedPropertyClassGen
    {
        /// <summary>
        /// Root of the tree that both generator methods write; every class goes into the single
        /// _namespace added to it in the constructor.
        /// </summary>
        private CodeCompileUnit _codeUnit;
        private CodeNamespace _namespace;

        public ExtendedPropertyClassGen(string nameSpace)
        {
            _codeUnit = new CodeCompileUnit();
            _namespace = new CodeNamespace(nameSpace);
            _codeUnit.Namespaces.Add(_namespace);
        }

        /// <summary>
        /// Overwrites the file if it exists; the "C" bracing style puts each opening brace on its
        /// own line.
        /// </summary>
        public void GenerateCSCode(string filename)
        {
            CSharpCodeProvider csProvider = new CSharpCodeProvider();
            using (StreamWriter sw = new StreamWriter(filename))
            {
                CodeGeneratorOptions opt = new CodeGeneratorOptions();
                opt.BlankLinesBetweenMembers = false;
                opt.BracingStyle = "C";
                        
                csProvider.GenerateCodeFromCompileUnit(_codeUnit, sw, opt);
                sw.Flush();
                sw.Close();
            }
        }

        /// <summary>
        /// Writes the same tree as Visual Basic, with the same options, overwriting the file like
        /// the C# output.
        /// </summary>
        public void GenerateVBCode(string filename)
        {
            VBCodeProvider vbProvider = new VBCodeProvider();
            using (StreamWriter sw = new StreamWriter(filename))
            {
                CodeGeneratorOptions opt = new CodeGeneratorOptions();
                opt.BlankLinesBetweenMembers = false;
                opt.BracingStyle = "C";
                vbProvider.GenerateCodeFromCompileUnit(_codeUnit, sw, opt);
                sw.Flush();
                sw.Close();
            }
        }

        public EPClass AddClass(string className)
        {
            CodeTypeDeclaration classDeclaration = new CodeTypeDeclaration();
            classDeclaration.Name = className;
            classDeclaration.IsClass = true;
            // Partial, so the generated class can merge with a hand-written class of the same name
            // and namespace.
            classDeclaration.IsPartial = true;

            CodeTypeDeclaration epDeclaration = new CodeTypeDeclaration();
            epDeclaration.Name = "ExtendedProperties";
            epDeclaration.IsClass = true;
            
            epDeclaration.Attributes = MemberAttributes.Static;

            classDeclaration.Members.Add(epDeclaration);

            _namespace.Types.Add(classDeclaration);

            // The caller fills the nested class through the returned EPClass; calling AddClass
            // twice with one name adds a second declaration of the class, each with its own nested
            // ExtendedProperties.
            EPClass ep = new EPClass(epDeclaration);

            return ep;
        }
    }

    class EPClass
    {
        
        private CodeTypeDeclaration _declaration;

        public EPClass(CodeTypeDeclaration declaration)
        {
            _declaration = declaration;
        }

        /// <summary>
        /// Each member becomes a public const field initialized with a literal of value. For
        /// example, AddInt("Max", 5) yields a field of type int named Max with value 5, which C#
        /// output writes as public const int Max = 5. Adding the same name twice adds two fields
        /// with that name.
        /// </summary>
        private void AddMember(Type type, string name, object value)
        {
            CodeMemberField m = new CodeMemberField(type, name);
            m.Attributes = MemberAttributes.Public | MemberAttributes.Const;
            m.InitExpression = new CodePrimitiveExpression(value);
            _declaration.Members.Add(m);
        }

        public void AddString(string name, string value)
        {
            AddMember(typeof(string), name, value);
        }

        public void AddBoolean(string name, bool value)
        {
            AddMember(typeof(bool), name, value);
        }

        public void AddDecimal(string name, decimal value)
        {
            AddMember(typeof(decimal), name, value);
        }

        internal void AddInt(string memberName, int value)
        {
            AddMember(typeof(int), memberName, value);
        }

        internal void AddObject(string memberName, object value)
        {
            AddMember(typeof(object), memberName, value);
        }

        internal void AddInt16(string memberName, short value)
        {
            AddMember(typeof(short), memberName, value);
        }

        internal void AddInt64(string memberName, long value)
        {
            AddMember(typeof(long), memberName, value);
        }

        internal void AddByte(string memberName, byte value)
        {
            AddMember(typeof(byte), memberName, value);
        }

        /// <summary>
        /// The comment is attached to the nested ExtendedProperties declaration, so it is emitted
        /// above that class rather than above any field; each call adds one more comment line.
        /// </summary>
        internal void AddComment(string commentText)
        {
            CodeCommentStatement comments = new CodeCommentStatement(commentText);
            _declaration.Comments.Add(comments);
        }
    }

    class CodeLanguage
    {
        /// <summary>
        /// These four identifiers are matched by exact, case-sensitive string comparison in
        /// GetLanguageExtension.
        /// </summary>
        public const string codeLanguageVB  = "{B5E9BD33-6D3E-4B5D-925E-8A43B79820B4}";
        public const string codeLanguageCS  = "{B5E9BD34-6D3E-4B5D-925E-8A43B79820B4}";
        public const string codeLanguageCPP = "{B5E9BD32-6D3E-4B5D-925E-8A43B79820B4}";
        public const string codeLanguageMCPP= "{B5E9BD36-6D3E-4B5D-925E-8A43B79820B4}";

        /// <summary>
        /// Returns the source file extension for a language identifier; both C++ identifiers give
        /// ".cpp", and an unknown or null identifier falls through to ".cs".
        /// </summary>
        public static string GetLanguageExtension(string languageID)
        {
            switch (languageID)
            {
                case codeLanguageCS:
                    return ".cs";
                case codeLanguageVB:
                    return ".vb";
                case codeLanguageCPP:
                    return ".cpp";
                case codeLanguageMCPP:
                    return ".cpp";
            }
            return ".cs";
        }

    }
}
