/*
 * A named entry to leave out, with a Permanent flag. Both properties serialize as XML attributes,
 * and the parameterless constructor is the one XmlSerializer needs.
 */
using System.Xml.Serialization;

namespace IxroTro
{
    public class IgnoreItem
    {
        public IgnoreItem() { }

        public IgnoreItem(bool permanent, string name)
        {
            Permanent = permanent;
            Name = name;
        }

        [XmlAttribute()]
        public bool Permanent { get; set; }

        [XmlAttribute()]
        public string Name { get; set; }
    }
}
