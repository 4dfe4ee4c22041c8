/*
 * Turns a textual filter such as "name = @1 and (age > 5 or not flag = 0)" into an IQueryCriteria
 * tree. A tokenizer reads names, quoted strings, integer literals, @-parameters, brackets and
 * operators from _query at _position. Parse feeds each token to a shift-reduce loop over the nodes
 * stack, checking it against the Node on top before pushing it. TryToSquize folds
 * name-operator-value triples into AttributeCriteria, TryToSqueezeGroups folds AND/OR, NOT and
 * brackets into GroupCriteria and NotCriteria, and the states stack diverts to ParseOpIn for the
 * list after IN. FlattenGroups then merges nested groups that share an operation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.BusinessObjects.Interfaces.Queries;
using log4net;
using Repo = TalbeVia.Repository;

namespace TalbeVia.BusinessObjects.Utils.Queries
{
    /// <summary>
    /// All parsing state lives in instance fields set up by the constructor and never reset, so an
    /// instance is tied to the one query text and argument array it was built with.
    /// </summary>
    internal class ExpressionParser
    {
        readonly static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Maps operator spellings to tokens case-insensitively, so AND, And and and are the same
        /// token. Words are looked up after GetString and symbol runs in GetOperToken, and several
        /// spellings share one token: starts/startswith, =/== and !=/&lt;&gt;.
        /// </summary>
        static readonly Dictionary<string, TokenType> operators = new Dictionary<string, TokenType>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Reduction stack of partly built pieces. Index 0 always holds a None sentinel, so Last()
        /// never fails and the first token is checked against the None rules; a successful parse
        /// leaves the sentinel plus one Query node.
        /// </summary>
        List<Node> nodes = new List<Node>(32);
        /// <summary>
        /// Mode stack: Main at the bottom, with InOp pushed after IN and popped by ParseOpIn once
        /// the list is read.
        /// </summary>
        List<ParserState> states = new List<ParserState>(32);

        /// <summary>
        /// Scratch buffer shared by the token readers; each of them clears it first, so its content
        /// is valid only until the next read.
        /// </summary>
        private readonly StringBuilder _builder = new StringBuilder(256);
        private string _query;
        private object[] _args;
        /// <summary>
        /// Index of the next unread character in _query; every reader advances it past what it
        /// consumed.
        /// </summary>
        private int _position;
        private bool _zeroBasedParams;

        static ExpressionParser()
        {
            operators.Add("contains", TokenType.OpContains);
            operators.Add("startswith", TokenType.OpStartsWith);
            operators.Add("starts", TokenType.OpStartsWith);
            operators.Add("and", TokenType.OpAnd);
            operators.Add("or", TokenType.OpOr);
            operators.Add("like", TokenType.OpLike);
            operators.Add("not", TokenType.OpNot);
            operators.Add("in", TokenType.OpIn);
            operators.Add(">", TokenType.OpGreater);
            operators.Add("<", TokenType.OpLess);
            operators.Add(">=", TokenType.OpGreaterOrEq);
            operators.Add("<=", TokenType.OpLessOrEq);
            operators.Add("=", TokenType.OpEq);
            operators.Add("==", TokenType.OpEq);
            operators.Add("!=", TokenType.OpNotEq);
            operators.Add("<>", TokenType.OpNotEq);
        }

        public ExpressionParser(string query, object[] args)
        {
            // A null argument array becomes a one-element array holding null, so the first
            // parameter still resolves, to null, instead of failing the range check.
            if (args == null)
                args = new object[] { null };
            _query = query;
            _args = args;
            // Any occurrence of "@0" in the raw text, quoted parts included, switches to
            // zero-based numbering. With args {10, 20}, "x = @1" gives 10 when no @0 appears, but
            // 20 when the text also contains @0.
            _zeroBasedParams = _query.Contains("@0");
            // The None sentinel lets a name, value, NOT or '(' start the text; Main is the normal
            // tokenizing mode.
            nodes.Add(new Node(Node.NodeType.None));
            states.Add(new ParserState(ParserState.States.Main));
        }

        /// <summary>
        /// Reads tokens to the end of the text, pushing or reducing nodes as each arrives, then
        /// folds what is left and returns the single criterion, or null for empty text. AND and OR
        /// have equal precedence and fold left to right: "a=1 or b=2 and c=3" becomes
        /// And(Or(a,b),c), because SaveGroupOperation folds the pending group before pushing the
        /// next operator.
        /// </summary>
        public IQueryCriteria Parse()
        {
            while (!IsEOS)
            {
                SkipWhiteSpace();

                // Check query apacities first, if we are in a InOp State
                if (states.Last().State == ParserState.States.InOp)
                {
                    // While an IN list is pending, ParseOpIn consumes the whole list, pushes it as
                    // one value node and pops InOp, after which normal tokenizing resumes.
                    ParseOpIn();
                    continue;
                }

                // Start of the token, kept for error messages, because GetToken moves _position
                // past it.
                int tokenPos = _position;

                // Get a token for the normal state
                Node node;
                TokenType token = GetToken(out node);

                // Process based on current state
                switch (token)
                {
                    // Trailing whitespace or a comment was skipped to the end; the loop condition
                    // then ends parsing.
                    case TokenType.EOS: continue;
                    case TokenType.Name:
                        // Names may follow the start, a comparison, AND/OR, '(' or NOT; two names
                        // in a row are rejected here.
                        if (!nodes.Last().IsNameEnabled)
                        {
                            throw new QueryException(log, "Имя не разрешено в позиции {0}\r\n[{1}]", tokenPos, _query);
                        }
                        nodes.Add(node);
                        // If this completes name-operator-value in either order, it collapses into
                        // one Query node right away.
                        TryToSquize();
                        break;
                    case TokenType.Value:
                        if (!nodes.Last().IsValueEnabled)
                        {
                            throw new QueryException(log, "Значение не разрешено в позиции {0}\r\n[{1}]", tokenPos, _query);
                        }
                        nodes.Add(node);
                        TryToSquize();
                        break;
                    // Comparisons only push an Operator node after SaveOperation checks that an
                    // operand precedes it; the criterion is built when the other operand arrives.
                    // >= and <= map to NotLess and NotGreat.
                    case TokenType.OpEq: SaveOperation(Repo.ConstraintOperations.Equal, tokenPos); break;
                    case TokenType.OpNotEq: SaveOperation(Repo.ConstraintOperations.NotEqual, tokenPos); break;
                    case TokenType.OpLike: SaveOperation(Repo.ConstraintOperations.Like, tokenPos); break;
                    case TokenType.OpContains: SaveOperation(Repo.ConstraintOperations.Contains, tokenPos); break;
                    case TokenType.OpStartsWith: SaveOperation(Repo.ConstraintOperations.StartsWith, tokenPos); break;
                    case TokenType.OpGreater: SaveOperation(Repo.ConstraintOperations.Great, tokenPos); break;
                    case TokenType.OpLess: SaveOperation(Repo.ConstraintOperations.Less, tokenPos); break;
                    case TokenType.OpGreaterOrEq: SaveOperation(Repo.ConstraintOperations.NotLess, tokenPos); break;
                    case TokenType.OpLessOrEq: SaveOperation(Repo.ConstraintOperations.NotGreat, tokenPos); break;
                    case TokenType.OpIn:
                        // IN must follow a name directly, so the list is always the right-hand
                        // operand and "@1 in x" is rejected.
                        if (nodes.Last().Type != Node.NodeType.Name)
                        {
                            throw new QueryException(log, "Имя атрибута должно предшествовать оператору IN в позиции {0}\r\n[{1}]", tokenPos, _query);
                        }
                        SaveOperation(Repo.ConstraintOperations.In, tokenPos);
                        // From the next iteration on, Parse hands control to ParseOpIn until the
                        // list is closed.
                        states.Add(new ParserState(ParserState.States.InOp));
                        break;
                    // NOT is allowed wherever '(' is. The Not node waits on the stack and wraps
                    // the next complete criterion when TryToSqueezeGroups runs on AND/OR, ')' or
                    // end of text, so "not a=1 and b=2" negates only a=1.
                    case TokenType.OpNot: if (!nodes.Last().IsLeftBracketEnabled)
                        {
                            throw new QueryException(log, "Открывающая скобка не разрешена в позиции {0}\r\n[{1}]", tokenPos, _query);
                        }
                        nodes.Add(new Node(Node.NodeType.Not));                        break;
                    case TokenType.OpAnd: SaveGroupOperation(Repo.ConstraintGroups.And, tokenPos); break;
                    case TokenType.OpOr: SaveGroupOperation(Repo.ConstraintGroups.Or, tokenPos); break;
                    case TokenType.LeftBracket:
                        if (!nodes.Last().IsLeftBracketEnabled)
                        {
                            throw new QueryException(log, "Открывающая скобка не разрешена в позиции {0}\r\n[{1}]", tokenPos, _query);
                        }
                        // The bracket stays on the stack as a barrier: TryToSqueezeGroups(false)
                        // stops at it, and only the matching ')' removes it.
                        nodes.Add(new Node(Node.NodeType.LeftBracket));
                        break;
                    case TokenType.RightBracket
                    :
                        if (!nodes.Last().IsRightBracketEnabled)
                        {

                            throw new QueryException(log, "Закрывающая скобка не разрешена в позиции {0}\r\n[{1}]", tokenPos, _query);
                        }
                        // Folds the AND/OR and NOT pieces inside the brackets down to one Query,
                        // drops the '(' below it and keeps folding outside.
                        TryToSqueezeGroups(true);
                        break;
                    default:
                        throw new QueryException(log, "Неожиданный токен {0}, позиция {1}\r\n[{2}]", token, tokenPos, _query);
                }
            }
            // Fold any remaining AND/OR and NOT nodes; an unmatched '(' blocks this and leaves
            // extra nodes behind.
            TryToSqueezeGroups(false);

            // More than the sentinel plus one node means something stayed open, such as "(a=1" or
            // "a=1 and".
            if (nodes.Count > 2)
            {
                throw new QueryException(log, "Неожиданный конец строки, еще есть незакрытые операнды\r\n[{0}]", _query);
            }

            // Only the sentinel is left when the text was empty or held only whitespace and
            // comments; the result is then null rather than an exception.
            if (nodes.Count == 1)
            {
                return null;
            }

            // Two nodes but no criterion, as for a bare name "a" or a bare value "@1".
            if (nodes[1].Type != Node.NodeType.Query)
            {
                throw new QueryException(log, "Неожиданный конец строки, несформирован критерий\r\n[{0}]", _query);
            }

            // Merges nested same-operation groups left by the left-to-right folding, e.g.
            // And(And(a,b),c) into And(a,b,c).
            return FlattenGroups(nodes[1].Query);
        }

        public void ParseOpIn()
        {
            List<object> values = new List<object>();
            bool start = false;
            while (!IsEOS)
            {
                SkipWhiteSpace();

                int tokenPos = _position;

                Node node;
                TokenType token = GetToken(out node);

                switch (token)
                {
                    case TokenType.Value:
                        values.Add(node.Value);
                        // No '(' was seen, so this first value is the whole list.
                        if (!start)
                        {
                            node = new Node(Node.NodeType.Value);
                            node.Value = values.ToArray();
                            nodes.Add(node);
                            states.RemoveAt(states.Count - 1);
                            TryToSquize();
                            return;
                        }

                        break;

                    case TokenType.LeftBracket:
                        // A '(' after values have been read is rejected.
                        if (values.Count > 0)
                            throw new QueryException(log, "Открывающая скобка не разрешена в позиции {0}\r\n[{1}]", _position, _query);
                        start = true;
                        break;

                    case TokenType.RightBracket:
                        // ')' closes the list; with no values read, as in "x in ()", the array is
                        // empty.
                        node = new Node(Node.NodeType.Value);
                        node.Value = values.ToArray();
                        nodes.Add(node);
                        states.RemoveAt(states.Count - 1);
                        TryToSquize();
                        return;

                    // Commas are consumed and add nothing; values are collected as they appear.
                    case TokenType.Comma:
                        break;

                    default:
                        throw new QueryException(log, "Неожиданный токен {0} во время чтения IN списка, позиция {1}\r\n[{2}]", token, tokenPos, _query);
                }
            }
            // The text ended before the list was closed or before any value appeared.
            throw new QueryException(log, "Неожиданный конец строки во время чтения IN списка\r\n[{0}]", _query);
        }

        /// <summary>
        /// Rebuilds a criterion tree so that a group never directly holds a child group with the
        /// same operation: children are flattened first, then each same-operation child's members
        /// are spliced in place of it. Unchanged subtrees come back as the same instances. Example:
        /// Or(Or(a,b),And(c,And(d,e))) becomes Or(a,b,And(c,d,e)).
        /// </summary>
        internal static IQueryCriteria FlattenGroups(IQueryCriteria query)
        {
            GroupCriteria group = query as GroupCriteria;
            if (group != null)
            {
                bool isModified = false;
                List<IQueryCriteria> newConstraints = new List<IQueryCriteria>(32);
                foreach (IQueryCriteria crit in group.Constraints)
                {
                    IQueryCriteria newCrit = FlattenGroups(crit);

                    // A child rebuilt deeper down also forces a new group here, even when nothing
                    // merges at this level.
                    if (!object.ReferenceEquals(newCrit, crit))
                        isModified = true;

                    GroupCriteria inner = newCrit as GroupCriteria;
                    if (inner != null && inner.Operation == group.Operation)
                    {
                        isModified = true;
                        newConstraints.AddRange(inner.Constraints);
                    }
                    else
                    {
                        newConstraints.Add(newCrit);
                    }
                }

                // A new group is built only when something changed; the input group is not
                // altered.
                if (isModified)
                    return new GroupCriteria(group.Operation, newConstraints.ToArray());
                return group;
            }

            NotCriteria not = query as NotCriteria;
            if (not != null)
            {
                // A NOT is rebuilt only when its inner criterion changed; groups are flattened
                // inside a NOT but never merged across it.
                IQueryCriteria newCrit = FlattenGroups(not.BaseCriteria);

                if (object.ReferenceEquals(newCrit, not.BaseCriteria))
                    return query;
                return new NotCriteria(newCrit);
            }

            return query;
        }

        #region tokenize
        #region bool_func
        /// <summary>
        /// True once every character is consumed; readers check it before each index into _query.
        /// </summary>
        bool IsEOS 
        {
            get { return _position >= _query.Length; }
        }
        
        /// <summary>
        /// Characters GetString accepts in a bare word besides letters and digits.
        /// </summary>
        static bool IsNameSymbol(char c)
        {
            switch (c)
            {
                case '_':
                case '%':
                case '#':
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Characters that GetOperToken gathers into one symbolic operator.
        /// </summary>
        static bool IsOperChar(char c)
        {
            switch (c)
            {
                case '<':
                case '=':
                case '>':
                case '!':
                    return true;
                default:
                    return false;
            }
        }
        #endregion

        #region get tokens

        // Return the next token.
        private TokenType GetToken(out Node node) {
            // Picks the token kind from the current character and reads the whole token, moving
            // _position past it; node is set only for names and values. Whitespace must already be
            // skipped.
            node = null;
            // Is this the EOS?
            if (IsEOS) {
                return TokenType.EOS;
            }

            // Get the current character
            char c = _query[_position];

            // If it's a digit, then it's a number.
            if (Char.IsDigit(c)) {
                // A digit always starts a number literal, so a bare name cannot begin with a
                // digit.
                return GetDigitToken(out node);
            }

            switch (c) {
                // Punctuation
                case ',':
                    _position++; return TokenType.Comma;
                case '(':
                    _position++; return TokenType.LeftBracket;
                case ')':
                    _position++; return TokenType.RightBracket;


                // Bracked-wrapped table, column, or fuction name
                case '[':
                    // A [...] name may contain spaces, operator characters or operator words;
                    // everything up to ']' is the name.
                    return GetWrappedNameToken(out node);

                // Quoted string
                case '"':
                // Either quote opens a string that ends at the same quote; there is no escape, so
                // a string cannot hold its own quote character.
                case '\'':
                    return GetStringValueToken(out node);

                // Operators
                case '=':
                case '<':
                case '>':
                case '!':
                // A run of symbol characters such as "<=" or "<>" is read as one operator.
                return GetOperToken();

                // Parameter placeholder
                case '@':
                    // @n takes its value from the argument array.
                    return GetParameter(out node);
            }

            // See if the string value is actually a name
            string s = GetString();
            // A word found in the operator table, such as "and" or "LIKE", is an operator and
            // never a name; "[and]" gives a name.
            if (operators.TryGetValue(s, out var operToken))
                return operToken;

            // Any other character, such as '-' or '.', yields an empty name without advancing, and
            // the following checks in Parse, TryToSquize or ParseOpIn then fail with a
            // QueryException.
            node = new Node(Node.NodeType.Name);
            node.Name = s;
            return TokenType.Name;
        }

        /// <summary>
        /// Reads the longest run of letters, digits, '_', '%' and '#'; returns an empty string
        /// without moving when the current character is none of these.
        /// </summary>
        private string GetString()
        {
            _builder.Clear();
            while (!IsEOS)
            {
                var c = _query[_position];
                if (Char.IsLetterOrDigit(c))
                { 
                    _builder.Append(c);
                }
                else if (IsNameSymbol(c))
                {
                    _builder.Append(c); // Valid - add it to the name accumulator
                }
                else
                {
                    break; // Non-valid character so we're done
                }
                _position++;
            }
            return _builder.ToString();
        }
        
        // Read a parameter from the token stream (e.g. @1, @0 etc...)
        private TokenType GetParameter(out Node node)
        {
            // Requires '@' followed by at least one digit; "@" as the last character or before a
            // non-digit throws.
            _builder.Clear();

            // Skip the @
            if (_position == _query.Length - 1)
                throw new QueryException(log, "Неожиданный конец строки. Ожидалась цифра\r\n[{0}]", _query);

            char c = _query[++_position];
            if (!Char.IsDigit(c))
                throw new QueryException(log, "Ожидалась цифра в позиции {0}\r\n[{1}]", _position, _query);
            _builder.Append(c);
            _position++;

            // Get all digits after it.
            while (!IsEOS)
            {
                c = _query[_position];
                if (!Char.IsDigit(c))
                    break;
                _builder.Append(c);
                _position++;
            }

            // Get the paramater index
            int index = int.Parse(_builder.ToString());
            // One-based numbering shifts the index down, so @1 reads _args[0].
            if (!_zeroBasedParams)
                index--;

            // Each index must fall inside _args: with two arguments and one-based numbering, @3
            // throws, and the message shows the digits read.
            if (index < 0 || index >= _args.Length)
            {
                throw new QueryException(log, "Параметр @{0} выходит за пределы переданных данных. zero-base={1}, args.count={2}\r\n[{3}]", _builder.ToString(), _zeroBasedParams, _args.Length, _query);   
            }

            node = new Node(Node.NodeType.Value);
            node.Value = _args[index];
            return TokenType.Value;
        }

        // Read an operator from the token stream
        private TokenType GetOperToken()
        {
            // Takes the whole run of <, =, > and ! and looks it up, so "a>=5" gives >=, while an
            // unknown run such as "=<" or a lone "!" throws.
            _builder.Clear();
            int curPos = _position;

            while (!IsEOS)
            {
                var c = _query[_position];
                if (IsOperChar(c))
                {
                    _builder.Append(c);
                    _position++;
                }
                else
                    break; // Non-valid character so we're done
            }

            var name = _builder.ToString();
            if (operators.TryGetValue(name, out var token))
            {
                return token;
            }

            throw new QueryException(log, "Неизвестный тип операции {0} в позиции {1}\r\n[{2}]", name, curPos, _query);
        }

        // Read a quoted string from the token stream
        private TokenType GetStringValueToken(out Node node)
        {
            // The opening quote character is also the closing one.
            var c = _query[_position++];

            string s = GetEndedString(c);
            node = new Node(Node.NodeType.Value);
            node.Value = s;
            return TokenType.Value;
        }

        // Read a bracket wrapped name from the token stream
        private TokenType GetWrappedNameToken(out Node node)
        {
            _position++;
            // An unclosed bracket throws in GetEndedString, and "[]" throws here.
            string s = GetEndedString(']');

            if (string.IsNullOrEmpty(s))
            {
                throw new QueryException(log, "Пустое имя в позиции {0}\r\n[{1}]", _position, _query);
            }

            node = new Node(Node.NodeType.Name);
            node.Name = s;
            return TokenType.Name;
        }

        // Read a string ended with endChar
        private string GetEndedString(char endChar)
        {
            // Collects characters up to endChar and consumes it; endChar is never part of the
            // result, and reaching the end first throws.
            _builder.Clear();
            while (!IsEOS)
            {
                char c = _query[_position];
                if (c == endChar)
                {
                    _position++;
                    return _builder.ToString();
                }
                _builder.Append(c);
                _position++;
            }

            throw new QueryException(log, "Не найден завершающий симовол [{0}],\r\n[{1}]", endChar, _query);
        }

        // Read a digit from the token stream
        private TokenType GetDigitToken(out Node node)
        {
            // Reads only a run of digits, so there is no sign, fraction or exponent; "1.5" yields
            // 1 and then fails on '.'.
            _builder.Clear();
            while (!IsEOS)
            {
                char c = _query[_position];
                if (!Char.IsDigit(c))
                    break;
                _builder.Append(c);
                _position++;
            }

            // Numbers are always Int64; a digit run beyond its range makes Int64.Parse throw
            // OverflowException, not QueryException.
            var val = Int64.Parse(_builder.ToString());
            node = new Node(Node.NodeType.Value);
            node.Value = val;
            return TokenType.Value;
        }
        #endregion
        #region misc_func
        // Skip any whitespace
        private void SkipWhiteSpace()
        {
            while (!IsEOS)
            {
                switch (_query[_position]) {
                    case '/':
                        if (_position < _query.Length -1  && _query[_position+1]=='*')
                        {
                            _position += 2;
                            SkipComments();
                            _position++;
                            break;
                        }
                        return;
                    case ' ':
                    case  '\t':
                    case  '\n':
                    case  '\r':
                        _position++;
                        break;
                    default: 
                        return;
                }
            }
        }

        // Skip sql comments
        private void SkipComments()
        {
            while (!IsEOS)
            {
                if (_query[_position] == '*' && _position < _query.Length - 1 && _query[_position + 1] == '/')
                {
                    _position++;
                    return;
                }
                _position++;
            }
        }


        #endregion
        #endregion

        #region assembly_query
        /// <summary>
        /// Folds the top of the stack while it ends in a Query: "Not Query" becomes a NotCriteria
        /// and "Query GroupOperator Query" a GroupCriteria, repeating until neither applies. With
        /// checkBracket set, on ')', reaching "( Query" removes the bracket and continues without
        /// the flag, so one call removes at most one '('.
        /// </summary>
        void TryToSqueezeGroups(bool checkBracket)
        {
            if (nodes.Last().Type != Node.NodeType.Query)
                return;
            if (nodes.Count < 3)
                return;

            var node1 = nodes[nodes.Count - 3];
            var node2 = nodes[nodes.Count - 2];
            var node3 = nodes[nodes.Count - 1];

            if (checkBracket && node2.Type == Node.NodeType.LeftBracket)
            {
                // Dropping the two top nodes and re-adding node3 removes the '(' below the
                // finished group.
                nodes.RemoveRange(nodes.Count - 2, 2);
                nodes.Add(node3);
                TryToSqueezeGroups(false);
            }
            else if (node2.Type == Node.NodeType.GroupOperator)
            {
                if (node1.Type != Node.NodeType.Query)
                    return;
                IQueryCriteria crit = new GroupCriteria(node2.GroupOperation, node1.Query, node3.Query);
                nodes.RemoveRange(nodes.Count - 3, 3);
                nodes.Add(new Node(Node.NodeType.Query) { Query = crit });
                TryToSqueezeGroups(checkBracket);
            }
            else if (node2.Type == Node.NodeType.Not)
            {
                // NOT binds only to the single criterion right after it; the Not node and that
                // Query are replaced by one Query.
                IQueryCriteria crit = new NotCriteria(node3.Query);
                nodes.RemoveRange(nodes.Count - 2, 2);
                nodes.Add(new Node(Node.NodeType.Query) { Query = crit });
                TryToSqueezeGroups(checkBracket);
            }
        }

        /// <summary>
        /// Collapses the top three nodes into an AttributeCriteria when they are operand, Operator,
        /// operand. The operands must be one name and one value in either order, so "a = b" and "1
        /// = 2" throw. The count check needs the sentinel plus three nodes.
        /// </summary>
        private void TryToSquize()
        {
            if (nodes.Count < 4)
                return;
            var node1 = nodes[nodes.Count - 3];
            var node2 = nodes[nodes.Count - 2];
            var node3 = nodes[nodes.Count - 1];

            if (node2.Type != Node.NodeType.Operator)
                return;
            if (node1.Type != Node.NodeType.Name && node3.Type != Node.NodeType.Name)
            {
                throw new QueryException(log, "Имя атрибута не задано до позиции {0}\r\n[{1}]", _position, _query);


            }
            if (node1.Type != Node.NodeType.Value && node3.Type != Node.NodeType.Value)
            {
                throw new QueryException(log, "Значение атрибута не задано до позиции {0}\r\n[{1}]", _position, _query);
            }
            var op = node2.Operation;
            // Value on the left: swap so the name comes first and mirror the comparison, e.g. "5 <
            // age" becomes age > 5.
            if (node3.Type == Node.NodeType.Name)
            {
                // Var поменяем местами
                Node t = node3;
                node3 = node1;
                node1 = t;
                op = MirrorOperation(op);
            }

            node1 = new Node(Node.NodeType.Query)
                        {
                            Query = new AttributeCriteria(node1.Name, op, node3.Value)
                        };

            nodes.RemoveRange(nodes.Count - 3, 3);
            nodes.Add(node1);
        }

        /// <summary>
        /// Mirrors only the four ordering comparisons; every other operation passes through
        /// unchanged, so "'x' contains name" is stored as name contains 'x'.
        /// </summary>
        private static Repo.ConstraintOperations MirrorOperation(Repo.ConstraintOperations op)
        {
            switch (op)
            {
                case Repo.ConstraintOperations.Great: return Repo.ConstraintOperations.Less;
                case Repo.ConstraintOperations.Less: return Repo.ConstraintOperations.Great;
                case Repo.ConstraintOperations.NotLess: return Repo.ConstraintOperations.NotGreat;
                case Repo.ConstraintOperations.NotGreat: return Repo.ConstraintOperations.NotLess;
                default: return op;
            }
        }

        void SaveGroupOperation(Repo.ConstraintGroups opCode, int pos)
        {
            // AND/OR may only follow a complete criterion.
            if (!nodes.Last().IsGroupEnabled)
            {
                throw new QueryException(log, "Логический оператор не разрешен в позиции {0}\r\n[{1}]", pos, _query);
            }
            // Folding the pending group before pushing the new operator makes AND and OR associate
            // left to right with equal precedence.
            TryToSqueezeGroups(false);
            nodes.Add(new Node(Node.NodeType.GroupOperator) { GroupOperation = opCode });
        }
        void SaveOperation(Repo.ConstraintOperations opCode, int pos)
        {
            // An operator needs a name or value directly before it; "=" at the start or right
            // after another operator throws.
            if (!nodes.Last().IsOperatorEnabled)
            {
                throw new QueryException(log, "Оператор не разрешен в позиции {0}\r\n[{1}]", pos, _query);
            }
            nodes.Add(new Node(Node.NodeType.Operator) { Operation = opCode });
        }
        #endregion
    }
}
