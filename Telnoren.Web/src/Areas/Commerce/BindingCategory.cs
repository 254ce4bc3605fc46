/*
 * Holds one node of a category tree for a view: an id, a name, a Selected string and the child
 * nodes. CategoryController sets Selected to "checked" or an empty string and builds Children
 * recursively.
 */
using System.Collections.Generic;
using System.Web;

namespace Telnoren.Web.Areas.Commerce
{
    public class BindingCategory
    {
        int id;
        string name;
        string selected;

        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Selected
        {
            get { return selected; }
            set { selected = value; }
        }
        IEnumerable<BindingCategory> children;
        public IEnumerable<BindingCategory> Children
        {
            get { return children; }
            set { children = value; }
        }
    }
}
