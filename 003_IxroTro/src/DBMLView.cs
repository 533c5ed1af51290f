/*
 * Describes one named diagram view: the suffix of its layout file, whether it is selected, its
 * sort order and the entity names it focuses on.
 */
using System.Collections.Generic;

namespace IxroTro
{
    public class DBMLView
    {
        public DBMLView() { EntitiesOfInterest = new List<string>(); }
        public string ViewName { get; set; }
        public string LayoutFileName { get; set; }
        public bool Selected { get; set; }
        public int Ordinal { get; set; }
        public List<string> EntitiesOfInterest { get; set; }
    }
}
