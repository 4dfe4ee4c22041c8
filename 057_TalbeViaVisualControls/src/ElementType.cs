/*
 * Pairs a display name with a Guid identifier, both fixed at construction; ToString returns the
 * name, so list controls holding instances display it.
 */
using System;

namespace TalbeVia.VisualControls
{
    public class ElementType
    {
        private string _name;
        private Guid _ID;

        public ElementType(string name, Guid id)
        {
            _name = name;
            _ID = id;
        }

        public string Name
        {
            get { return _name; }
        }

        public Guid ID
        {
            get { return _ID; }
        }

        public override string ToString()
        {
            return _name;
        }
    }
}
