/*
 * Translates code-language GUID strings, as listed in the comment below, into the source file
 * extension for that language.
 */
namespace IxroTro
{
    class CodeLanguage
    {
        /*
                { B5E9BD33-6D3E-4B5D-925E-8A43B79820B4 } Visual Basic
                { B5E9BD34-6D3E-4B5D-925E-8A43B79820B4 } Visual C#
                { B5E9BD32-6D3E-4B5D-925E-8A43B79820B4 } Visual C++
                { B5E9BD36-6D3E-4B5D-925E-8A43B79820B4 } Managed Extensions for C++
                */

        public const string codeLanguageVB = "{B5E9BD33-6D3E-4B5D-925E-8A43B79820B4}";
        public const string codeLanguageCS = "{B5E9BD34-6D3E-4B5D-925E-8A43B79820B4}";
        public const string codeLanguageCPP = "{B5E9BD32-6D3E-4B5D-925E-8A43B79820B4}";
        public const string codeLanguageMCPP = "{B5E9BD36-6D3E-4B5D-925E-8A43B79820B4}";

        /// <summary>
        /// Matching is exact and case-sensitive on the braced uppercase form, so a lowercase or
        /// unbraced GUID, null, or any unknown value falls to the default .cs. Both C++ variants
        /// give .cpp.
        /// </summary>
        static public string GetLanguageExtension(string languageID)
        {
            switch (languageID)
            {
                case CodeLanguage.codeLanguageCS:
                    return ".cs";
                case CodeLanguage.codeLanguageVB:
                    return ".vb";
                case CodeLanguage.codeLanguageCPP:
                    return ".cpp";
                case CodeLanguage.codeLanguageMCPP:
                    return ".cpp";
                default:
                    return ".cs";
            }
        }
    }
}
