/*
 * Matches a string against a SQL LIKE-style pattern in which '%' stands for any run of characters,
 * '_' for exactly one and "%%" for a literal '%'. Parse splits the pattern at each single '%' into
 * segments, one ComplexLikeParser each, linked through NextParser; each segment holds
 * SimpleLikeParsers, each a literal that must start after a fixed count of skipped characters. The
 * first segment is anchored at the start, each following segment is tried at every possible start,
 * and the last must end exactly at the string's end unless it is empty, as after a trailing '%'.
 */
using System;
using System.Collections.Generic;

namespace TalbeVia.BusinessObjects.Utils.Queries
{
    public class LikeParser
    {
        /// <summary>
        /// Builds a parser for the pattern and tests the whole string; ignoreCase selects ordinal
        /// case-insensitive comparison.
        /// </summary>
        public static bool Like(string stringToCheck, string pattern, bool ignoreCase)
        {
            var lp = new LikeParser(pattern, ignoreCase);
            return lp.Match(stringToCheck);
        }

        /// <summary>
        /// Random placeholder, fixed for the process, that hides each "%%" from the split on '%'
        /// and is turned back into one '%' per segment. Example: "50%%%" splits into "50%" and "",
        /// matching strings that start with "50%".
        /// </summary>
        private static string TwoPercentSymbolsID = Guid.NewGuid().ToString("N");

        private ILikeParser FirstParser;

        public LikeParser(String pattern, bool ignoreCase)
        {
            Parse(pattern, ignoreCase);
        }

        public bool Match(string str)
        {
            // Failure comes back as -1, or -2 when the last segment stops short of the end, so any
            // non-negative result is a match.
            var firstPos = FirstParser.Match(str, 0);
            if (firstPos >= 0)
            {
                        return true;
            }
            return false;
        }


        /// <summary>
        /// Parses pattern with % symbols
        /// </summary>
        /// <param name="pattern">
        /// sql-like parametr 
        /// </param>
        void Parse(String pattern, bool ignoreCase)
        {
            ILikeParser PreviousParser = null;
            //двойные символы % заменяем на случайную строку
            String StringParametr = pattern.Replace("%%", TwoPercentSymbolsID);
            var parts = StringParametr.Split('%');
            int count = 0;
            foreach (var seedString in parts)
            {
                String realString = seedString.Replace(TwoPercentSymbolsID, "%");
                var parserComplex = new ComplexLikeParser(realString, ignoreCase);
                // Each new segment is chained after the previous one, giving a singly linked list
                // that starts at FirstParser.
                if (PreviousParser != null)
                    ((ComplexLikeParser)PreviousParser).NextParser = parserComplex;

                PreviousParser = parserComplex;
                if (count == 0) FirstParser = parserComplex;

                count++;
            }
        }

        interface ILikeParser
        {
            /// <summary>
            /// Tries a match starting at pos and returns the position just after it, or a negative
            /// value on failure.
            /// </summary>
            int Match(string str, int pos);

            /// <summary>
            /// Minimum number of characters this parser, together with everything chained after it,
            /// consumes.
            /// </summary>
            int Length { get; }
        }

        /// <summary>
        /// Matches its literal exactly leadSymbols characters after pos, those characters standing
        /// for the '_' wildcards before it; an empty literal only needs leadSymbols more
        /// characters.
        /// </summary>
        class SimpleLikeParser : ILikeParser
        {
            public String substring = "";

            readonly int leadSymbols;
            readonly StringComparison _case;

            public SimpleLikeParser(string simplestring, int leadSymbols, bool ignoreCase)
            {
                substring = simplestring;
                this.leadSymbols = leadSymbols;
                _case = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            }

            bool Compare(string searchedString, string substring, int Pos)
            {
                if (searchedString.Length == 0)
                {
                    return substring.Length >= Pos + leadSymbols;
                }
                else
                {
                    // IndexOf must find the literal exactly at pos + leadSymbols; finding it
                    // further on counts as failure.
                    return substring.IndexOf(searchedString, Pos + leadSymbols, _case) == Pos + leadSymbols;
                }
            }

            public int Match(string str, int pos)
            {
                var lastPos = str.Length - Length;
                if (pos > lastPos)
                    return -1;

                if (Compare(substring, str, pos))
                    return pos + Length;
                else
                    return -1;
            }

            public int Length
            {
                get { return substring.Length + leadSymbols; }
            }
        }

        class ComplexLikeParser : ILikeParser
        {
            int minimalLenght;
            public ILikeParser NextParser;
            private bool _ignoreCase;
            List<ILikeParser> Parsers = new List<ILikeParser>();
            
            public ComplexLikeParser(string simplestring, bool ignoreCase)
            {
                _ignoreCase = ignoreCase;
                parsestring(simplestring);
            }

            void parsestring(string TokenString)
            {
                if (TokenString == "") return;
                // Each literal character and each '_' consumes one character, so the segment
                // length counts both.
                minimalLenght += TokenString.Length;
                // Worked through: "a__b" splits into "a", "", "b", giving a with skip 0 and b with
                // skip 2; "a_" gives a and then an empty literal with skip 1 for the trailing '_'.
                var parts = TokenString.Split('_');
                int leadSymbols = 0;
                for (int i = 0; i < parts.Length; i++)
                {
                    String s = parts[i];
                    if (s.Length == 0)
                    {
                        if (i == parts.Length - 1 && leadSymbols > 0)
                        {
                            Parsers.Add(new SimpleLikeParser("", leadSymbols, _ignoreCase));
                            continue;
                        }
                        leadSymbols++;
                        continue;
                    }
                    else
                    {
                        Parsers.Add(new SimpleLikeParser(s, leadSymbols, _ignoreCase));
                        // The split consumed one '_' between literals, so the next piece starts
                        // one character further on.
                        leadSymbols = 1;
                    }
                }
            }

            public int Match(string str, int pos)
            {
                
                var lastPos = str.Length - Length;
                if (pos > lastPos)
                    return -1; 

                int tempPos = pos;
                foreach (ILikeParser parser in Parsers)
                {
                    tempPos = parser.Match(str, tempPos);
                    if (tempPos < 0) return -1;
                }
                if (NextParser == null)
                {
                    if (Parsers.Count == 0)
                        return tempPos;

                    // The last segment must consume the rest of the string exactly.
                    return (tempPos != str.Length)?-2:tempPos;
                }

                var startPos = tempPos;
                lastPos = str.Length - NextParser.Length;

                // Backtracking over '%': try the next segment at each start up to the last one
                // that leaves room for its minimal length, and take the first success. For "a%c"
                // against "abxc", a ends at 1, c fails at 1 and 2, matches at 3 and returns 4.
                for (tempPos = startPos; tempPos <= lastPos; tempPos++)
                {
                    int restTempPos = NextParser.Match(str, tempPos);
                    if (restTempPos >= tempPos)
                        return restTempPos;
                }
                return -1;
            }

        public int Length
            {
                get {
                    if (NextParser == null)
                        return minimalLenght;
                    else
                        return minimalLenght + NextParser.Length;
                }
            }
        }
    }
}
