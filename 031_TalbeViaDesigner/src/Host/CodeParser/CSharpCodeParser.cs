/*
 * Splits C# source text into namespace blocks and wraps each one in a Namespace object, returning
 * them together with any errors in a ResultContext. TryParse first rejects empty input and text
 * whose counts of '{' and '}' differ or are zero. It then repeatedly calls FindNamespaceBlock,
 * which cuts the text from one "namespace" occurrence to the next. The accepted text is also
 * stored in Code.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TalbeVia.Common;
using TalbeVia.Designer.Host.Interfaces;

namespace TalbeVia.Designer.Host.CodeParser
{
    public class CSharpCodeParser : ICodeParser, ITextCode
    {
        public string Code { get; set; }

        /// <summary>
        /// Carries the outcome of TryParse: Namespaces is set only on success and stays null when
        /// an error was added.
        /// </summary>
        public class ResultContext
        {
            public ResultContext()
            {
                errors = new System.Collections.ArrayList();
            }

            public IEnumerable<INamespace> Namespaces { get; set; }

            public System.Collections.ArrayList errors { get; set; }

            public bool HasErrors { get { return errors.Count != 0; } }

            /// <summary>
            /// Joins the errors one per line; each entry must be a string, because the foreach
            /// casts it.
            /// </summary>
            public string GetErrorsToString()
            {
                StringBuilder resultText = new StringBuilder();
                foreach (string err in errors)
                {
                    resultText.AppendLine(err);
                }
                return resultText.ToString();
            }
        }

        public ResultContext TryParse(string code)
        {
            ResultContext result = new ResultContext();

            if (String.IsNullOrEmpty(code))
            {
                result.errors.Add(GuiBase.TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errNullInputParameter"));
                return result;
            }

            List<int> curlyBracesStart = new List<int>();
            List<int> curlyBracesEnd = new List<int>();


            for (int i = 0; i < code.Length; i++)
            {
                if (code[i] == '{')
                {
                    curlyBracesStart.Add(i);
                }
                else if (code[i] == '}')
                {
                    curlyBracesEnd.Add(i);
                }
            }
            // Only the totals are compared, not their order or nesting: "{{}" gives 2 and 1 and
            // fails, while "}{" passes.
            if (curlyBracesStart.Count != curlyBracesEnd.Count || curlyBracesStart.Count == 0)
            {
                result.errors.Add(GuiBase.TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errUserEventCode"));
                return result;
            }

            Code = code;

            bool finished = false;
            int searchPosition = 0;

            List<INamespace> namespaces = new List<INamespace>();

            // The loop ends when FindNamespaceBlock reports -1. After the last block it returns
            // Length - 1, so one more pass finds nothing and returns -1.
            while (!finished)
            {
                string codeBlock = FindNamespaceBlock(searchPosition, code, out searchPosition);

                if (!String.IsNullOrEmpty(codeBlock))
                {
                    namespaces.Add(new Namespace(codeBlock));
                }

                if (searchPosition == -1)
                {
                    finished = true;
                }
            }

            result.Namespaces = namespaces;
            return result;

        }

        /// <summary>
        /// This is a plain text search, so any occurrence of "namespace" counts. A block runs up
        /// to, but not including, the next occurrence, or to the end of code for the last one.
        /// </summary>
        private string FindNamespaceBlock(int startSearchPosition, string code, out int endBlockIndex)
        {
            int startCodeBlock = code.IndexOf("namespace", startSearchPosition);

            if (startCodeBlock == -1)
            {
                endBlockIndex = -1;
                return String.Empty;
            }

            int nextMethodStart = code.IndexOf("namespace", (startCodeBlock + 1));

            if (nextMethodStart == -1)
            {
                endBlockIndex = code.Length - 1;
                return code.Substring(startCodeBlock, code.Length - startCodeBlock);
            }

            endBlockIndex = nextMethodStart;
            return code.Substring(startCodeBlock, endBlockIndex - startCodeBlock);
        }
    }
}
