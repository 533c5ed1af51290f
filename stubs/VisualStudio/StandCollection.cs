// Stand-in for Visual Studio's COM collections (ProjectItems, Projects, OutputWindowPanes,
// CommandBars, CommandBarControls, Commands, CodeElements): a list of stands, 1-based like
// Visual Studio's, looked up by name too; a name that is absent throws.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace AddinHost
{
    public class StandCollection : Stand
    {
        protected readonly List<Stand> _items = new List<Stand>();

        public StandCollection(params Type[] interfaces)
            : base(interfaces)
        {
        }

        public IList<Stand> Items
        {
            get { return _items; }
        }

        public int get_Count()
        {
            return _items.Count;
        }

        public IEnumerator GetEnumerator()
        {
            return _items.Select(item => item.Proxy).ToList().GetEnumerator();
        }

        public object Item(object index)
        {
            return Find(index);
        }

        public object get_Item(object index)
        {
            return Find(index);
        }

        /// <summary>The name that a string index is matched against.</summary>
        protected virtual string NameOf(Stand item)
        {
            return item.ToString();
        }

        protected Stand Find(object index)
        {
            if (index is int || index is short)
            {
                int i = Convert.ToInt32(index);
                if (i < 1 || i > _items.Count)
                {
                    throw new ArgumentException("Index " + i + " is out of range (1.." + _items.Count + ")");
                }
                return _items[i - 1];
            }
            string name = Convert.ToString(index);
            Stand found = _items.FirstOrDefault(item => string.Equals(NameOf(item), name, StringComparison.OrdinalIgnoreCase));
            if (found == null)
            {
                throw new ArgumentException("'" + name + "' is not in the collection");
            }
            return found;
        }
    }
}
