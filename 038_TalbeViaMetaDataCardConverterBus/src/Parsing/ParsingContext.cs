using System;

namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Parsing
{
	/// <summary>
	/// Контекст разбора запроса для выбора.
	/// </summary>
	/// <remarks>Содержит нормализованное тело и текущую позицию.
	/// Обладает ссылкой на нормализованное тело, чтобы не создавать много лишних экземпляров.
	/// В конструкторе контекст может быть создан на некоторой подстроке. 
	/// </remarks>
	internal class ParsingContext
	{
		private int curPos;
		private int end;
		private string normalizedBody;
        private string body;

		public ParsingContext(int first, int last, string normBody, string realBody)
		{
			curPos = first;
			// end is exclusive: last is the index of the final character, so first 3, last 7 gives
			// end 8.
			end = last + 1;
			normalizedBody = normBody;
			body = realBody;
		}

		/// <summary>
		/// Пропускает все пробельные символы начиная с позиции
		/// </summary>
		/// <remarks>Когда метод закончит работу, позиция будет указывать на первый символ, который не является
		/// пробелом или равна end, к которой добавили единицу, если все пробелы</remarks>
		/// <returns>Возвращает новую позицию или -1, если eof</returns>
		public int PassWhiteSpaces()
		{
			// Whitespace is tested on normalizedBody, while Next and NextName read from body, so
			// both strings must keep the same length and character positions.
			while (curPos < end && Char.IsWhiteSpace(normalizedBody[curPos]))
				curPos++;

			if (curPos == end)
				return -1;

			return curPos;
		}

		/// <summary>
		/// Пропускает ключевое слово + пробелы после него
		/// </summary>
		/// <remarks>Дополнительно проверяет равна ли позиция end после смещения на длину, и присваивает end, если
		/// больше.</remarks>
		/// <param name="word"></param>
		public void PassWord(string word)
		{
			curPos += word.Length;
			if (curPos > end)
				curPos = end;
			PassWhiteSpaces();
		}

		public bool PassToWord(string word)
		{
			// The search runs over the whole string to its tail, so a match at or past end is
			// refused below to stay inside the substring.
			int index = normalizedBody.IndexOf(word, curPos);
			if (index == -1 || index >= end)
				return false;

			curPos = index;
			return true;
		}

		public bool PassToIndex(int index)
		{
			// Positions only move forward; an index behind the current one leaves the position
			// unchanged.
			if (index < curPos) // назад пропустить нельзя
				return false;

			curPos = (index < end) ? index : end;
			return true;
		}

		/// <summary>
		/// Возвращает следующую метку и пропускает за ней пробелы
		/// </summary>
		/// <returns></returns>
		public string NextName()
		{
			int begin = curPos;
			// Quotes and square brackets are read as part of a name so quoted names such as [Order
			// Id] stay one token, then are stripped from the result.
			while (curPos < end && (Char.IsLetterOrDigit(normalizedBody[curPos]) || normalizedBody[curPos] == '\"' ||
                normalizedBody[curPos] == '[' || normalizedBody[curPos] == ']' || normalizedBody[curPos] == '_'))
					curPos++;
            string result = body.Substring(begin, curPos - begin).Replace("\"","").Replace("[","").Replace("]","");
			PassWhiteSpaces();
			return result;
		}

		/// <summary>
		/// Возвращает следующий символ.
		/// </summary>
		/// <returns></returns>
		public string Next()
		{
			return Next(1);
		}

		public string Next(int length)
		{
			// Length is clamped to what remains, so at Eof this returns an empty string and does
			// not move.
			if (length > end - curPos)
				length = end - curPos;

			string s = body.Substring(curPos, length);
			curPos += length;
			return s;
		}

		public string NextTo(int index)
		{
			if (index < curPos)
				return String.Empty;

			// An index past end is cut back to end, so the slice never leaves the substring.
			if (index > end)
				index = end;

			string s = body.Substring(curPos, index - curPos);
			curPos = index;
			return s;
		}

		/// <summary>
		/// Возвращает true, если текущая подстрока начинается со строки s, при этом
		/// смещает указатель за s.
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public bool TestWordAndPass(string s)
		{
			if (TestWord(s))
			{
				PassWord(s);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Возвращает true, если текущая подстрока начинается с одной из строк words, при этом
		/// смещает указатель за эту строку.
		/// </summary>
		/// <param name="words"></param>
		/// <returns></returns>
		public bool TestAnyAndPass(string[] words)
		{
			foreach (string s in words)
			{
				// The first matching word wins, so a longer word must come before any shorter word
				// it starts with.
				if (TestWordAndPass(s))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Возвращает true, если текущая подстрока начинается со строки s
		/// Далее начало подстроки не изменяется.
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public bool TestWord(string s)
		{
			int l = s.Length;
			if (l > end - curPos)
				return false;

			// Ordinal comparison is not used; the current culture's comparison decides the match.
			return (String.Compare(normalizedBody, curPos, s, 0, l) == 0);
		}

		/// <summary>
		/// Текущая позиция в запросе
		/// </summary>
		public int CurrentPosition
		{
			get { return curPos; }
		}

		/// <summary>
		/// Подана вся подстрока
		/// </summary>
		public bool Eof
		{
			get { return curPos >= end; }
		}

		/// <summary>
		/// Текущее значение подстроки.
		/// </summary>
		public string Value
		{
			get
			{
				return normalizedBody.Substring(curPos, end - curPos);
			}
		}
    
	}
}
