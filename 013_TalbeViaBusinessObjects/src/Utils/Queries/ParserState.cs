/*
 * Wraps one of two parser states, fixed at construction, and answers through its Is...Enabled
 * properties whether each kind of input is allowed in that state. Main allows every kind; InOp
 * allows only brackets and values.
 */
namespace TalbeVia.BusinessObjects.Utils.Queries
{
	class ParserState
	{
		public enum States
		{
			Main, InOp
		}

		/// <summary>
		/// Assigned only by the constructor, so an instance keeps one state for its whole life.
		/// </summary>
		private States _state;
		public ParserState(States state)
		{
			_state = state;
		}

		public States State
		{
            get { return _state; }
		}

		public bool IsOperatorEnabled
		{
			get
			{
				// InOp yields false; Main falls through to true, as in the properties below.
				switch (_state)
				{
					case States.InOp:
					return false;
				}
				return true;
			}
		}

		public bool IsGroupEnabled
		{
			get
			{
				switch (_state)
				{
					case States.InOp:
						{
							return false;
						}
				}
				return true;
			}
		}

		public bool IsEOSEnabled
		{
			get
			{
				switch (_state)
				{
					case States.InOp:
						{
							return false;
						}
				}
				return true;
			}
		}

		/// <summary>
		/// Both paths return true, so this holds in either state.
		/// </summary>
		public bool IsRightBracketEnabled
		{
			get
			{
				switch (_state)
				{
					case States.InOp:
						{
							return true;
						}
				}
				return true;
			}
		}
		public bool IsLeftBracketEnabled
		{
			get
			{
				switch (_state)
				{
					case States.InOp:
						{
							return true;
						}
				}
				return true;
			}
		}

		public bool IsOpNotEnabled
		{
			get
			{
				switch (_state)
				{
					case States.InOp:
						{
							return false;
						}
				}
				return true;
			}
		}


		/// <summary>
		/// True in both states, as with the bracket properties.
		/// </summary>
		public bool IsValueEnabled
		{
			get
			{
				switch (_state)
				{
					case States.InOp:
						{
							return true;
						}
				}
				return true;
			}
		}


		public bool IsNameEnabled
		{
			get
			{
				switch (_state)
				{
					case States.InOp:
						{
							return false;
						}
				}
				return true; 
			}
		}
	}
}
