/*
 * Supports compiling user C#: one method builds a CSharpCodeProvider for a configured compiler
 * version, and the other merges user code into a single source text. MergeUserCodeParts places the
 * namespace-level code inside the namespace, then opens the class, adds the class code, and closes
 * both blocks. The two methods share no state.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Text;
using Microsoft.CSharp;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace Talbevia.Client.CommonTypes
{
    public static class CodeDomHelper
    {
        private const string curlyBracesBegin = "{";
        private const string curlyBracesEnd = "}";

        public static CSharpCodeProvider GetCSharpCodeProvider()
        {
            var version = System.Environment.Version;
            // If the runtime version is 4.0.30319, this gives "4.0".
            string defaultCompilerVersion = version.Major + "." + version.Minor;

            string compilerVersion = AppSettingsHelper.GetAppSettingsString("CompilerVersion", defaultCompilerVersion);

            // The "v" prefix is added here, so a configured value such as "4.0" becomes "v4.0".
            var providerOptions = new System.Collections.Generic.Dictionary<string, string> { { "CompilerVersion", "v" + compilerVersion } };
            return new CSharpCodeProvider(providerOptions);
        }

        public static string MergeUserCodeParts(string namespaceDeclaration, string namespaceCode, string classDeclaration, string classCode)
        {
            // Null namespace code is treated as empty. classCode has no such guard and must be
            // non-null, because StringReader rejects null.
            if (namespaceCode == null)
            {
                namespaceCode = string.Empty;
            }

            var result = new StringBuilder();
            result.AppendLine(namespaceDeclaration);
            result.AppendLine(curlyBracesBegin);

            using (var namespaceCodeReader = new StringReader(namespaceCode))
            {
                var nameSpaceCodeLine = string.Empty;
                // The text is copied line by line, so every line ends with AppendLine's newline
                // whatever line endings the input used.
                while (nameSpaceCodeLine != null)
                {
                    nameSpaceCodeLine = namespaceCodeReader.ReadLine();
                    if (nameSpaceCodeLine != null)
                    {
                        result.AppendLine(nameSpaceCodeLine);
                    }
                }
            }

            result.AppendLine();
            result.AppendLine(classDeclaration);
            result.AppendLine(curlyBracesBegin);

            using (var classCodeReader = new StringReader(classCode))
            {
                var classCodeLine = string.Empty;
                while (classCodeLine != null)
                {
                    classCodeLine = classCodeReader.ReadLine();
                    if (classCodeLine != null)
                    {
                        result.AppendLine(classCodeLine);
                    }
                }
            }

            // The first brace closes the class and the second closes the namespace, matching the
            // two opened above.
            result.AppendLine(curlyBracesEnd);
            result.AppendLine(curlyBracesEnd);

            return result.ToString();
        }
    }
}
