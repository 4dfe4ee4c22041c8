/*
 * Reads command-line arguments one at a time, returning null once the array is used up.
 */
namespace TalbeVia.FlexibleCardConverter.BusinessLogic
{
    internal sealed class ArgumentsReader
    {
        private readonly string[] _args;
        private int _argIndex;

        public ArgumentsReader(string[] args)
        {
            _args = args;
            _argIndex = 0;
        }

        public string GetNextArgument()
        {
            if (_argIndex < _args.Length)  
                return _args[_argIndex++];
            else 
                return null;
        }

        /// <summary>
        /// Steps back one place so the next GetNextArgument call returns the same argument again.
        /// </summary>
        public void Retreat()
        {
            _argIndex--;
        }
    }
}
