/*
 * Keeps a ComponentCollection view of the designer host's components. The collection is filled
 * from host.Sites when it is built, and the host then keeps it current through Add, Remove and
 * Clear, each taking a site. Lookup by name reads host.Sites rather than the inner list.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace TalbeVia.Designer.Host
{
    class DesignerComponentCollection : ComponentCollection
    {
        private DesignerHost host;

        /// <summary>
        /// The base class gets an empty array. The inner list is then filled from the host's sites,
        /// when there are any, in the order Sites.Values enumerates them.
        /// </summary>
        internal DesignerComponentCollection(DesignerHost host): base(new IComponent[0])
        {
            this.host = host;

            if (host.Sites != null)
            {
                foreach (ISite site in host.Sites.Values)
                {
                    InnerList.Add(site.Component);
                }
            }
        }

        public override IComponent this[string name]
        {
            get
            {
                // A null name gives null and an empty name gives the root component. Any other
                // name goes to the site lookup, and a name with no site also gives null.
                if (name == null)
                {
                    return null;
                }
                if (name.Length == 0)
                {
                    return host.RootComponent;
                }

                ISite site = (ISite)host.Sites[name];
                if (site != null)
                {
                    return site.Component;
                }
                return null;
            }
        }

        internal void Add(ISite site)
        {
            InnerList.Add(site.Component);
        }

        internal void Clear()
        {
            InnerList.Clear();
        }

        internal void Remove(ISite site)
        {
            InnerList.Remove(site.Component);
        }
    }
}
