/*
 * Holds one integer, created only within this assembly but readable and writable by any caller.
 */
namespace GarroTor
{
    public class DoWorkArgs
    {
        private int par;

        public int Par
        {
            get { return par; }
            set { par = value; }
        }

        internal DoWorkArgs(int Par)
        {
            this.par = Par;
        }
    }
}
