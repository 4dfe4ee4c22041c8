/*
 * Parses one namespace block of C# text, as cut by CSharpCodeParser, into its name, the using
 * directives written before its first class, and a class list. The constructor runs the name
 * search, the using scan and a single class search in that order, all over the same Code string.
 * FindUsingBlock hands its resume position back through an out parameter, which
 * SearchNamespaceUsings feeds into the next call until it reports -1. GetUsingsInText turns the
 * stored names back into directive lines.
 */
using TalbeVia.Designer.Host.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TalbeVia.Designer.Host.CodeParser
{
    public class Namespace : INamespace, ITextCode
    {
        #region Properties
        public string NamespaceName { get; set; }
        public string Code { get; set; }
        public IEnumerable<string> Usings { get; set; }
        public IEnumerable<IClass> Classes { get; set; }
        #endregion
        public Namespace(string code)
        {
            Code = code;
            NamespaceName = SearchNamespaceName(Code);
            Usings = SearchNamespaceUsings(Code);

            // FindClassBlock is called once, so at most one class is added even if the block holds
            // more; the returned end index is not used further.
            int searchIndex = 0;
            List<IClass> classes = new List<IClass>();
            string foundClassCode = FindClassBlock(searchIndex, code, out searchIndex);
            if (!string.IsNullOrEmpty(foundClassCode))
            {
                classes.Add(new Class(foundClassCode));
            }
            Classes = classes;
        }

        /// <summary>
        /// Each stored name was trimmed when found, so "System.Text" becomes the line "using
        /// System.Text;".
        /// </summary>
        public string GetUsingsInText()
        {
            StringBuilder result = new StringBuilder();
            foreach (string usingELement in Usings)
            {
                result.AppendLine("using " + usingELement + ";");
            }
            return result.ToString();
        }
        /// <summary>
        /// Starts at the first "class" text. With no later "namespace", it drops the last '}' and
        /// what follows, which removes the enclosing block's closing brace.
        /// </summary>
        private string FindClassBlock(int startSearchPosition, string code, out int endBlockIndex)
        {
            int startClassBlock = code.IndexOf("class", startSearchPosition);

            if (startClassBlock == -1)
            {
                endBlockIndex = -1; 
                return String.Empty;
            }

            int nextMethodStart = code.IndexOf("namespace", (startClassBlock + 1));

            if (nextMethodStart == -1)
            {
                endBlockIndex = code.Length - 1;
                string resultCode = code.Substring(startClassBlock, code.Length - startClassBlock);
                int classEndBrackIndex = resultCode.LastIndexOf("}");
                return resultCode.Substring(0, classEndBrackIndex);
            }

            // With a later "namespace", the code up to it is kept through its last '}'.
            string namespaceCode = code.Substring(startClassBlock, nextMethodStart - startClassBlock);

            int lastBracet = namespaceCode.LastIndexOf('}');
            
            endBlockIndex = nextMethodStart;
            string classCode = namespaceCode.Substring(0, lastBracet + "}".Length);
            
            return classCode;
        }

       

        /// <summary>
        /// Returns the last space-separated word before the first '{', without trimming, so a line
        /// break next to the name stays in it.
        /// </summary>
        private string SearchNamespaceName(string code)
        {
            int classBrecketIndex = code.IndexOf('{');

            string namesapceWithKeywords = code.Substring(0, classBrecketIndex);

            string[] classKeywords = namesapceWithKeywords.Split(' ');
            return classKeywords.Last();
        }

        private IEnumerable<string> SearchNamespaceUsings(string code)
        {
            bool finished = false;
            int searchIndex = 0;
            List<string> usings = new List<string>();
            while (!finished)
            {
                // Only "using" keywords before the first class are taken as directives.
                string usingText = FindUsingBlock(searchIndex, code, out searchIndex);

                if (searchIndex != -1)
                {
                    usings.Add(usingText.Trim());
                }
                else
                {
                    finished = true;
                }
            }

            return usings;
        }

        private string FindUsingBlock(int startSearchPosition, string code, out int endBlockIndex)
        {
            int usingStart = code.IndexOf("using" , startSearchPosition);
            while (usingStart != -1 && !IsUsingKeyword(code, usingStart))
            {
                usingStart = code.IndexOf("using", usingStart + 1);
            }
            // classStart is searched from the start of code, not from startSearchPosition, so the
            // cut-off is the first "class" text in the whole block.
            int classStart = code.IndexOf("class");
            int usingEnds = usingStart == -1 ? -1 : code.IndexOf(";", usingStart);
            if (usingStart == -1 || usingEnds == -1 || (classStart != -1 && usingStart > classStart))
            {
                endBlockIndex = -1;
                return string.Empty;
            }

            // Resumes one past the ';'.
            endBlockIndex = usingEnds + 1;

            // Returns the text between the keyword and ';': for "using System.Text;" that is "
            // System.Text", which the caller trims.
            return code.Substring(usingStart + "using".Length , usingEnds - usingStart - "using".Length);
        }

        /// <summary>
        /// Accepts "using" only at the start or after a character that is not a letter, digit or
        /// '_', and only when followed by whitespace, so "myusing x" and "using(" are skipped.
        /// </summary>
        private static bool IsUsingKeyword(string code, int index)
        {
            int after = index + "using".Length;
            bool startOk = index == 0 || !(char.IsLetterOrDigit(code[index - 1]) || code[index - 1] == '_');
            return startOk && after < code.Length && char.IsWhiteSpace(code[after]);
        }
    }
}
