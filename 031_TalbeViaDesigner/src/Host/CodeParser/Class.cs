/*
 * Holds one class's source and extracts its name and body text with plain string searches when
 * constructed.
 */
using TalbeVia.Designer.Host.Interfaces;
using System;
using System.Linq;

namespace TalbeVia.Designer.Host.CodeParser
{
    public class Class : IClass, ITextCode
    {
        #region Properties
        public string Code { get; set; }

        public string ClassName { get; set; }

        public string ClassBody { get; set; }
        #endregion

        public Class(string code)
        {
            Code = code;
            ClassName = GetClassName(Code);
            ClassBody = GetBody(Code).Trim();
        }

        /// <summary>
        /// Takes the text from "class" to the first '{', or to an earlier ':', and returns its last
        /// space-separated word: "class Foo : Bar {" gives "class Foo", so "Foo". Without "class"
        /// it returns empty.
        /// </summary>
        private string GetClassName(string code)
        {
            int classKeywordIndex = code.IndexOf("class");
            if (classKeywordIndex == -1)
            {
                return string.Empty;
            }

            int curlyBrazeIndex = code.IndexOf('{', classKeywordIndex);

            int mostActiveIndex = code.IndexOf(':', classKeywordIndex);
            if (mostActiveIndex != -1 && mostActiveIndex < curlyBrazeIndex)
            {
                curlyBrazeIndex = mostActiveIndex;
            }

            string classNameWithKeywords = code.Substring(classKeywordIndex, curlyBrazeIndex - classKeywordIndex).Trim();
            string[] names = classNameWithKeywords.Split(' ');
            return names.Last();
        }
   
        /// <summary>
        /// Returns what lies strictly between the first '{' and the last '}': for "{ab}" the
        /// indexes are 0 and 3, so Substring(1, 2) is "ab".
        /// </summary>
        private string GetBody(string code)
        {
            int startObjectDefIndex = code.IndexOf('{');
            int endObjectDefIndex = code.LastIndexOf('}');
            return code.Substring(startObjectDefIndex + "{".Length
                                 , endObjectDefIndex - startObjectDefIndex - "}".Length );
        }        

    }
}
